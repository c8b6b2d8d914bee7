/*
 * Pairs a reflected handler method with the content type of its reply and flags for the token and
 * user-password checks.
 */
using System.Reflection;

namespace ARM.RestHandlers
{
  public struct MethodInvokeStruct
  {
    public MethodInfo Method;
    public bool IsToken;
    public bool IsUserPass;
    public string ContentType;

    public MethodInvokeStruct(MethodInfo method, bool isToken, bool isUserPass, string contentType)
    {
      this.Method = method;
      this.IsToken = isToken;
      this.IsUserPass = isUserPass;
      this.ContentType = contentType;
    }
  }
}
