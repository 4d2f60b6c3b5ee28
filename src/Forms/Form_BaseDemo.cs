/*
 * Provides the shared demo window, with buttons laid out in the top splitter panel by a
 * ButtonContainer and results shown in a web browser below, written through HtmlBuilder. Each
 * click first passes DoBeforeButtonHandler, which titles and clears the output and then returns
 * the virtual BeforeButtonHandler result to the container. An exception from a handler is
 * formatted and added as an Error spoiler. Closing the form is refused while a handler is running.
 */
using ApiSamples.Data;
using ApiSamples.Tools;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  public partial class Form_BaseDemo : BaseForm
  {
    public Form_BaseDemo()
    {
      InitializeComponent();
      HtmlBuilder = new HtmlBuilder(this);
      // The container reports its needed height through SetOwnerSize, which becomes the splitter
      // distance and so the height of the fixed top panel.
      buttonContainer = new ButtonContainer(splitContainer1.Panel1, 
                                            26, 
                                            new System.Drawing.Size(12, 12), 
                                            0, 
                                            System.Drawing.ContentAlignment.MiddleLeft, 
                                            10) { 
                                              SetOwnerSize = i => splitContainer1.SplitterDistance = i,
                                              BeforeButtonHandler = DoBeforeButtonHandler,
                                              ButtonExecuteException = DoButtonExecuteException
      };
    }

    public HtmlBuilder HtmlBuilder { get; private set; }

    private void Form_BaseDemo_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (buttonContainer.IsInButtonHandler)
        e.Cancel = true;
    }

    protected void AddButton(string text, Action<Button> update, Action handler)
    {      
      // Wraps the parameterless handler into the container's callback and ignores the argument
      // that callback receives.
      buttonContainer.AddButton(text, update, i => handler());
    }

    private bool DoBeforeButtonHandler(Button button)
    {
      HtmlBuilder.CurrentActionText = button.Text;   
      HtmlBuilder.Clear();
        
      return BeforeButtonHandler();
    }

    private void DoButtonExecuteException(Exception ex, out string msg)
    {
      HtmlBuilder.AddSpoiler("Error:", FormatException(ex, out msg));
    }

    /// <summary>
    /// Derived forms override this to add preconditions, and its result is what
    /// DoBeforeButtonHandler hands back to the container.
    /// </summary>
    protected virtual bool BeforeButtonHandler()
    {
      return true;
    }

    /// <summary>
    /// Unwraps an AggregateException, which is expected to hold exactly one inner exception. For a
    /// WebException with a response, msg gets the status description in parentheses, so Error with
    /// status Not Found gives Error(Not Found). The returned detail adds the response body when a
    /// content type is declared; any other exception returns its full ToString.
    /// </summary>
    private string FormatException(Exception ex, out string msg)
    {
      msg = null;

      var agr = ex as AggregateException;
      Debug.Assert(agr == null || agr.InnerExceptions.Count == 1);
      if(agr != null)
        ex = agr.InnerException;

      msg = ex.Message;
      var we = ex as WebException;
      if (we != null)
      {
        string c = we.Message;
        if (we.Response != null)
        {
          msg += string.Format("({0})", ((HttpWebResponse)we.Response).StatusDescription);
          if (!string.IsNullOrWhiteSpace(we.Response.ContentType))
          {
            using (var sr = new StreamReader(we.Response.GetResponseStream()))
            {
              c += "\r\nContent:\r\n" + sr.ReadToEnd();
            }
          }          
        }
        return c;
      }
      else
        return ex.ToString();
    }

    /// <summary>
    /// A session counts as open while the cookie string holds sid=.
    /// </summary>
    protected bool IsSessionOpen { get { return RequestBuilder.Cookies.Contains("sid="); } }
    

    protected static JObject ObjectItemValues(string url, params string[] properties)
    {
      var itemObj = RequestBuilder.Create(url)
                                  .Send(performLog: false)
                                  .GetAs<ObjectItem<JObject>>();

      return ObjectItemValues(itemObj, properties);
    }

    protected static JObject ObjectItemValues(ObjectItem<JObject> objectItem, params string[] properties)
    {
      return ObjectItemValues(objectItem, false, properties);
    }

    /// <summary>
    /// Builds a short JSON view of an item. With withSystem it adds Id, and for an Entity also its
    /// code, new flag, modification, revision and editing user. It then copies only the requested
    /// properties and adds a placeholder entry marking the rest as omitted.
    /// </summary>
    protected static JObject ObjectItemValues(ObjectItem<JObject> objectItem, bool withSystem, params string[] properties)
    {
      var res = new JObject();

      if (withSystem)
      {
        res["Id"] = JToken.FromObject(objectItem.Id);
        var entityItem = objectItem as Entity<JObject>;
        if (entityItem != null)
        {
          res["Code"] = JToken.FromObject(entityItem.Code);
          res["IsNew"] = JToken.FromObject(entityItem.IsNew);
          res["Modified"] = JToken.FromObject(entityItem.Modified);
          res["Revision"] = JToken.FromObject(entityItem.Revision);
          res["EditingUser"] = JToken.FromObject(entityItem.EditingUser);
        }
      }

      res["Properties"] = new JObject();
      foreach (var i in properties)
        res["Properties"][i] = objectItem.Properties[i];

      res["Properties"]["... other properties ..."] = new JValue("...");

      return res;
    }
  }
}
