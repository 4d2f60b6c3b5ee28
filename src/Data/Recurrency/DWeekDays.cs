/*
 * Each weekday is its own bit, so days combine with OR; for example WorkDays is 2+4+8+16+32 = 62
 * and EveryDay is 127.
 */
using System;
namespace ApiSamples.Data.Recurrency {
	[Flags]
	public enum DWeekDays {
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
		WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
		WeekendDays = Saturday | Sunday,
		EveryDay = Monday | Tuesday | Wednesday | Thursday | Friday | Saturday | Sunday
	}
}
