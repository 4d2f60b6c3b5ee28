/*
 * Numbers a week within a month; None is zero, the enum's default.
 */
namespace ApiSamples.Data.Recurrency
{
	public enum DWeekOfMonth
	{
		None = 0,
		First = 1,
		Second = 2,
		Third = 3,
		Fourth = 4,
		Last = 5
	}
}
