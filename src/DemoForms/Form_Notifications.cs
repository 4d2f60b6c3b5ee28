/*
 * Exercises the notifications table of the selected database: it lists and counts notifications
 * that match the [new] filter, clears their New flag or sets their Read flag. The three update
 * buttons first ask GetNotificationIds for the ids of current new notifications and then send PUT
 * requests keyed by those ids, so they send nothing when there are none.
 */
using ApiSamples.Data;
using ApiSamples.Forms;
using ApiSamples.Tools;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ApiSamples.DemoForms
{
  public partial class Form_Notifications : Form_BaseDatabaseDemo
  {
    public Form_Notifications()
    {
      InitializeComponent();
      AddButton("Get new notifications", i => i.Enabled = true, button_GetNotifications_Click);
      AddButton("Get the number of new notifications", i => i.Enabled = true, button_GetCount_Click);
      AddButton("Reset 'new' flag", i => i.Enabled = true, button_ResetNew_Click);
      AddButton("Set 'read' flag", i => i.Enabled = true, button_SetRead_Click);
      AddButton("Set/Reset flags of multiple notifications", i => i.Enabled = true, button_Batch_Click);
    }

    private void button_GetNotifications_Click()
    {
      RequestBuilder.Create("api/databases/{0}/tables/notifications?filter=[new]", DatabaseInfo.Id)
                    .Send(this);
    }
    
    private void button_GetCount_Click()
    {
      // The fields value pairs the name count with the count() expression, so the reply carries a
      // count rather than the matching rows.
      RequestBuilder.Create("api/databases/{0}/tables/notifications/query?fields=count:count()&filter=[new]", DatabaseInfo.Id)
                    .Send(this);
    }
    
    private void button_ResetNew_Click()
    {
      // One id is enough, because only the first new notification is changed.
      var ids = GetNotificationIds(1);
      if (ids.Length == 0)
        return;

      RequestBuilder.Create(WebMethod.PUT, "api/databases/{0}/tables/notifications/{1}", DatabaseInfo.Id, ids[0])
                    .SetContent(new ObjectProperties<object>() { Properties = new { New = 0 }})
                    .Send(this);
    }
    
    private void button_SetRead_Click()
    {
      var ids = GetNotificationIds(1);
      if (ids.Length == 0)
        return;

      RequestBuilder.Create(WebMethod.PUT, "api/databases/{0}/tables/notifications/{1}", DatabaseInfo.Id, ids[0])
                    .SetContent(new ObjectProperties<object>() { Properties = new { Read = 1 } })
                    .Send(this);
    }
    
    /// <summary>
    /// Updates up to ten new notifications in a single PUT to the table URL. The body is an array
    /// of items, each carrying an Id and setting New to 0 and Read to 1 together; with three new
    /// notifications the array has three items.
    /// </summary>
    private void button_Batch_Click()
    {
      var ids = GetNotificationIds(10);
      if (ids.Length == 0)
        return;

      RequestBuilder.Create(WebMethod.PUT, "api/databases/{0}/tables/notifications", DatabaseInfo.Id)
                    .SetContent(ids.Select(i => new ObjectItem<object>() { Id = i, Properties = new { New = 0, Read = 1 } })
                                   .ToArray())
                    .Send(this);
    }
    
    /// <summary>
    /// Returns the ids of at most top new notifications, fetched with performLog set to false. When
    /// there are none it writes a red notice to the output and returns an empty array, which every
    /// caller checks before building its request.
    /// </summary>
    private Guid[] GetNotificationIds(int top)
    {
      // Get the details of new notifications, not more than 'top'

      var notifications = RequestBuilder.Create("api/databases/{0}/tables/notifications?top={1}&filter=[new]", DatabaseInfo.Id, top)
                                        .Send(performLog: false)
                                        .GetAs<ObjectList<ObjectItem<JObject>>>();

      if (notifications.Items.Length == 0)
      {
        HtmlBuilder.AddDiv("There are no notifications in the system for the current user","red3");
        return new Guid[0];
      }

      return notifications.Items.Select(i => i.Id).ToArray();
    }
  }
}
