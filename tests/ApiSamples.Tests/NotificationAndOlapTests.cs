/*
 * Runs the notification and OLAP samples through Ui and checks the HTML log of each click.
 * EntitySampleTests.Rows turns each log into its result rows, and the tests compare those rows
 * with the server's stored data.
 */
using System;
using System.Linq;
using ApiServer;
using Xunit;

namespace ApiSamples.Tests
{
  public class NotificationAndOlapTests
  {
    private const string Notifications = "How to get and edit notifications";

    [Fact]
    public void ListsCountsAndChangesTheFlagsOfNewNotifications()
    {
      Ui.Run(() =>
      {
        var rows = Ui.Db("Demo").Notifications;
        var ui = new Ui().DemoDatabase();
        // There are eight clicks, so Logs[0] to Logs[7] follow this order.
        ui.Sample(Notifications, "Get new notifications", "Get the number of new notifications", "Reset 'new' flag",
          "Get the number of new notifications", "Set 'read' flag", "Set/Reset flags of multiple notifications",
          "Get the number of new notifications", "Get new notifications");
        Assert.Empty(ui.Messages);
        Assert.Equal(3, EntitySampleTests.Rows(ui.Logs[0]).Length);
        Assert.Equal(new[] { "{\"count\":3}" }, EntitySampleTests.Rows(ui.Logs[1]));
        Assert.Contains("/tables/notifications/" + rows[0].Id, ui.Logs[2]);
        // Resetting the 'new' flag of the first notification takes the count from 3 to 2.
        Assert.Equal(new[] { "{\"count\":2}" }, EntitySampleTests.Rows(ui.Logs[3]));
        Assert.Contains("/tables/notifications/" + rows[1].Id, ui.Logs[4]);
        // After the clicks, the first notification is still unread and the other two are marked
        // read.
        Assert.Equal(new[] { 0, 1, 1 }, rows.Select(i => (int)i.Get("Read")));
        // Once the multiple-flag step has run, no notification counts as new, so the last Get
        // returns no rows.
        Assert.Equal(new[] { "{\"count\":0}" }, EntitySampleTests.Rows(ui.Logs[6]));
        Assert.Empty(EntitySampleTests.Rows(ui.Logs[7]));
      });
    }

    [Fact]
    public void WithNoNewNotificationTheWindowSaysSoAndSendsNoUpdate()
    {
      Ui.Run(() =>
      {
        // Archive has no new notifications for admin, so the window reports that instead of
        // sending an update.
        var ui = new Ui().Database("Archive").SignIn();
        ui.Sample(Notifications, "Set/Reset flags of multiple notifications");
        Assert.Empty(ui.Messages);
        Assert.Contains("There are no notifications in the system for the current user", ui.Logs[0]);
        // The check starts at "<body>" so that any "Request" text before the body cannot affect
        // it.
        Assert.DoesNotContain("Request", ui.Logs[0].Substring(ui.Logs[0].IndexOf("<body>")));
      });
    }

    [Fact]
    public void OlapCubeSumsTheRegistryFactsByOwnerAndStateUpToADateAndByWeek()
    {
      Ui.Run(() =>
      {
        var ui = new Ui().DemoDatabase();
        ui.Sample("How to get analytics data", "Get all data of OLAP cube", "Get OLAP cube data up to a particular date",
          "Get OLAP cube data for a particular period and with particular scale");
        Assert.Empty(ui.Messages);
        // These are the seeded registry facts summed by owner and state, one row for each state.
        var seeded = new[]
        {
          "{\"remain\":4.0,\"estimate\":4.0,\"owner\":\"admin\",\"state\":\"InProgress\"}",
          "{\"remain\":48.0,\"estimate\":48.0,\"owner\":\"admin\",\"state\":\"NotStarted\"}",
          "{\"remain\":0.5,\"estimate\":0.5,\"owner\":\"admin\",\"state\":\"Completed\"}"
        };
        Assert.NotEmpty(EntitySampleTests.Rows(ui.Logs[0]));
        // The date filter is sent in the settings parameter as today's date.
        Assert.Contains("settings=nm;ChangingDate;" + DateTime.Now.Date.ToString("yyyy-MM-dd"), ui.Logs[1]);
        Assert.Equal(seeded, EntitySampleTests.Rows(ui.Logs[1]));
        // The three facts changed 28, 21 and 14 days ago each fall into the week that
        // Query.PeriodStart gives for that date. Zip pairs week i with seeded row i. Substring(1)
        // drops the row's "{", so ChangingDate becomes the first field of the same object.
        var weeks = new[] { 28, 21, 14 }.Select(i => Query.PeriodStart(DateTime.Now.Date.AddDays(-i), "Week").ToString("yyyy-MM-dd"));
        Assert.Equal(weeks.Zip(seeded, (week, row) => "{\"ChangingDate\":\"" + week + "\"," + row.Substring(1)), EntitySampleTests.Rows(ui.Logs[2]));
      });
    }
  }
}
