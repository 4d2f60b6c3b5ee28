/*
 * Four HTTP verbs; GET is implicitly zero and so the default.
 */
namespace ApiSamples.Tools
{
	public enum WebMethod
	{
		GET,
		POST,
		PUT,
		DELETE
	}
}
