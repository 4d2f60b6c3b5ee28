/*
 * Demonstrates the session lifecycle and database listing against the API, with each button
 * sending one request through RequestBuilder and passing the form to Send. Button enabling follows
 * whether a session cookie is present, so only the open button works before a session exists and
 * the rest only after it. The two metadata buttons share a database that DatabaseInfo chooses
 * lazily.
 */
using ApiSamples.Data;
using ApiSamples.Forms;
using ApiSamples.Tools;
using System;
using System.Windows.Forms;

namespace ApiSamples.DemoForms
{
  public partial class Form_ConDisc : Form_BaseDemo
  {
    private DatabaseInfo databaseInfo;

    public Form_ConDisc()
    {
      InitializeComponent();

      // Enabled only while IsSessionOpen is false, the reverse of every other button here.
      AddButton("Open a new session", i => i.Enabled = !IsSessionOpen, button_Open_Click);
      AddButton("Close the given session", i => i.Enabled = IsSessionOpen, button_Close_Click);
      AddButton("Get the details of the given session", i => i.Enabled = IsSessionOpen, button_GetInfo_Click);
      
      AddButton("Get the list of all databases", i => i.Enabled = IsSessionOpen, button_GetDatabaseList_Click);

      AddButton("Get the list of entities' names", i => i.Enabled = IsSessionOpen, button_MetadataEntities_Click);
      AddButton("Get the list of all enums and their details", i => i.Enabled = IsSessionOpen, button_MetadataEnums_Click);
    }

    /// <summary>
    /// Prompts for a database the first time it is read and caches the choice. A cancelled prompt
    /// leaves the field null, so the metadata handlers return early and the next read prompts
    /// again.
    /// </summary>
    public DatabaseInfo DatabaseInfo
    { 
      get 
      {
        if (databaseInfo == null)
          databaseInfo = SelectDatabaseForm.SelectDatabase();
        return databaseInfo; 
      } 
    }

    private void button_Open_Click()
    {
      Guid sid = RequestBuilder.Create(WebMethod.POST, "api/session")
                               .Send(this)
                               .GetAs<Guid>();
    }

    private void button_Close_Click()
    {
      RequestBuilder.Create(WebMethod.DELETE, "api/session")
                    .Send(this);

      // Clearing the cookies drops the sid cookie, so IsSessionOpen turns false and the session
      // buttons disable.
      RequestBuilder.ResetCookies();
    }

    private void button_GetInfo_Click()
    {
      RequestBuilder.Create("api/session")
                    .Send(this);
    }

    private void button_GetDatabaseList_Click()
    {
      DatabaseInfo[] databases = RequestBuilder.Create(WebMethod.GET, "api/databases")
                                               .Send(this)
                                               .GetAs<DatabaseInfo[]>();
    }

    private void button_MetadataEntities_Click()
    {
      if (DatabaseInfo == null) return;
      RequestBuilder.Create(string.Format("api/databases/{0}/metadata/entities", DatabaseInfo.Id))
                    .Send(this);
    }

    public void button_MetadataEnums_Click()
    {
      if (DatabaseInfo == null) return;
      RequestBuilder.Create(string.Format("api/databases/{0}/metadata/enums?all", DatabaseInfo.Id))
                    .Send(this);
    }
  }
}
