/*
 * Lists the states a database can report, from normal through creating and updating to restoring.
 */
namespace ApiSamples.Data {
	public enum DatabaseState {
		Normal = 0,
		Creating = 1,
		Updating = 2,
		Restoring = 3
	}
}
