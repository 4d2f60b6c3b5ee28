/*
 * Chooses how a recurrence ends: never, after a count, or by date.
 */
namespace ApiSamples.Data.Recurrency {
	public enum DRecurrenceRange {
		NoEndDate = 0,
		OccurrenceCount = 1,
		EndByDate = 2
	}
}
