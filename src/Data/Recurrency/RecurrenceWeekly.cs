/*
 * Describes a weekly recurrence with a periodicity and a set of weekday flags, its Type fixed to
 * Weekly. The constructor passes the id, range, count and end date on to RecurrenceBase.
 */
using System;

namespace ApiSamples.Data.Recurrency
{
	public class RecurrenceWeekly : RecurrenceBase
	{
		public override DRecurrenceType Type { get { return DRecurrenceType.Weekly; } }
		public int Periodicity { get; set; }
		public DWeekDays WeekDays { get; set; }

		public RecurrenceWeekly()
		{
		}

		public RecurrenceWeekly(Guid id, DRecurrenceRange range, int periodicity, DWeekDays weekDays, int count = 0,
			DateTime endDate = default(DateTime))
			: base(id, range, count, endDate)
		{
			Periodicity = periodicity;
			WeekDays = weekDays;
		}

	}}
