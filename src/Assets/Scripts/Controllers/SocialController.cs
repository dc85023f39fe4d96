/*
 * Wraps the PanFB Facebook helper to expose login state, user details and sharing, and keeps two
 * flags (IsFacebookUser and PermissionAsked) in ObscuredPrefs so they persist across sessions. A
 * share starts in ShareAction or ShareOnWall, which records CurrentFacebookShareType and hands an
 * OnActionShared overload to PanFB as the callback. That callback reads the raw JSON reply and
 * raises FacebookShareCompleted with a success flag and post id. Publish permission is requested
 * at most once, through ReauthorizeWithPublishPermission, which retries the share when it
 * finishes. The controller also listens for UI panels opening: it shows or hides the Facebook
 * buttons and, on victory, may share an Open Graph story on its own.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Helpers;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public class SocialController
    {
        public PanFB PanFB;

        /// <summary>
        /// Raised once per finished share attempt. The string is the post id on success and empty
        /// on failure, and the share type is whatever CurrentFacebookShareType holds when the reply
        /// arrives.
        /// </summary>
        public event Action<bool, string, FacebookShareTypes> FacebookShareCompleted;

        public bool IsLoggedIn
        {
            get { return PanFB.IsLoggedIn(); }
        }

        public bool IsFacebookUser
        {
            // Kept in ObscuredPrefs under "IsFacebookUser", so it survives restarts; it reads
            // false until something sets it.
            get { return ObscuredPrefs.GetBool("IsFacebookUser", false); }
            set { ObscuredPrefs.SetBool("IsFacebookUser", value); }
        }

        public string FacebookUserID
        {
            get
            {
                return PanFB.UserId;
            }
        }

        public string FacebookThirdPartyID
        {
            get
            {
                return PanFB.UserThirdPartyId;
            }
        }

        public string FacebookUserEmail
        {
            get
            {
                return PanFB.Email;
            }
        }

        public string FacebookUserName
        {
            get
            {
                return PanFB.FacebookName;
            }
        }

        public string FacebookUserCurrency
        {
            get
            {
                return PanFB.UserCurrency;
            }
        }

        public bool FacebookUserHasEmailPermission
        {
            get
            {
                return PanFB.HasEmailPermission;
            }
        }

        public bool FacebookUserHasPublishPermission
        {
            get
            {
                return PanFB.HasPublishPermission;
            }
        }

        /// <summary>
        /// Set at the start of every share and read by the callbacks, so a result always reports
        /// the type of the most recent share call.
        /// </summary>
        public FacebookShareTypes CurrentFacebookShareType { get; set; }

        private List<object> _filters = new List<object> {"app_non_users"};

        private const float _everyplayPositionXWithoutFacebookButton = 0;
        private const float _everyplayPositionXWithFacebookButton = -62.3f;

        public static SocialController Initialize()
        {
            return new SocialController();
        }

        /// <summary>
        /// The constructor is private, so instances come only from Initialize. It subscribes to
        /// UiController.PanelOpened, so QuadaLia.Instance.UiController must already exist when
        /// Initialize is called.
        /// </summary>
        private SocialController()
        {
            PanFB = new PanFB();

            // Open graph object and stories
            OpenGraphStories.InitializeOpenGraphStories();

            QuadaLia.Instance.UiController.PanelOpened += SocialController_VictoryPanelOpened;
        }

        /// <summary>
        /// Only one pending action is held; a second reauthorization started before the first
        /// completes replaces it.
        /// </summary>
        private Action _actionToInvokeAfterReauthorizeWithPublishPermission;

        public void ReauthorizeWithPublishPermission(Action actionToInvoke = null)
        {
            _actionToInvokeAfterReauthorizeWithPublishPermission = actionToInvoke;
            // Subscribing before the request starts means a completion raised straight away is
            // still caught.
            PanFB.ReauthorizedCompleted += SocialController_ReauthorizedCompleted;
            PanFB.ReauthorizeWithPublishPermissions();
        }

        void SocialController_ReauthorizedCompleted(bool isSuccess)
        {
            // The handler unsubscribes itself so it runs once per request. The stored action runs
            // whether or not permission was granted, so it must check permission again.
            PanFB.ReauthorizedCompleted -= SocialController_ReauthorizedCompleted;

            if (_actionToInvokeAfterReauthorizeWithPublishPermission != null)
            {
                _actionToInvokeAfterReauthorizeWithPublishPermission.Invoke();
            }
        }

        public void ShareAction(OpenGraphObjectInfo openGraphObjectInfo)
        {
            CurrentFacebookShareType = FacebookShareTypes.ShareAction;

            Debug.Log("Sharing Type > " + CurrentFacebookShareType + " Sharing Action Type > " + openGraphObjectInfo.FacebookActionType);

            // Trace: on the first call without permission, PermissionAsked is false, so
            // reauthorization starts and the flag is saved. When the retry runs, the flag is true:
            // if permission was granted the else branch shares, and if not this branch returns
            // silently. Because the flag is persisted, the user is never asked again.
            if (ObscuredPrefs.GetBool("PermissionAsked") && !FacebookUserHasPublishPermission)
            {
                return;
            }
            else if (!FacebookUserHasPublishPermission)
            {
                ReauthorizeWithPublishPermission(() => ShareAction(openGraphObjectInfo));
                ObscuredPrefs.SetBool("PermissionAsked", true);
            }
            else
            {
                // The single Open Graph property maps the lowercased name of the associated object
                // type to the action's id.
                Dictionary<string, string> properties = new Dictionary<string, string>{{openGraphObjectInfo.FacebookAssociatedObjectType.ToString().ToLower(), openGraphObjectInfo.ActionID}};
                PanFB.ShareAction(openGraphObjectInfo.FacebookActionType.ToString(), properties, OnActionShared);
            }
        }

        public void ShareOnWall(string contentURL = "", string contentTitle = "", string contentDescription = "", string photoURL = "")
        {
            CurrentFacebookShareType = FacebookShareTypes.ShareOnWall;

            Debug.Log("Sharing Type > " + CurrentFacebookShareType);
            // Parameters left at their defaults are passed on as empty strings.
            PanFB.ShareLink(contentURL, contentTitle, contentDescription, photoURL, OnActionShared);
        }

        /// <summary>
        /// Callback for link shares. C# picks whichever OnActionShared overload matches the
        /// delegate type the PanFB method expects.
        /// </summary>
        public void OnActionShared(IShareResult result)
        {
            // If there's an Error
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Couldn't Share On Facebook > " + CurrentFacebookShareType + " " + (result != null ? result.Error : string.Empty));
                FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
            }
            else
            {
                // If the reply is not a JSON object, the cast yields null and the share counts as
                // a failure.
                var responses = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                object obj;

                // A "cancelled" key means failure even if an id is also present, as does an empty
                // object.
                if (responses == null || responses.Count <= 0 || responses.TryGetValue("cancelled", out obj))
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
                else if (responses.TryGetValue("id", out obj) || responses.TryGetValue("post_id", out obj) || responses.TryGetValue("postId", out obj))
                {
                    FireFacebookShareCompleted(true, obj.ToString(), CurrentFacebookShareType);
                }
                else
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
            }
        }

        /// <summary>
        /// Graph-result counterpart of the callback above, with the same error, cancel and id
        /// rules.
        /// </summary>
        public void OnActionShared(IGraphResult result)
        {
            // If there's an Error
            if (result == null || !string.IsNullOrEmpty(result.Error))
            {
                Debug.LogError("Couldn't Share On Facebook > " + CurrentFacebookShareType + " " + (result != null ? result.Error : string.Empty));
                FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
            }
            else
            {
                var responses = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
                object obj;

                if (responses == null || responses.Count <= 0 || responses.TryGetValue("cancelled", out obj))
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
                else if (responses.TryGetValue("id", out obj) || responses.TryGetValue("post_id", out obj) || responses.TryGetValue("postId", out obj))
                {
                    FireFacebookShareCompleted(true, obj.ToString(), CurrentFacebookShareType);
                }
                else
                {
                    FireFacebookShareCompleted(false, string.Empty, CurrentFacebookShareType);
                }
            }
        }

        // this will control to open and close facebook share button
        void SocialController_VictoryPanelOpened(Panels panel)
        {
            // Subscribed in the constructor for every panel opening; only Victory and Welcome do
            // anything.
            if (panel == Panels.Victory)
            {
                // Both share buttons are hidden when the device is offline, the user is not
                // flagged as a Facebook user, or the session is logged out.
                if (Application.internetReachability == NetworkReachability.NotReachable || !IsFacebookUser || !IsLoggedIn)
                {
                    QuadaLia.Instance.UiController.ButtonShareOnFacebookWall.gameObject.SetActive(false);
                    QuadaLia.Instance.UiController.ButtonInfiniteShareOnFacebookWall.gameObject.SetActive(false);
                    return;
                }

                // IsLoggedIn is always true at this point, so both buttons are shown.
                QuadaLia.Instance.UiController.ButtonShareOnFacebookWall.gameObject.SetActive(QuadaLia.Instance.SocialController.IsLoggedIn);
                QuadaLia.Instance.UiController.ButtonInfiniteShareOnFacebookWall.gameObject.SetActive(QuadaLia.Instance.SocialController.IsLoggedIn);

                // Automatic story sharing happens only while this constant is on.
                if (!Constants.FacebookActionShareIsOpen)
                {
                    return;
                }

                if (QuadaLia.Instance.LevelController == null)
                {}
                else if (QuadaLia.Instance.LevelController.CurrentLevel >= QuadaLia.Instance.LevelController.Levels.Length)
                {
                    if (OpenGraphStories.OpenGraphStoriesList.ContainsKey(string.Format("Episode{0}", (int)QuadaLia.Instance.LevelController.Episode)))
                        ShareAction(OpenGraphStories.OpenGraphStoriesList[string.Format("Episode{0}", (int)QuadaLia.Instance.LevelController.Episode)]);
                }
                else
                {
                    // The format uses only argument {1}, so the key is "Level" plus CurrentLevel;
                    // level 7 looks up "Level7".
                    if (OpenGraphStories.OpenGraphStoriesList.ContainsKey(string.Format("Level{1}", (int)QuadaLia.Instance.LevelController.Episode, QuadaLia.Instance.LevelController.CurrentLevel)))
                        ShareAction(OpenGraphStories.OpenGraphStoriesList[string.Format("Level{1}", (int)QuadaLia.Instance.LevelController.Episode, QuadaLia.Instance.LevelController.CurrentLevel)]);
                }
            }
            else if (panel == Panels.Welcome)  // control to open share and connect to facebook buttons on main menu
            {
                // On the main menu the connect button appears only when the device is online, the
                // session is logged out and the user is not flagged as a Facebook user.
                if (Application.internetReachability == NetworkReachability.NotReachable || IsLoggedIn)
                {
                    ArrangeButtonsVisibility(false);
                    return;
                }

                if (QuadaLia.Instance.SocialController.IsFacebookUser)
                {
                    ArrangeButtonsVisibility(false);
                }
                else
                {
                    ArrangeButtonsVisibility(true);
                }
            }
        }

        // this create button state on main menu
        public void ArrangeButtonsVisibility(bool isFacebookButtonOpen)
        {
            // Shows the connect-to-Facebook button on true and hides it on false.
            if (isFacebookButtonOpen)
            {
                QuadaLia.Instance.UiController.ButtonConnectToFacebook.gameObject.SetActive(true);
            }
            else
            {
                QuadaLia.Instance.UiController.ButtonConnectToFacebook.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Builds JSON array text by quoting each item as it is. The list a, b gives ["a","b"]; the
        /// trailing comma is removed only when the list is non-empty, so an empty list gives "[]".
        /// </summary>
        public string CreateJsonStringFromArrayWithBackSlashes(List<string> list)
        {
            string output = "[";
            foreach (var item in list)
            {
                output += "\"" + item + "\"" + ",";
            }
            output = (list.Count > 0 ? output.Remove(output.Length - 1, 1) : output) + "]";
            return output;
        }

        private void FireFacebookShareCompleted(bool isSuccessfull, string requestId, FacebookShareTypes facebookShareType)
        {
            // The null check covers the case where nothing has subscribed.
            if (FacebookShareCompleted != null)
            {
                FacebookShareCompleted(isSuccessfull, requestId, facebookShareType);
            }
        }
    }
}
