using ApiSamples.Data;
using ApiSamples.Forms;
using ApiSamples.Tools;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Windows.Forms;

namespace ApiSamples.DemoForms
{
  public partial class Form_GetEntities : Form_BaseDatabaseDemo
  {
    public Form_GetEntities()
    {
      InitializeComponent();
      AddButton("Get all users", i => i.Enabled = true, button_GetEntities_Click);
      AddButton("Get users (skip=1, top=1)", i => i.Enabled = true, button_GetEntitiesST_Click);
      AddButton("Get users (filtered by name)", i => i.Enabled = true, button_GetFiltered_Click);
    }

    /// <summary>
    /// The reply is parsed into typed items after it is shown. The parsed result is not used
    /// further.
    /// </summary>
    private void button_GetEntities_Click()
    {
      // Get the details of the users of the selected database, if the current user
      // has enough rights to invoke the 'api/databases/users/entities' method

      var getAllUsersResult = RequestBuilder.Create("api/databases/{0}/entities/users", DatabaseInfo.Id)
                                            .Send(this)
                                            .GetAs<ObjectList<ObjectItem<JObject>>>(true);

    }
    
    private void button_GetEntitiesST_Click()
    {
      RequestBuilder.Create("api/databases/{0}/entities/users?skip=1&top=1", DatabaseInfo.Id)
                    .Send(this);
    }

    /// <summary>
    /// The filter expression is URL-encoded so that its brackets, quotes and equals sign reach the
    /// server unchanged.
    /// </summary>
    private void button_GetFiltered_Click()
    {
      // Get the filtered users of the selected database, if the current 
      // user has enough right to invoke api/databases/users/entities method 

      RequestBuilder.Create("api/databases/{0}/entities/users?filter=" + HttpUtility.UrlEncode("[Login]='admin'"), DatabaseInfo.Id)
                    .Send(this);
    }
  }
}
