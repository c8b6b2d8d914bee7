/*
 * Entry point for one HTTP request: sets the shared JsonReply.Response and the thread culture,
 * logs the request with any password cut from login URLs, then hands GET to ProcessGet and POST to
 * ProcessPost and returns their bytes. Other methods get a method-not-allowed reply and any
 * exception a bad-request reply, both UTF-8 JSON; JsonReply.Response is reset to null in every
 * case.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace ARM.RestHandlers
{
  public class RequestProcessing
  {
    public static byte[] Handle(HttpListenerContext context, DM dm, ecLogger logger)
    {
      string rawUrl = context.Request.RawUrl;
      string httpMethod = context.Request.HttpMethod;
      JsonReply.Response = context.Response;
      Thread.CurrentThread.CurrentCulture = new CultureInfo("uk-UA");
      UserInfo userInfo = new UserInfo("-", "-");
      try
      {
        userInfo.UserIp = context.Request.RemoteEndPoint.Address.ToString();
        userInfo.UpdateHostName();
      }
      catch
      {
      }
      string pathAndQuery = context.Request.Url.PathAndQuery;
      if (pathAndQuery.Contains("/login?"))
      {
        // Example: "/api/v1/login?user=a&pass=b" is cut at "&pass" to "/api/v1/login?user=a".
        int length = pathAndQuery.IndexOf("&pass");
        if (length < 0)
          length = pathAndQuery.IndexOf("?pass");
        if (length > 0)
          pathAndQuery = pathAndQuery.Substring(0, length);
      }
      ApiLog.ToLog(userInfo, string.Format("Starting query: [{0}] {1}", httpMethod, pathAndQuery), MsgType.MSG);
      try
      {
        switch (httpMethod)
        {
          case "GET":
            return new ProcessGet(context, dm).GetReply();
          case "POST":
            return new ProcessPost(context, dm).GetReply();
          default:
            return Encoding.UTF8.GetBytes(JsonReply.GetMethodNotAllowedError(rawUrl));
        }
      }
      catch (Exception ex)
      {
        RestHelper.Log(ex);
        return Encoding.UTF8.GetBytes(JsonReply.GetBadRequestError(rawUrl));
      }
      finally
      {
        JsonReply.Response = null;
      }
    }
  }
}
