// Part of the stand-in of the REST API server (see Program.cs): paths, filters, fields, durations,
// relative periods and the task registry facts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
  public class ApiError : Exception
  {
    public readonly int Status;
    public ApiError(int status, string message) : base(message) { Status = status; }
  }

  public static class Query
  {
    private static readonly Regex DurationRegex = new Regex(@"^@d(\d+(?:\.\d+)?)(mn|w|d|h|m)$", RegexOptions.IgnoreCase);
    private static readonly Dictionary<string, double> Minutes = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
    { ["m"] = 1, ["h"] = 60, ["d"] = 1440, ["w"] = 10080, ["mn"] = 43200 };

    /// <summary>"@D12h" as {Value: 12, Kind: "h"}; null for any other text.</summary>
    public static JObject Duration(string text)
    {
      var match = DurationRegex.Match(text ?? "");
      if (!match.Success) return null;
      var value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
      return new JObject { ["Value"] = value % 1 == 0 ? (JToken)(long)value : value, ["Kind"] = match.Groups[2].Value.ToLowerInvariant() };
    }

    /// <summary>A duration ({Value, Kind} or "@D..") or a plain number of hours, in hours.</summary>
    public static double? Hours(JToken value)
    {
      if (value is JValue plain && plain.Type == JTokenType.String)
        value = Duration((string)plain);
      if (value is JObject duration && duration.GetValue("Kind", StringComparison.OrdinalIgnoreCase) is JToken kind
          && Minutes.TryGetValue((string)kind, out var factor))
        return (double)duration.GetValue("Value", StringComparison.OrdinalIgnoreCase) * factor / 60;
      if (value != null && (value.Type == JTokenType.Integer || value.Type == JTokenType.Float))
        return (double)value;
      return null;
    }

    /// <summary>
    /// Follows a path such as "folder.name" or "task.owner.title" through Guid references; "id" is
    /// the record's id, "title" its name or login, and the title of an enum-like text its last part.
    /// </summary>
    public static JToken Resolve(Database db, Record record, string path)
    {
      var parts = path.Split('.');
      for (var i = 0; record != null; i++)
      {
        var part = parts[i].Trim();
        if (i == parts.Length - 1)
        {
          if (part.Equals("id", StringComparison.OrdinalIgnoreCase)) return record.Id;
          if (part.Equals("title", StringComparison.OrdinalIgnoreCase)) return record.Title;
          return record.Get(part);
        }
        var value = record.Get(part);
        record = db.Find(value);
        if (record == null && value?.Type == JTokenType.String && i == parts.Length - 2
            && parts[i + 1].Trim().Equals("title", StringComparison.OrdinalIgnoreCase))
          return ((string)value).Split('.').Last();
      }
      return null;
    }

    public static bool IsNull(JToken value)
    {
      return value == null || value.Type == JTokenType.Null;
    }

    private static bool Truthy(JToken value)
    {
      if (IsNull(value)) return false;
      switch (value.Type)
      {
        case JTokenType.Boolean: return (bool)value;
        case JTokenType.Integer:
        case JTokenType.Float: return (double)value != 0;
        case JTokenType.String: return (string)value != "";
        default: return true;
      }
    }

    private static readonly Regex FilterRegex = new Regex(
      @"^\s*\[(?<p>[^\]]+)\]\s*(?:(?<op>=|<|>|like)\s*'(?<v>(?:[^']|'')*)'|is\s+(?<not>not\s+)?(?<null>null))?\s*$",
      RegexOptions.IgnoreCase);

    /// <summary>One condition: [p], [p] = 'v' (also &lt;, &gt;, like), [p] is null, [p] is not null.</summary>
    public static Func<Record, bool> Filter(Database db, string text)
    {
      if (string.IsNullOrWhiteSpace(text)) return r => true;
      var match = FilterRegex.Match(text);
      if (!match.Success) throw new ApiError(400, "Invalid filter: " + text);
      var path = match.Groups["p"].Value;
      var op = match.Groups["op"].Value.ToLowerInvariant();
      var expected = match.Groups["v"].Value.Replace("''", "'");
      if (match.Groups["null"].Success)
      {
        var not = match.Groups["not"].Success;
        return r => IsNull(Resolve(db, r, path)) != not;
      }
      if (op == "")
        return r => Truthy(Resolve(db, r, path));
      if (op == "like")
      {
        var like = new Regex("^" + Regex.Escape(expected).Replace("%", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        return r => Resolve(db, r, path) is JToken v && !IsNull(v) && like.IsMatch(Text(v));
      }
      if (expected.StartsWith("@r", StringComparison.OrdinalIgnoreCase))
      {
        var period = Period(expected.Substring(2), DateTime.Now);
        return r => Date(Resolve(db, r, path)) is DateTime d
                    && (op == "=" ? d >= period.Item1 && d < period.Item2 : op == "<" ? d < period.Item1 : d >= period.Item2);
      }
      var duration = Duration(expected);
      return r =>
      {
        var value = Resolve(db, r, path);
        var hours = Hours(value);
        if (IsNull(value) || duration != null && hours == null) return false;
        var compared = duration != null ? hours.Value.CompareTo(Hours(duration).Value) : Compare(value, new JValue(expected));
        return op == "=" ? compared == 0 : op == "<" ? compared < 0 : compared > 0;
      };
    }

    /// <summary>Numbers by value, dates by time, anything else as case-insensitive text.</summary>
    public static int Compare(JToken a, JToken b)
    {
      if (IsNull(a) || IsNull(b)) return IsNull(a).CompareTo(IsNull(b)) * -1;
      if (double.TryParse(Text(a), NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
          && double.TryParse(Text(b), NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
        return x.CompareTo(y);
      if ((a.Type == JTokenType.Date || b.Type == JTokenType.Date) && Date(a) is DateTime da && Date(b) is DateTime db)
        return da.CompareTo(db);
      return string.Compare(Text(a), Text(b), StringComparison.OrdinalIgnoreCase);
    }

    public static string Text(JToken value)
    {
      return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None).Trim('"');
    }

    public static DateTime? Date(JToken value)
    {
      if (IsNull(value)) return null;
      if (value.Type == JTokenType.Date)
        return (DateTime)value is DateTime date && date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;
      return ParseDate(Text(value));
    }

    /// <summary>A date as the client writes it: "{0:u}" (its own local time with a Z) or ISO.</summary>
    public static DateTime? ParseDate(string text)
    {
      if (DateTime.TryParseExact(text, "yyyy-MM-dd HH:mm:ss'Z'", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
        return date;
      return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
    }

    /// <summary>The period [from, to) of a relative date kind such as Last6h, Today or NextMonth.</summary>
    public static Tuple<DateTime, DateTime> Period(string kind, DateTime now)
    {
      var today = now.Date;
      var week = PeriodStart(today, "week");
      var month = PeriodStart(today, "month");
      var quarter = PeriodStart(today, "quarter");
      var year = PeriodStart(today, "year");
      var hours = Regex.Match(kind, @"^(Last|Next)(\d+)h$", RegexOptions.IgnoreCase);
      if (hours.Success)
      {
        var span = TimeSpan.FromHours(int.Parse(hours.Groups[2].Value));
        return hours.Groups[1].Value.Equals("last", StringComparison.OrdinalIgnoreCase) ? Tuple.Create(now - span, now) : Tuple.Create(now, now + span);
      }
      var days = Regex.Match(kind, @"^Last(\d+)$", RegexOptions.IgnoreCase);
      if (days.Success)
        return Tuple.Create(now.AddDays(-int.Parse(days.Groups[1].Value)), now);
      switch (kind.ToLowerInvariant())
      {
        case "now": return Tuple.Create(now.AddMinutes(-1), now.AddMinutes(1));
        case "today": return Tuple.Create(today, today.AddDays(1));
        case "yesterday": return Tuple.Create(today.AddDays(-1), today);
        case "tomorrow": return Tuple.Create(today.AddDays(1), today.AddDays(2));
        case "lastweek": return Tuple.Create(week.AddDays(-7), week);
        case "thisweek": return Tuple.Create(week, week.AddDays(7));
        case "nextweek": return Tuple.Create(week.AddDays(7), week.AddDays(14));
        case "lastmonth": return Tuple.Create(month.AddMonths(-1), month);
        case "thismonth": return Tuple.Create(month, month.AddMonths(1));
        case "nextmonth": return Tuple.Create(month.AddMonths(1), month.AddMonths(2));
        case "lastquarter": return Tuple.Create(quarter.AddMonths(-3), quarter);
        case "thisquarter": return Tuple.Create(quarter, quarter.AddMonths(3));
        case "nextquarter": return Tuple.Create(quarter.AddMonths(3), quarter.AddMonths(6));
        case "lastyear": return Tuple.Create(year.AddYears(-1), year);
        case "thisyear": return Tuple.Create(year, year.AddYears(1));
        case "nextyear": return Tuple.Create(year.AddYears(1), year.AddYears(2));
        case "none": return Tuple.Create(DateTime.MinValue, DateTime.MaxValue);
        default: throw new ApiError(400, "Unknown relative date kind: " + kind);
      }
    }

    /// <summary>The first day of the period of a scale (Year, Quarter, Month, Week, Day) holding a date.</summary>
    public static DateTime PeriodStart(DateTime date, string scale)
    {
      date = date.Date;
      switch (scale.ToLowerInvariant())
      {
        case "year": return new DateTime(date.Year, 1, 1);
        case "quarter": return new DateTime(date.Year, date.Month - (date.Month - 1) % 3, 1);
        case "month": return new DateTime(date.Year, date.Month, 1);
        case "week": return date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
        case "day": return date;
        default: throw new ApiError(400, "Unknown scale: " + scale);
      }
    }

    public class Field
    {
      public string Key, Aggregate, Sort;
      public Func<Record, JToken> Value;
    }

    private static readonly Regex AggregateRegex = new Regex(@"^(\w+)\((.*)\)$");

    /// <summary>fields: "name", "alias:path", "alias:count()", "alias:sum(x)", "name:asc|desc".</summary>
    public static List<Field> Fields(Database db, string text)
    {
      var fields = new List<Field>();
      foreach (var item in (text ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        var parts = item.Split(new[] { ':' }, 2);
        var key = parts[0].Trim();
        var expression = parts.Length > 1 ? parts[1].Trim() : key;
        var field = new Field { Key = key };
        if (expression.Equals("asc", StringComparison.OrdinalIgnoreCase) || expression.Equals("desc", StringComparison.OrdinalIgnoreCase))
        {
          field.Sort = expression.ToLowerInvariant();
          expression = key;
        }
        var aggregate = AggregateRegex.Match(expression);
        if (aggregate.Success)
        {
          field.Aggregate = aggregate.Groups[1].Value.ToLowerInvariant();
          if (field.Aggregate != "count" && field.Aggregate != "sum") throw new ApiError(400, "Unknown function: " + expression);
          expression = aggregate.Groups[2].Value;
        }
        if (expression == "" && field.Aggregate != "count") throw new ApiError(400, "Invalid field: " + item);
        field.Value = r => Resolve(db, r, expression);
        fields.Add(field);
      }
      if (fields.Count == 0) throw new ApiError(400, "No fields");
      return fields;
    }

    /// <summary>A row per record, or with an aggregate a row per group of the other fields; then sorted.</summary>
    public static List<JObject> Rows(IEnumerable<Record> records, List<Field> fields)
    {
      var plain = fields.Where(i => i.Aggregate == null).ToList();
      var aggregated = fields.Any(i => i.Aggregate != null);
      var groups = aggregated
        ? records.GroupBy(r => string.Join("\n", plain.Select(f => f.Value(r)?.ToString(Formatting.None)))).Select(g => g.ToList()).ToList()
        : records.Select(r => new List<Record> { r }).ToList();
      // Aggregates alone give one row even over no records, e.g. a count of 0.
      if (aggregated && plain.Count == 0 && groups.Count == 0)
        groups.Add(new List<Record>());
      IEnumerable<JObject> rows = groups.Select(group =>
      {
        var row = new JObject();
        foreach (var field in fields)
          row[field.Key] = field.Aggregate == "count" ? group.Count
            : field.Aggregate == "sum" ? group.Sum(r => Hours(field.Value(r)) ?? 0)
            : field.Value(group[0]) ?? JValue.CreateNull();
        return row;
      }).ToList();
      IOrderedEnumerable<JObject> sorted = null;
      foreach (var field in fields.Where(i => i.Sort != null))
      {
        Func<JObject, JToken> key = row => row[field.Key];
        var comparer = Comparer<JToken>.Create(Compare);
        sorted = field.Sort == "asc"
          ? (sorted == null ? rows.OrderBy(key, comparer) : sorted.ThenBy(key, comparer))
          : (sorted == null ? rows.OrderByDescending(key, comparer) : sorted.ThenByDescending(key, comparer));
      }
      return (sorted ?? rows).ToList();
    }

    /// <summary>The matches with their Parent chains, in tree order (each parent before its children).</summary>
    public static List<Record> KeepTree(Database db, List<Record> all, List<Record> matches)
    {
      var kept = new HashSet<Record>();
      foreach (var match in matches)
        for (var r = match; r != null && kept.Add(r); r = db.Find(r.Get("parent")))
        { }
      var result = new List<Record>();
      void Visit(Record parent)
      {
        foreach (var child in all.Where(r => kept.Contains(r) && (parent == null ? !kept.Contains(db.Find(r.Get("parent"))) : db.Find(r.Get("parent")) == parent)))
        {
          result.Add(child);
          Visit(child);
        }
      }
      Visit(null);
      return result;
    }
  }

  /// <summary>The registry of task work turnover: a fact for each change of a task's remain and estimate.</summary>
  public static class Registry
  {
    /// <summary>
    /// Writes the change of the task's remain (which defaults to its estimate) and estimate, in hours,
    /// under its state; a change of state moves the task's totals from the old state to the new one.
    /// </summary>
    public static void Write(Database db, Record task, DateTime date)
    {
      var estimate = Query.Hours(task.Get("estimate")) ?? 0;
      var remain = Query.Hours(task.Get("remain")) ?? estimate;
      var state = (string)task.Get("taskstate");
      var own = db.Facts.Where(i => (Guid)i.Get("task") == task.Id).ToList();
      foreach (var old in own.GroupBy(i => (string)i.Get("state")))
      {
        var oldRemain = old.Sum(i => (double)i.Get("remain"));
        var oldEstimate = old.Sum(i => (double)i.Get("estimate"));
        if (old.Key == state)
        {
          remain -= oldRemain;
          estimate -= oldEstimate;
        }
        else if (oldRemain != 0 || oldEstimate != 0)
          Add(db, task, old.Key, -oldRemain, -oldEstimate, date);
      }
      if (remain != 0 || estimate != 0)
        Add(db, task, state, remain, estimate, date);
    }

    private static void Add(Database db, Record task, string state, double remain, double estimate, DateTime date)
    {
      db.Facts.Add(new Record
      {
        Type = "facts",
        Props = new JObject { ["task"] = task.Id, ["state"] = state, ["remain"] = remain, ["estimate"] = estimate, ["ChangingDate"] = date }
      });
    }
  }
}
