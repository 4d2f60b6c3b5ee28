/*
 * Base for recurrence patterns: the parameterised constructor checks that the chosen range kind
 * has the value it needs, then stores id, range, count and end date, while each subclass reports
 * its own kind through Type.
 */
using System;

namespace ApiSamples.Data.Recurrency
{
  public abstract class RecurrenceBase
  {
    protected RecurrenceBase()
    { }
    protected RecurrenceBase(Guid id, DRecurrenceRange range, int count, DateTime endDate)
    {
      // new DateTime() is the default value, so an EndByDate range whose end date was left at the
      // subclasses' default parameter is rejected, as is an OccurrenceCount range with a count of
      // 0 or less.
      if (range == DRecurrenceRange.EndByDate && endDate == new DateTime()) throw new ArgumentException("For range type 'EndByDate' need set endDate", "endDate");
      if (range == DRecurrenceRange.OccurrenceCount && count <= 0) throw new ArgumentException("For range type 'OccurrenceCount' count should be above 0", "count");
      Id = id;
      Range = range;
      OccurrenceCount = count;
      End = endDate;
    }

    public System.Guid Id { get; set; }

    public DRecurrenceRange Range { get; set; }

    public int OccurrenceCount { get; set; }

    /// <summary>
    /// Start, Duration and Description are set by no constructor; callers assign them afterwards.
    /// </summary>
    public System.DateTime Start { get; set; }

    public System.DateTime End { get; set; }

    public System.TimeSpan Duration { get; set; }

    public string Description { get; set; }
    public abstract DRecurrenceType Type { get; }
  }
}
