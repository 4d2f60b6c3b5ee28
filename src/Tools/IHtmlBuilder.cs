/*
 * Defines a fluent HTML builder contract: every method returns the builder so calls chain, and
 * Action<IHtmlBuilder> overloads take nested content as a callback that receives a builder.
 */
using System;

using Newtonsoft.Json;

namespace ApiSamples.Tools
{
public interface IHtmlBuilder
{
  /// <summary>
  /// Optional classes comes before params styles, so callers passing styles positionally must also
  /// supply classes, even as null.
  /// </summary>
  IHtmlBuilder AddTag(string tag, Action<IHtmlBuilder> content, string classes = null, params string[] styles);
  IHtmlBuilder Add(string content);

  IHtmlBuilder AddSpoiler(string caption, string content, bool open = false, string classes = null);

  IHtmlBuilder AddH(string content, int size, string classes = null, params string[] styles);
  IHtmlBuilder AddDiv(string content, string classes = null, params string[] styles);
  IHtmlBuilder AddDiv(Action<IHtmlBuilder> content, string classes = null, params string[] styles);

  IHtmlBuilder AddSpan(string content, string classes = null, params string[] styles);
  IHtmlBuilder AddSpan(Action<IHtmlBuilder> content, string classes = null, params string[] styles);
}
}
