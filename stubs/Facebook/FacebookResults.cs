// Stand-in for the Facebook SDK's result objects: the JSON body as RawResult and ResultDictionary, or an error.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    internal class FacebookResult : IResult
    {
        internal FacebookResult(Dictionary<string, object> body, string error = null)
        {
            ResultDictionary = body;
            // RawResult is this body re-serialized by Json.NET rather than the raw response string
            // that the Facebook SDK keeps, so its formatting and key order follow the dictionary.
            RawResult = body == null ? null : JsonConvert.SerializeObject(body);
            Error = error;
        }

        public string Error { get; private set; }

        public string RawResult { get; private set; }

        public IDictionary<string, object> ResultDictionary { get; private set; }
    }

    internal sealed class LoginResult : FacebookResult, ILoginResult
    {
        internal LoginResult(Dictionary<string, object> body, AccessToken accessToken) : base(body)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; private set; }
    }

    internal sealed class GraphResult : FacebookResult, IGraphResult
    {
        internal GraphResult(Dictionary<string, object> body, string error = null) : base(body, error)
        {
        }
    }

    internal sealed class ShareResult : FacebookResult, IShareResult
    {
        internal ShareResult(Dictionary<string, object> body) : base(body)
        {
        }
    }

    internal sealed class AppRequestResult : FacebookResult, IAppRequestResult
    {
        internal AppRequestResult(Dictionary<string, object> body) : base(body)
        {
        }
    }

    internal sealed class PayResult : FacebookResult, IPayResult
    {
        internal PayResult(Dictionary<string, object> body, string error) : base(body, error)
        {
        }
    }

    internal sealed class GetDeepLinkResult : FacebookResult, IGetDeepLinkResult
    {
        internal GetDeepLinkResult(Dictionary<string, object> body, string deepLink) : base(body)
        {
            DeepLink = deepLink;
        }

        public string DeepLink { get; private set; }
    }
}
