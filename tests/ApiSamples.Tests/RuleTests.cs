/*
 * Tests rules that the samples share: a refused sign-in is asked again and a cancelled one skips
 * the action, CreateEntityByName reuses an existing record, ObjectItemValues trims properties, and
 * recurrence constructors check their arguments. Probe derives from the database sample base so it
 * can reach the protected helpers.
 */
using System;
using System.Linq;
using ApiSamples.Data;
using ApiSamples.Data.Recurrency;
using ApiSamples.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ApiSamples.Tests
{
  public class RuleTests
  {
    /// <summary>A database sample of the tests' own, to reach the helpers that the samples share.</summary>
    private class Probe : Form_BaseDatabaseDemo
    {
      /// <summary>
      /// The two results of CreateEntityByName for the same name; they are equal when the second
      /// call reuses the first record.
      /// </summary>
      public Tuple<Guid, string> First, Second;

      public Probe(string name)
      {
        AddButton("Create twice", null, () =>
        {
          First = CreateEntityByName("users", "login", name);
          Second = CreateEntityByName("users", "login", name);
        });
      }

      /// <summary>
      /// Exposes the protected static ObjectItemValues to the test.
      /// </summary>
      public static JObject Values(ObjectItem<JObject> item, params string[] properties)
      {
        return ObjectItemValues(item, properties);
      }
    }

    [Fact]
    public void AWrongDatabasePasswordIsRefusedAndAskedAgainAndCancelSkipsTheAction()
    {
      Ui.Run(() =>
      {
        // The queued answers are: Demo, sign-in with a wrong password, then sign-in with the right
        // one. The refusal appears as one message box, which Ui notes and closes, and the log
        // shows the user name that was sent.
        var ui = new Ui().Database().SignIn("admin", "wrong").SignIn();
        ui.Sample("How to get entities data", "Get all users");
        Assert.Equal(new[] { "Invalid user name or password" }, ui.Messages);
        Assert.Contains("\"InfoName\": \"admin\"", ui.Logs[0]);

        // Cancelling the sign-in shows no message, and no request appears in the log body.
        ui = new Ui().Database().CancelSignIn();
        ui.Sample("How to get entities data", "Get all users");
        Assert.Empty(ui.Messages);
        Assert.DoesNotContain("Request", ui.Logs[0].Substring(ui.Logs[0].IndexOf("<body>")));
      });
    }

    [Fact]
    public void CreateEntityByNameReusesTheRecordFoundByANameWithAQuoteOrUrlCharacters()
    {
      Ui.Run(() =>
      {
        // One name has a quote and the other has characters with a meaning in URLs. Each name gets
        // a fresh Probe and Ui, so no queued answers carry over.
        foreach (var name in new[] { "O'Neil", "R&D #1 + {x}" })
        {
          var probe = new Probe(name);
          var ui = new Ui().DemoDatabase();
          ui.Drive(() => probe.ShowDialog(), "Create twice");
          Assert.Empty(ui.Messages);
          // Both calls give the same id and name, and only one users record has that login, so the
          // second call found the first record rather than adding another.
          Assert.Equal(probe.First, probe.Second);
          Assert.Equal(name, probe.First.Item2);
          Assert.Equal(probe.First.Item1, Assert.Single(Ui.Db("Demo").List("users"), i => (string)i.Get("login") == name).Id);
        }
      });
    }

    [Fact]
    public void ObjectItemValuesKeepsOnlyTheListedPropertiesAndMarksTheOthers()
    {
      // This test runs without Ui.Run because it opens no window.
      var item = new ObjectItem<JObject> { Id = Guid.NewGuid(), Properties = JObject.FromObject(new { Name = "n", Estimate = 3, Owner = "o" }) };
      var values = Probe.Values(item, "Estimate", "Missing");
      Assert.Equal(new[] { "Properties" }, values.Properties().Select(i => i.Name));
      // The listed properties come in the order given, a missing one is null, and a single marker
      // entry stands for all the rest.
      Assert.Equal("{\"Estimate\":3,\"Missing\":null,\"... other properties ...\":\"...\"}", values["Properties"].ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void ARecurrenceRangeNeedsItsCountOrEndDate()
    {
      var id = Guid.NewGuid();
      // A count-based range with no count fails on "count", and an end-by-date range with no date
      // fails on "endDate".
      Assert.Equal("count", Assert.Throws<ArgumentException>(() => new RecurrenceWeekly(id, DRecurrenceRange.OccurrenceCount, 1, DWeekDays.WorkDays)).ParamName);
      Assert.Equal("endDate", Assert.Throws<ArgumentException>(() => new RecurrenceDaily1(id, DRecurrenceRange.EndByDate, 1, 5)).ParamName);
      var end = new DateTime(2030, 1, 1);
      // The given end date is kept as End, and a range with no end has OccurrenceCount 0.
      Assert.Equal(end, new RecurrenceMonthly1(id, DRecurrenceRange.EndByDate, 1, 15, 0, end).End);
      Assert.Equal(0, new RecurrenceYearly1(id, DRecurrenceRange.NoEndDate, 1, 2, 3).OccurrenceCount);
    }
  }
}
