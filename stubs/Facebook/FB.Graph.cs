// Stand-in for the Facebook SDK's FB.API: answers the Graph paths the scripts ask from the local user's data.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static partial class FB
    {
        /// <summary>A Graph POST (e.g. an Open Graph action) made through FB.API.</summary>
        public sealed class GraphPost
        {
            public string Id;
            public string Path;
            public Dictionary<string, string> FormData;
        }

        /// <summary>Graph POSTs made through FB.API, in order; a DELETE of a post's id removes it.</summary>
        public static readonly List<GraphPost> Posts = new List<GraphPost>();

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            RequireInit();

            // The Graph call is answered at once, and the callback runs before API returns,
            // whereas the SDK sends the request over the network and calls back later.
            var result = AnswerGraph(query ?? string.Empty, method, formData);
            if (callback != null)
            {
                callback(result);
            }
        }

        private static GraphResult AnswerGraph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
            {
                return GraphError("An active access token must be used to query information about the current user.", "OAuthException", 2500);
            }

            // "/v2.4/me/permissions?x=y" -> segments ["me", "permissions"] and the query parameters.
            var parts = query.Split(new[] { '?' }, 2);
            var segments = parts[0].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (segments.Count > 0 && segments[0].Length > 1 && segments[0][0] == 'v' && char.IsDigit(segments[0][1]))
            {
                segments.RemoveAt(0);
            }

            var parameters = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (var pair in parts[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    parameters[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length > 1 ? Uri.UnescapeDataString(keyValue[1]) : string.Empty;
                }
            }

            if (segments.Count > 0 && segments[0] == LocalUserId)
            {
                segments[0] = "me";
            }

            var path = string.Join("/", segments);

            if (method == HttpMethod.GET)
            {
                if (path == "me")
                {
                    string fields;
                    parameters.TryGetValue("fields", out fields);
                    return new GraphResult(UserNode(fields));
                }

                if (path == "me/permissions")
                {
                    return new GraphResult(new Dictionary<string, object>
                    {
                        {
                            "data", grantedPermissions.Select(p => (object)new Dictionary<string, object>
                            {
                                { "permission", p },
                                { "status", "granted" }
                            }).ToList()
                        }
                    });
                }

                // The friend list is always empty here, with a total_count of 0, where the Graph
                // API would list the user's friends.
                if (path == "me/friends")
                {
                    return new GraphResult(new Dictionary<string, object>
                    {
                        { "data", new List<object>() },
                        { "summary", new Dictionary<string, object> { { "total_count", 0 } } }
                    });
                }

                if (path == "me/invitable_friends" || path == "me/apprequests")
                {
                    return new GraphResult(new Dictionary<string, object> { { "data", new List<object>() } });
                }

                // Any other GET path gets this error in this stub, though the Graph API serves
                // many more paths.
                return GraphError("Unsupported get request.", "GraphMethodException", 100);
            }

            if (method == HttpMethod.POST)
            {
                // Open Graph actions: me/{namespace}:{action}.
                if (segments.Count == 2 && segments[0] == "me" && segments[1].Contains(":"))
                {
                    if (!grantedPermissions.Contains("publish_actions"))
                    {
                        return GraphError("(#200) Requires extended permission: publish_actions", "OAuthException", 200);
                    }

                    var post = new GraphPost
                    {
                        Id = NextId(),
                        Path = path,
                        FormData = formData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(formData)
                    };
                    Posts.Add(post);
                    return new GraphResult(new Dictionary<string, object> { { "id", post.Id } });
                }

                return GraphError("Unsupported post request.", "GraphMethodException", 100);
            }

            // DELETE {id}
            var deleted = segments.Count == 1 ? Posts.FirstOrDefault(p => p.Id == segments[0]) : null;
            // Only posts made through this stub's API can be deleted; any other id gets an error,
            // whereas the Graph API also deletes other objects that the token may remove.
            if (deleted == null)
            {
                return GraphError("Unsupported delete request.", "GraphMethodException", 100);
            }

            Posts.Remove(deleted);
            return new GraphResult(new Dictionary<string, object> { { "success", true } });
        }

        private static Dictionary<string, object> UserNode(string fields)
        {
            var asked = string.IsNullOrEmpty(fields)
                ? new List<string> { "name" }
                : fields.Split(',').Select(f => f.Trim()).ToList();

            // The node's id is always answered; email only with the email permission.
            var node = new Dictionary<string, object> { { "id", LocalUserId } };
            foreach (var field in asked)
            {
                switch (field)
                {
                    case "name":
                        node["name"] = LocalUserName;
                        break;
                    case "email":
                        if (grantedPermissions.Contains("email"))
                        {
                            node["email"] = LocalUserEmail;
                        }
                        break;
                    case "currency":
                        node["currency"] = new Dictionary<string, object> { { "user_currency", LocalUserCurrency } };
                        break;
                    case "third_party_id":
                        node["third_party_id"] = LocalUserThirdPartyId;
                        break;
                }
            }

            return node;
        }

        private static GraphResult GraphError(string message, string type, int code)
        {
            var body = new Dictionary<string, object>
            {
                {
                    "error", new Dictionary<string, object>
                    {
                        { "message", message },
                        { "type", type },
                        { "code", code }
                    }
                }
            };
            return new GraphResult(body, message);
        }
    }
}
