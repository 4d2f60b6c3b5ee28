/*
 * Fluent builder for HTTP requests to the sample API. Create formats the URL, and SetContent,
 * Setup and AddValidCodes queue changes. Send then builds a fresh HttpWebRequest from the factory,
 * applies every queued initializer in order and waits for the response while the UI keeps pumping
 * messages. On 401 it asks for credentials and retries, and listed status codes come back as a
 * ResponseReader rather than an exception. One static cookie container is shared by every request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ApiSamples.Forms;
using System.Threading.Tasks;
using Tools = ApiSamples.Tools.Tools;
using ApiSamples.Properties;

namespace ApiSamples.Tools
{
  public class RequestBuilder
  {
    #region private

    /// <summary>
    /// Builds a new request on each call, so every retry in Send starts from an unsent request.
    /// </summary>
    private readonly Func<HttpWebRequest> factory;
    /// <summary>
    /// Applied in the order added, after the factory has built the request; content writers and
    /// credentials are added here.
    /// </summary>
    private readonly List<Action<HttpWebRequest>> initializers;
    private string contentJson;
    /// <summary>
    /// Status codes that Send returns as a response instead of throwing; none by default.
    /// </summary>
    private HttpStatusCode[] validCodes;

    private RequestBuilder(string urlStr, WebMethod method)
    {
      initializers = new List<Action<HttpWebRequest>>();
      validCodes = new HttpStatusCode[0];
      // Reassigning the captured urlStr means a retry sees the already escaped string, which no
      // longer contains these characters. It is therefore escaped only once, e.g. "a b" becomes
      // "a%20b". Brackets are escaped by hand: EscapeUriString leaves them (RFC 3986), and a
      // relative string with brackets is not well formed.
      factory = () =>
      {
        // WebRequest.Create(url) не проходит дублирование сепараторов, заэнкоженных символов '%'
        // (типа в ISO даты %20 пробелы)

        if ("[{} ]".Any(i => urlStr.Contains(i))) urlStr = Uri.EscapeUriString(urlStr).Replace("[", "%5B").Replace("]", "%5D");
        
        Uri url;
        // A relative string such as api/databases resolves against the BaseAddress setting, and
        // anything else must parse as an absolute URI.
        if (Uri.IsWellFormedUriString(urlStr, UriKind.Relative))
          url = new Uri(new Uri(Settings.Default.BaseAddress), urlStr);
        else
          url = new Uri(urlStr);
        var request = (HttpWebRequest)WebRequest.Create(url);
        // One static container shares cookies across all requests until ResetCookies replaces it.
        request.CookieContainer = cookies;
        request.Accept = "text/json";
        // Only deflate is asked for, and the request decompresses it itself.
        request.Headers[HttpRequestHeader.AcceptEncoding] = "deflate";
        request.AutomaticDecompression = DecompressionMethods.Deflate;
        request.Method = method.ToString();
        return request;
      };
    }

    /// <summary>
    /// Logs the request on the form when one is given, runs the blocking GetResponse on a task and
    /// pumps messages every 50 ms until the task finishes.
    /// </summary>
    private ResponseReader SendCore(Form_BaseDemo form, bool responseContentOpen, bool clearLog, HttpWebRequest request, Form waitForm)
    {
      var sw = Stopwatch.StartNew();
      
      #region HtmlBuilder

      if (form != null)
      {
        if (clearLog)
          form.HtmlBuilder.Clear();
        form.HtmlBuilder.AddH("Request", 3, "left50");
        form.HtmlBuilder.AddDiv(i => i.AddSpan(request.Method, "urlm " + request.Method)
                                      .AddSpan(request.RequestUri.ToString(), "urlu"),
          "left50");

        form.HtmlBuilder.AddSpoiler("Headers", request.Headers.ToString(), classes: "left50");
        if (!string.IsNullOrWhiteSpace(contentJson))
          form.HtmlBuilder.AddSpoiler("Content", contentJson.Replace("  ", "    "), open: true,
            classes: "left50");
        form.HtmlBuilder.Update("Waiting response...");
      }

      #endregion

      // Exceptions from GetResponse surface from Wait or Result wrapped in AggregateException,
      // which Send unwraps.
      var task = Task.Factory.StartNew(() => new ResponseReader((HttpWebResponse)request.GetResponse()));

      while (!task.Wait(50)) 
      {
        // The wait form appears only when the response takes longer than 300 ms, and only once,
        // since Visible is then true.
        if (sw.ElapsedMilliseconds > 300 && !waitForm.Visible) waitForm.Show(waitForm.Owner);
        Application.DoEvents();
      }
      // унижение до нельзя асинхронности
      var result = task.Result;

      #region Log

      if (form != null)
        result.Log(form, responseContentOpen);

      #endregion

      return result;
    }

    private static void UpdateCookiesString()
    {
      // Snapshot of cookies for the base address, exposed through Cookies.
      cookiesString = cookies.GetCookieHeader(new Uri(Settings.Default.BaseAddress));
    }
    /// <summary>
    /// Takes credentials from AuthenticateInfoHandler when it is set, otherwise from AuthForm. On
    /// success it adds an initializer attaching them, so every later request from this builder
    /// carries them. Without credentials Send treats the 401 like any other status.
    /// </summary>
    private bool SetupAuth()
    {
      NetworkCredential credentials = null;
      if (AuthenticateInfoHandler != null)
        credentials = AuthenticateInfoHandler();
      else
        credentials = AuthForm.GetAuthInfo();
      if (credentials != null)
      {
        initializers.Add(request => { request.Credentials = credentials; });
        return true;
      }
      return credentials != null;
    }

    #endregion

    /// <summary>
    /// When set, replaces the interactive AuthForm prompt as the source of credentials.
    /// </summary>
    public static Func<NetworkCredential> AuthenticateInfoHandler { get; set; }

    public static RequestBuilder Create(string url, params object[] args)
    {
      return Create(WebMethod.GET, url, args);
    }
    /// <summary>
    /// url is a format string: Create(WebMethod.GET, "api/databases/{0}", id) yields api/databases/
    /// followed by id. The assert catches a method that lands among the format arguments, as when
    /// it is written after the URL and the first overload is chosen.
    /// </summary>
    public static RequestBuilder Create(WebMethod method, string url, params object[] args)
    {
      Debug.Assert(!args.OfType<WebMethod>().Any(), "Arguments contains WebMethod value");
      return new RequestBuilder(string.Format(url, args), method);
    }

    static CookieContainer cookies = new CookieContainer();
    
    /// <summary>
    /// Drops every stored cookie, so the next request starts with an empty container.
    /// </summary>
    public static void ResetCookies()
    {
      cookies = new CookieContainer();
      cookiesString = null;
    }

    static string cookiesString = null;
    public static string Cookies { get { return cookiesString ?? ""; } }
    /// <summary>
    /// Null content leaves the request without a body; anything else is serialized as indented
    /// JSON.
    /// </summary>
    public RequestBuilder SetContent(object content)
    {
      if (content == null) return this;

      var json = JsonConvert.SerializeObject(content, Formatting.Indented);
      return SetContentFromJson(json);
    }
    public RequestBuilder SetContentFromJson(string json)
    {
      if (json == null) throw new ArgumentNullException("json", "json is null.");
      contentJson = json;
      // The body is written when the initializers run in Send, once per attempt, because each
      // retry builds a new request.
      initializers.Add(request =>
      {
        request.ContentType = "text/json";
        using (var writer = new StreamWriter(request.GetRequestStream()))
        {
          writer.Write(json);
        }
      });
      return this;
    }
    public RequestBuilder AddValidCodes(params HttpStatusCode[] code)
    {
      // Union drops duplicates, so adding a code twice has no effect.
      validCodes = validCodes.Union(code).ToArray();
      return this;
    }

    public RequestBuilder Setup(Action<HttpWebRequest> handler)
    {
      if (handler == null) throw new ArgumentNullException("handler", "handler is null.");
      initializers.Add(handler);
      return this;
    }

    /// <summary>
    /// Loops until a response is returned or an exception escapes; only a 401 that yields
    /// credentials leads to another pass.
    /// </summary>
    public ResponseReader Send(Form_BaseDemo form = null, bool performLog = true, bool responseContentOpen = true, bool clearLog = false)
    {
      while (true)
      {
        try
        {
          var request = factory();
          initializers.ForEach(i => i(request));

          // size not set. Under Mono a request whose content is written still reads -1 and is
          // already started (setting the length throws), so only a request without content gets 0.
          if (contentJson == null && request.ContentLength < 0) request.ContentLength = 0;

          // The wait cursor and wait form attach to the first visible demo form, or else to the
          // first open form; First throws when no form is open.
          var visibleForm = Application.OpenForms.OfType<Form_BaseDemo>().FirstOrDefault(i => i.Visible) ?? Application.OpenForms.OfType<Form>().First();
          visibleForm.UseWaitCursor = true;

          try
          {
            using (var waitForm = new WaitForm(visibleForm))
            {
              waitForm.Owner = visibleForm;
              Debug.Assert(waitForm.Owner == visibleForm);
              waitForm.StartPosition = FormStartPosition.CenterScreen;
              waitForm.UseWaitCursor = true;
              waitForm.Visible = false;

              return SendCore(form, responseContentOpen, clearLog, request, waitForm);
            }
          }
          finally
          {
            visibleForm.UseWaitCursor = false;
          }
        }
        catch (Exception ex)
        {
          // Errors from the response task arrive wrapped, and only the first inner exception is
          // examined.
          var a = ex as AggregateException;
          if (a != null)
            ex = a.InnerException;

          var webEx = ex as WebException;
          // throw; rethrows the caught exception as it was, wrapper included.
          if (webEx == null) throw;
          // Timeouts and connection failures are rethrown unwrapped; only HTTP status errors are handled.
          if (webEx.Status != WebExceptionStatus.ProtocolError) throw webEx;

          var httpResponse = (HttpWebResponse)webEx.Response;
          if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
          {
            if (SetupAuth())
            {
              httpResponse.Close(); // frees its connection for the retry
              if (form != null) form.HtmlBuilder.Clear();
              // The retry rebuilds the request and replays all initializers, now including the
              // credentials.
              continue;
            }
          }
          // A 401 for which no credentials were given also ends up here.
          if (!validCodes.Contains(httpResponse.StatusCode)) throw webEx;
          return new ResponseReader(httpResponse);
        }
        finally
        {
          // Runs after every attempt, whether it succeeded or failed, so Cookies also reflects
          // cookies set by error responses.
          UpdateCookiesString();
        }
      }
    }
  }

}
