/*
 * With runs the handler only when the value is not null; otherwise the function form returns
 * default(TR), e.g. null for a string result.
 */
using System;
using System.Windows.Forms;

namespace ApiSamples.Tools
{
  public static class Tools
  {
    public static TR With<T, TR>(this T obj, Func<T, TR> handler)
    {
      if (ReferenceEquals(obj, null)) return default(TR);
      return handler(obj);
    }
    public static void With<T>(this T obj, Action<T> handler)
    {
      if (ReferenceEquals(obj, null)) return;
      handler(obj);
    }
  }

}
