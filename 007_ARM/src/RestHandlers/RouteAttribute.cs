/*
 * Tags an item with a route, the reply content type and whether a token or a user-password check
 * is needed; the properties are settable, so values can change after construction. In the
 * two-argument form the route is lower-cased before the comparison, so "/API/V1/Login" also needs
 * no token, while a null route throws there.
 */
using System;

namespace ARM.RestHandlers
{
  [AttributeUsage(AttributeTargets.All)]
  internal class RouteAttribute : Attribute
  {
    private string _route;
    private string _contentType;
    private bool _isTokenCheck;
    private bool _isUserPassCheck;

    /// <summary>
    /// Flags are kept exactly as given; userPassCheck is false when omitted.
    /// </summary>
    public RouteAttribute(string route, string contentType, bool tokenCheck, bool userPassCheck = false)
    {
      this._route = route;
      this._contentType = contentType;
      this._isTokenCheck = tokenCheck;
      this._isUserPassCheck = userPassCheck;
    }

    // Without flags a route needs a token, except sign-in, the token check and the liveness test.
    public RouteAttribute(string route, string contentType)
      : this(route, contentType, Array.IndexOf(new[] { "/api/v1/login", "/api/v1/checktoken", "/api/v1/callbacktest" }, route.ToLower()) < 0)
    {
    }

    public virtual string Route
    {
      get
      {
        return this._route;
      }
      set
      {
        this._route = value;
      }
    }

    public virtual string ContentType
    {
      get
      {
        return this._contentType;
      }
      set
      {
        this._contentType = value;
      }
    }

    public virtual bool IsTokenCheck
    {
      get
      {
        return this._isTokenCheck;
      }
      set
      {
        this._isTokenCheck = value;
      }
    }

    public virtual bool IsUserPassCheck
    {
      get
      {
        return this._isUserPassCheck;
      }
      set
      {
        this._isUserPassCheck = value;
      }
    }
  }
}
