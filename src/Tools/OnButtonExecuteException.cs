/*
 * Delegate turning an exception into a message; C# requires handlers to assign msg.
 */
using System;

namespace ApiSamples.Tools
{
	public delegate void OnButtonExecuteException(Exception ex, out string msg);
}
