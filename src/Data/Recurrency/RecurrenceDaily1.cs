/*
 * Recurrence of kind Daily1 that adds a Periodicity value; the base constructor validates range,
 * count and end date before Periodicity is stored.
 */
using System;

namespace ApiSamples.Data.Recurrency
{
  public class RecurrenceDaily1 : RecurrenceBase
  {
    public RecurrenceDaily1()
    { }
    public RecurrenceDaily1(Guid id, DRecurrenceRange range, int periodicity, int count = 0, DateTime endDate = default(DateTime))
      : base(id, range, count, endDate)
    {
      Periodicity = periodicity;
    }

    public override DRecurrenceType Type
    {
      get { return DRecurrenceType.Daily1; }
    }

    public int Periodicity { get; set; }
  }
}
