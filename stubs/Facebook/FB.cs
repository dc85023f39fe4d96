// Stand-in for the Facebook SDK's FB class: init, login as a local user (kept in a token cache), Graph API answers, share, requests, deep link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Hosting;

namespace Facebook.Unity
{
    public static partial class FB
    {
        /// <summary>A share made through ShareLink.</summary>
        public sealed class SharedLink
        {
            public string ContentUrl;
            public string ContentTitle;
            public string PhotoUrl;
            public string PostId;
        }

        // The local user that a login signs in as; a test may change these before logging in.
        public static string LocalUserId;
        public static string LocalUserName;
        public static string LocalUserEmail;
        public static string LocalUserCurrency;
        public static string LocalUserThirdPartyId;

        /// <summary>When true, the login dialog is closed without logging in (a cancelled result).</summary>
        public static bool LoginCancelled;

        /// <summary>The deep link the app was opened with, handed to GetDeepLink callbacks (null: none).</summary>
        public static string DeepLinkUrl;

        /// <summary>Links shared with ShareLink, in order.</summary>
        public static readonly List<SharedLink> SharedLinks = new List<SharedLink>();

        /// <summary>Called after every completed login, before the login's own callback.</summary>
        public static FacebookDelegate<ILoginResult> OnLoginCompleted;

        private static readonly List<string> grantedPermissions = new List<string>();
        private static int loginCount;
        private static int idCount;

        static FB()
        {
            ResetState();
            Engine.Resetting += ResetState;
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        private static void ResetState()
        {
            LocalUserId = "100000000000001";
            LocalUserName = "Local Player";
            LocalUserEmail = "local.player@localhost";
            LocalUserCurrency = "USD";
            LocalUserThirdPartyId = "local-third-party-id";
            LoginCancelled = false;
            DeepLinkUrl = null;
            SharedLinks.Clear();
            Posts.Clear();
            OnLoginCompleted = null;
            grantedPermissions.Clear();
            loginCount = 0;
            idCount = 0;
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// In this stub authResponse is ignored and onHideUnity is never called, whereas the SDK
        /// calls onHideUnity when its dialogs hide or show the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (AccessToken.CurrentAccessToken == null && File.Exists(TokenCacheFile))
            {
                var cached = File.ReadAllLines(TokenCacheFile);
                LocalUserId = cached[0];
                grantedPermissions.AddRange(cached.Skip(1));
                NewToken();
            }
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            RequireInit();

            // The login dialog answers on a later frame, as the SDK's does.
            AdStandIns.AdPlayback.Later(1, () =>
            {
                LoginResult result;
                if (LoginCancelled)
                {
                    result = new LoginResult(new Dictionary<string, object> { { "cancelled", true } }, null);
                }
                else
                {
                    // Every asked permission is granted and no dialog is shown, whereas under the
                    // SDK the user may decline some of them.
                    var asked = permissions == null ? new List<string>() : permissions.ToList();
                    foreach (var permission in new[] { "public_profile" }.Concat(asked))
                    {
                        if (!grantedPermissions.Contains(permission))
                        {
                            grantedPermissions.Add(permission);
                        }
                    }

                    var token = NewToken();
                    File.WriteAllLines(TokenCacheFile, new[] { LocalUserId }.Concat(grantedPermissions));

                    result = new LoginResult(new Dictionary<string, object>
                    {
                        { "user_id", token.UserId },
                        { "access_token", token.TokenString },
                        { "permissions", string.Join(",", grantedPermissions) },
                        { "granted_permissions", grantedPermissions.Cast<object>().ToList() },
                        { "declined_permissions", new List<object>() }
                    }, token);
                }

                if (OnLoginCompleted != null)
                {
                    OnLoginCompleted(result);
                }

                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        /// <summary>The device's token cache, which keeps the login across starts until LogOut.</summary>
        private static string TokenCacheFile
        {
            get { return Path.Combine(UnityEngine.Application.persistentDataPath, "facebook-access-token"); }
        }

        private static AccessToken NewToken()
        {
            loginCount++;
            AccessToken.CurrentAccessToken = new AccessToken("local-token-" + LocalUserId + "-" + loginCount, LocalUserId, grantedPermissions);
            return AccessToken.CurrentAccessToken;
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            grantedPermissions.Clear();
            File.Delete(TokenCacheFile);
        }

        public static void GetDeepLink(FacebookDelegate<IGetDeepLinkResult> callback)
        {
            RequireInit();

            // The app link is fetched from the device and answered on a later frame.
            AdStandIns.AdPlayback.Later(1, () =>
            {
                var body = new Dictionary<string, object>();
                if (!string.IsNullOrEmpty(DeepLinkUrl))
                {
                    body["url"] = DeepLinkUrl;
                }

                if (callback != null)
                {
                    callback(new GetDeepLinkResult(body, DeepLinkUrl));
                }
            });
        }

        /// <summary>
        /// No share dialog is shown: the share is recorded, contentDescription is dropped, and the
        /// callback runs at once, unlike the SDK, which answers after the user closes its dialog.
        /// </summary>
        public static void ShareLink(string contentURL = "", string contentTitle = "", string contentDescription = "", string photoURL = "", FacebookDelegate<IShareResult> callback = null)
        {
            RequireInit();

            var share = new SharedLink
            {
                ContentUrl = contentURL,
                ContentTitle = contentTitle,
                PhotoUrl = photoURL,
                PostId = NextId()
            };
            SharedLinks.Add(share);

            if (callback != null)
            {
                callback(new ShareResult(new Dictionary<string, object> { { "id", share.PostId } }));
            }
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // Without a recipient list the user picks from the friend selector; the local user has no friends.
            var recipients = to == null ? new List<string>() : to.ToList();
            if (excludeIds != null)
            {
                recipients.RemoveAll(id => excludeIds.Contains(id));
            }

            if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
            {
                recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
            }

            SendAppRequest(message, null, null, recipients, data, title, callback);
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            SendAppRequest(message, actionType, objectId, to == null ? new List<string>() : to.ToList(), data, title, callback);
        }

        private static void SendAppRequest(string message, OGActionType actionType, string objectId, List<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            RequireInit();

            string requestId = NextId();

            // The callback runs at once with a new id and nothing is sent, whereas the SDK shows
            // its request dialog and calls back when that dialog closes.
            if (callback != null)
            {
                callback(new AppRequestResult(new Dictionary<string, object>
                {
                    { "request", requestId },
                    { "to", to.Cast<object>().ToList() }
                }));
            }
        }

        private static void RequireInit()
        {
            if (!IsInitialized)
            {
                // This stub throws InvalidOperationException here, while the SDK's own check fails
                // with a NullReferenceException.
                throw new InvalidOperationException("FB.Init() has not been called.");
            }
        }

        private static string NextId()
        {
            idCount++;
            return LocalUserId + "_" + idCount;
        }

        public static class Canvas
        {
            /// <summary>Canvas payments are never completed here: the order comes back cancelled, unpaid.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                RequireInit();

                // Every payment is answered as cancelled in this stub, whereas the SDK opens
                // Facebook's payment dialog on Canvas.
                if (callback != null)
                {
                    const string message = "User canceled the order.";
                    callback(new PayResult(new Dictionary<string, object>
                    {
                        { "error_code", 1383010 },
                        { "error_message", message }
                    }, message));
                }
            }
        }
    }
}
