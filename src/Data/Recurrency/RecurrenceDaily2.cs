/*
 * Recurrence of kind Daily2 that carries a DWeekDays value; count and endDate default to empty, so
 * callers pass whichever their range needs or the base constructor throws.
 */
using System;

namespace ApiSamples.Data.Recurrency
{
  public class RecurrenceDaily2 : RecurrenceBase
  {
    public RecurrenceDaily2()
    { }
    public RecurrenceDaily2(Guid id, DRecurrenceRange range, DWeekDays weekDays, int count = 0, DateTime endDate = default(DateTime))
      : base(id, range, count, endDate)
    {
      WeekDays = weekDays;
    }
    public override DRecurrenceType Type
    {
      get { return DRecurrenceType.Daily2; }
    }

    public DWeekDays WeekDays { get; set; }
  }
}
