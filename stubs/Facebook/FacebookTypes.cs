// Stand-in for the Facebook SDK for Unity's public types: delegates, HTTP method, access token and result interfaces.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    /// <summary>An Open Graph action type for app requests; the scripts only ever pass null.</summary>
    public sealed class OGActionType
    {
        private OGActionType()
        {
        }
    }

    /// <summary>The token of the signed-in user, set by a login and cleared by LogOut.</summary>
    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions);
        }

        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    public interface IGetDeepLinkResult : IResult
    {
        string DeepLink { get; }
    }
}
