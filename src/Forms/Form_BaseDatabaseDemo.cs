/*
 * Extends the demo form so that, before any button runs, a database is chosen and credentials are
 * verified against it, and both are kept for the form's lifetime. Helper methods then find or
 * create entities by a name property in that database, merging caller content into a properties
 * object before the POST.
 */
using ApiSamples.Data;
using ApiSamples.Tools;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows.Forms;

namespace ApiSamples.Forms
{
  public class Form_BaseDatabaseDemo : Form_BaseDemo
  {
    protected Form_BaseDatabaseDemo()
    {
    }

    /// <summary>
    /// The base check runs first, and the database and login prompts appear only when it passes.
    /// </summary>
    protected override bool BeforeButtonHandler()
    {
      return base.BeforeButtonHandler() && DoLoad();
    }

    protected virtual bool DoLoad()
    {
      // Both values have private setters and are set only here, so once accepted they are reused
      // and later clicks skip the prompts.
      if (DatabaseInfo == null)
      {
        DatabaseInfo = SelectDatabaseForm.SelectDatabase();
        if (DatabaseInfo == null)
          return false;
      }      
      
      if(AuthInfo == null)
      {
        // Repeats until the server accepts the credentials or the user cancels. A WebException
        // from the PUT counts as rejected credentials and shows the prompt again. AuthInfo is
        // reassigned on every pass, so a cancel after a failure leaves it null and returns false.
        while(true)
        {          
          AuthInfo = AuthForm.GetAuthInfo();
          if (AuthInfo == null)
            return false;

          try
          {            
            RequestBuilder.Create(WebMethod.PUT, "api/databases/{0}/auth", DatabaseInfo.Id)
                          .SetContent(new { login = AuthInfo.UserName, passwordHash = AuthInfo.Password })
                          .Send(performLog: false)
                          .Response.Close(); // unread, so closed to free its connection for the next requests
          }
          catch (WebException )
          {
            MessageBox.Show("Invalid user name or password");
            continue;
          }
          break;
        }
      }
     
      Text = string.Format("Database: {0}, UserName: {1}", DatabaseInfo.Name, AuthInfo.UserName);

      return true;
    }
    
    public DatabaseInfo DatabaseInfo { get; private set; }
    public NetworkCredential AuthInfo { get; private set; }

    protected Tuple<Guid, string> CreateUser(int num)
    {
      return CreateUser("demo api user " + num);
    }

    protected Tuple<Guid, string> CreateUser(string name, object content = null)
    {
      var reqContent = ToJObj(content);
      // A password hash of 1 is forced into the properties, overwriting any given in content. The
      // content is used only when no user with that login exists yet; an existing user is returned
      // unchanged.
      SetProp(reqContent, "passwordhash", "1");      
      return CreateEntityByName("users", "login", name, reqContent);
    }

    /// <summary>
    /// Looks the entity up by name first and creates it only when none is found, so repeated runs
    /// reuse the same record. Single quotes are doubled for the filter, e.g. O'Neil becomes
    /// O''Neil, and the filter is URL-encoded, so braces, ampersands, hashes and pluses stay in it.
    /// </summary>
    protected Tuple<Guid, string> CreateEntityByName(string entity, string nameProperty, string name, object content = null)
    {
      var url = "api/databases/{0}/entities/{1}/query?fields=id&filter=" + HttpUtility.UrlEncode(string.Format("[{0}] like '{1}'", nameProperty, (name ?? "").Replace("'", "''")));

      var id = RequestBuilder.Create(url, DatabaseInfo.Id, entity)
                             .Send(performLog: false)
                             .GetAs<ObjectList<JObject>>()
                             .Items
                             .Select(i => i["id"].ToObject<Guid>())
                             .FirstOrDefault();

      // Guid.Empty comes from FirstOrDefault when the lookup matched nothing, and only then is a
      // new entity posted.
      if (id == Guid.Empty)
      {
        var reqContent = ToJObj(content);
        // The name goes into the properties object, replacing any value already stored under the
        // same key.
        SetProp(reqContent, nameProperty, name);

        id = RequestBuilder.Create(WebMethod.POST, "api/databases/{0}/entities/{1}", DatabaseInfo.Id, entity)
                           .SetContent(reqContent)
                           .Send(performLog: false)
                           .GetAs<ObjectId>()
                           .Id;
      }

      // Returns the name as passed in, whether the id came from the lookup or from the new record.
      return Tuple.Create(id, name);
    }

    private JObject ToJObj(object content)
    {
      // A JObject argument is returned as is, so SetProp then modifies the caller's own object.
      var obj = content as JObject;
      if (obj != null)
        return obj;

      if (content != null)
        return JObject.FromObject(content);

      return new JObject();
    }

    private void SetProp(JObject content, string name, object value)
    {
      // Matches the properties key in any letter case, so content that carries Properties or
      // properties both receive the value, and a missing key is added in lower case. The value
      // under that key must be a JObject, or the cast throws.
      var prop = content.Properties().Where(i => i.Name.Equals("properties", StringComparison.InvariantCultureIgnoreCase))
                             .Select(i => (JObject)i.Value)
                             .FirstOrDefault();
      if(prop == null)
      {
        prop = new JObject();
        content["properties"] = prop;
      }

      prop[name] = JToken.FromObject(value);
    }
  }
}
