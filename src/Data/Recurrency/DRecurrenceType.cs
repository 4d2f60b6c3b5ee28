/*
 * Numbers the recurrence patterns from 1 to 7, with Weekly as 3.
 */
namespace ApiSamples.Data.Recurrency {
	public enum DRecurrenceType {
		Daily1 = 1,
		Daily2 = 2,
		Weekly = 3,
		Monthly1 = 4,
		Monthly2 = 5,
		Yearly1 = 6,
		Yearly2 = 7
	}
}
