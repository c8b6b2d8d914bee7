/*
 * Keeps an in-process cache of signed-in users, each UserInfo mapped to an sUserInfo, and checks
 * credentials against the web_Users table. Login and CheckUserPassword both fetch or create the
 * cached entry through GetUser, run CheckUser, and map its numeric code to a text through
 * getCheckResultDescr. CheckUser removes the entry from the cache on any failure. CheckResult is
 * one static field that every check overwrites.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ARM.RestHandlers
{
  internal class RequestLogin
  {
    public static Dictionary<UserInfo, sUserInfo> SUserInfoDict = new Dictionary<UserInfo, sUserInfo>();
    /// <summary>
    /// Code of the latest CheckUser call made by Login or CheckUserPassword; -100 until the first
    /// one.
    /// </summary>
    public static int CheckResult = -100;

    public static UserInfo GetUser(string token)
    {
      // Linear scan of the cached keys; null when no entry carries this token.
      foreach (UserInfo userInfo in RequestLogin.SUserInfoDict.Keys)
      {
        if (userInfo.Token.Equals(token))
          return userInfo;
      }
      return null;
    }

    /// <summary>
    /// Returns the cached entry for this pair while its token still passes CheckToken; a stale
    /// entry is removed and, like an unknown pair, replaced by a new UserInfo with an empty
    /// sUserInfo, so the result is never null.
    /// </summary>
    public static UserInfo GetUser(string user, string pass)
    {
      foreach (UserInfo userInfo in RequestLogin.SUserInfoDict.Keys)
      {
        if (userInfo.User.Equals(user) && userInfo.Pass.Equals(pass))
        {
          if (!userInfo.CheckToken(userInfo.Token))
          {
            // Leaving the loop right after Remove stops the enumerator from advancing over a
            // changed dictionary, which would throw.
            RequestLogin.SUserInfoDict.Remove(userInfo);
            break;
          }
          return userInfo;
        }
      }
      UserInfo key = new UserInfo(user, pass);
      RequestLogin.SUserInfoDict.Add(key, new sUserInfo());
      return key;
    }

    /// <summary>
    /// The server argument is not read; an entry whose token fails its own check is removed before
    /// false is returned.
    /// </summary>
    public static bool CheckToken(string token, string server)
    {
      UserInfo user = RequestLogin.GetUser(token);
      if (user == null)
        return false;
      if (user.CheckToken(token))
        return true;
      RequestLogin.SUserInfoDict.Remove(user);
      return false;
    }

    public static bool CheckUserPassword(
      string user,
      string password,
      string server,
      DM dm,
      System.Net.HttpListenerContext listener,
      out UserInfo uinfo,
      out string err)
    {
      uinfo = null;
      err = null;
      // The name "localhost" in any case is replaced by the IPv4 loopback literal before it
      // reaches CheckUser.
      if (server.ToLower() == "localhost" && System.Net.Sockets.Socket.OSSupportsIPv6)
        server = "127.0.0.1";
      UserInfo userInfo = RequestLogin.GetUser(user, password);
      if (listener != null && userInfo != null)
      {
        // A missing endpoint or failed host lookup is ignored so the credential check still runs.
        try
        {
          userInfo.UserIp = listener.Request.RemoteEndPoint.Address.ToString();
          userInfo.UpdateHostName();
        }
        catch
        {
        }
      }
      string Text = "Authorization attempt, user: {0}; {2} Result: {1} {3}";
      RequestLogin.CheckResult = RequestLogin.CheckUser(user, password, server, Config.Instance.DataBase, userInfo, dm);
      // Only 0 and codes above 5 pass; -1, 1 to 5 and any other negative code, such as -100, fail.
      bool Ok = RequestLogin.CheckResult == 0 || RequestLogin.CheckResult > 5;
      ApiLog.ToLog(userInfo, (MainVar.DbLogMessageType) (Ok ? 1100004 : 1100005), Text, user, RequestLogin.CheckResult, Ok ? "OK" : "Failed", RequestLogin.getCheckResultDescr(RequestLogin.CheckResult));
      if (Ok)
        uinfo = userInfo;
      else
        err = RequestLogin.getCheckResultDescr(RequestLogin.CheckResult);
      return Ok;
    }

    public static string Login(string user, string pass, string server, DM dm)
    {
      string dbName = Config.Instance.DataBase;
      UserInfo user1 = RequestLogin.GetUser(user, pass);
      if (server.ToLower() == "localhost" && System.Net.Sockets.Socket.OSSupportsIPv6)
        server = "127.0.0.1";
      RequestLogin.CheckResult = RequestLogin.CheckUser(user, pass, server, dbName, user1, dm);
      string checkResultDescr = RequestLogin.getCheckResultDescr(RequestLogin.CheckResult);
      Program.Logger.ToLog(true, "Authorization attempt, user: {0}; result: {1}; {2}", user, RequestLogin.CheckResult, checkResultDescr ?? "OK");
      // Here success means the code has no description, so 0, codes above 5 and negative codes
      // other than -1 all return a token reply.
      return string.IsNullOrEmpty(checkResultDescr) ? JsonReply.GetSuccessReplyToken(user1.Token) : JsonReply.GetUnauthorizedError("/api/login", checkResultDescr);
    }

    /// <summary>
    /// Returns null for 0, for codes above 5 and for negative codes other than -1; callers read
    /// null as no error.
    /// </summary>
    private static string getCheckResultDescr(int checkResult)
    {
      switch (checkResult)
      {
        case -1:
          return "User checking failed";
        case 1:
          return "User not found";
        case 2:
          return "Incorrect password";
        case 3:
          return "User is closed";
        case 4:
          return "User is blocked";
        case 5:
          return "User is denied access to API client";
        default:
          return null;
      }
    }

    /// <summary>
    /// Checks in a fixed order: exactly one web_Users row for the name (else 1), the stored
    /// password decrypted and trimmed equal to pwd (else 2), an empty stopDt (else 3), isblocked
    /// equal to "0" (else 4); only then does PasswF.CheckEcRole set the code.
    /// </summary>
    public static int CheckUser(string un, string pwd, string srv, string dbn, UserInfo user, DM dm)
    {
      int num1 = -1;
      try
      {
        // Single quotes are doubled because the name sits inside a quoted literal of the query
        // text; null becomes an empty name.
        string safeUn = (un ?? string.Empty).Replace("'", "''");
        DataTable dataTable = dm.ExecQryNE("select * from web_Users where un='{0}'", safeUn);
        if (dataTable.Rows.Count != 1)
        {
          RequestLogin.SUserInfoDict.Remove(user);
          return 1;
        }
        user.UserId = Convert.ToInt32(dataTable.Rows[0]["id"]);
        string input1 = dataTable.Rows[0]["stopDt"].ToString();
        string str1 = dataTable.Rows[0]["isblocked"].ToString();
        string input2 = dataTable.Rows[0]["pwd"].ToString();
        if (pwd != Cryptor_AES.Dec(input2, false).Trim())
        {
          RequestLogin.SUserInfoDict.Remove(user);
          return 2;
        }
        // Any non-empty stopDt text marks the user closed, whatever its value.
        if (input1 != "")
        {
          RequestLogin.SUserInfoDict.Remove(user);
          return 3;
        }
        if (str1 != "0")
        {
          RequestLogin.SUserInfoDict.Remove(user);
          return 4;
        }
        num1 = PasswF.CheckEcRole(un, pwd, srv, dbn, RequestLogin.SUserInfoDict[user], new int?(124));
        // A non-negative role result marks the cached sUserInfo with useEcRole.
        if (num1 >= 0)
          RequestLogin.SUserInfoDict[user].useEcRole = true;
        return num1;
      }
      catch
      {
        // On an exception the entry is removed and num1 returned, which is -1 unless CheckEcRole
        // had already returned.
        RequestLogin.SUserInfoDict.Remove(user);
        return num1;
      }
    }

    /// <summary>
    /// Hashes the ASCII bytes of input with MD5 and returns 32 uppercase hex digits, two per byte;
    /// non-ASCII characters are encoded as '?' first.
    /// </summary>
    public static string CalculateMd5Hash(string input)
    {
      byte[] bytes = System.Text.Encoding.ASCII.GetBytes(input);
      byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(bytes);
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      for (int index = 0; index < hash.Length; ++index)
        stringBuilder.Append(hash[index].ToString("X2"));
      return stringBuilder.ToString();
    }
  }
}
