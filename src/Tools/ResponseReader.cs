/*
 * Wraps an HttpWebResponse and turns it into logged HTML, text, typed objects or an image. The
 * body is read once into a cached string, so Log and a later GetAs or GetAsJson share the same
 * text instead of reading the consumed stream again.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using ApiSamples.Forms;
using Newtonsoft.Json;
using System.Drawing;

namespace ApiSamples.Tools
{
    public class ResponseReader
    {
        private string jsonText;

        public ResponseReader(HttpWebResponse response)
        {
            Response = response;
        }

        public HttpWebResponse Response { get; private set; }

        public void Log(Form_BaseDemo form, bool responseContentOpen)
        {
            // Nothing is logged unless there is both a response and a form to write into.
            if (Response != null && form != null)
            {
                form.HtmlBuilder
                    .AddH(string.Format("Response: {0} ({1})", (int) Response.StatusCode, Response.StatusDescription), 4,
                        "left50");

                var cls = "left50";
                form.HtmlBuilder.AddSpoiler("Headers", Response.Headers.ToString(), classes: cls);
                form.HtmlBuilder.AddSpoiler("Cookies", RequestBuilder.Cookies, classes: cls);

                // Content is shown only when the content type mentions json, ignoring case; double
                // spaces are widened to four for deeper indentation.
                if (Response.ContentType.ToLowerInvariant().Contains("json"))
                    form.HtmlBuilder.AddSpoiler("Content", GetAsJson().Replace("  ", "    "), responseContentOpen,
                        cls);
            }
        }

        public string GetAsJson()
        {
            // A ContentLength of 0 counts as no content, but an unknown length, reported as -1,
            // still passes and is read.
            if (Response == null || Response.ContentLength==0)
                throw new InvalidOperationException("Content not present");

            if (String.IsNullOrEmpty(jsonText))
            {
                using (var stream = Response.GetResponseStream())
                {
                    // The charset is the one Content-Type names (Content-Encoding names a compression).
                    var encoding = Response.ContentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) < 0 ? null : Response.CharacterSet;
                    // Falls back to UTF-8 when the response names no charset.
                    var encoder = String.IsNullOrWhiteSpace(encoding) ? Encoding.UTF8 : Encoding.GetEncoding(encoding);

                    jsonText = new StreamReader(stream, encoder).ReadToEnd();
                }
            }

            return jsonText;
        }

        public T GetAs<T>(bool memberSafe = false, bool throwIfEmpty = false)
        {
            var text = GetAsJson();

            // Blank text yields default(T), which is null for classes and an all-default struct
            // for structs, unless throwIfEmpty asks for an exception.
            if (String.IsNullOrWhiteSpace(text))
            {
                if (throwIfEmpty)
                    throw new InvalidOperationException("Json content is empty");
                
                return default(T);
            }

            var settings = new JsonSerializerSettings();
            if (memberSafe)
                settings.MissingMemberHandling = MissingMemberHandling.Ignore;

            return JsonConvert.DeserializeObject<T>(text);
        }

        public Image GetAsImage()
        {
            // Unlike GetAsJson, a length of -1 fails here too, and the stream is read directly
            // rather than through the cached text.
            if (!(Response.ContentLength>0))
                throw new InvalidOperationException("Content not present");

            using (var stream = Response.GetResponseStream())
            {
                return Image.FromStream(stream);
            }
        }
    }
}
