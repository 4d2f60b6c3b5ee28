/*
 * Names the time scales, from year down to day, numbered 0 to 4.
 */
namespace ApiSamples.Data {
	public enum HystoryModeScaleKind {
		Year = 0,
		Quarter = 1,
		Month = 2,
		Week = 3,
		Day = 4
	}
}
