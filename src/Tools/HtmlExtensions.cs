/*
 * Escapes angle brackets so text such as "@D<value>" displays literally in HTML.
 */
using System;

namespace ApiSamples.Tools
{
    public static class HtmlExtensions
    {
        public static string Mask(this string text)
        {
            return text.Replace("<", "&lt;").Replace(">", "&gt;");
        }
    }
}
