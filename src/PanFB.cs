/*
 * Wraps the Facebook Unity SDK for a game: setup, read-permission login, a chain of Graph API
 * calls that fills the public profile fields, publish-permission reauthorization, friend and
 * request queries, sharing, app requests and canvas payments. The constructor starts FB.Init only
 * when the SDK is not yet initialized. After a successful login, control runs from
 * GetInformationsAfterLogin through the email permission check and the profile fetch to
 * CompletionHandlerForUserInformations, which raises LoggedInCompleted. Results reach callers
 * either through the C# events raised by the Fire methods or through completion handlers passed
 * straight to the SDK. UserId, Email, FacebookName and the permission flags are shared state that
 * these steps write and callers read once the events fire.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;
using HttpMethod = Facebook.Unity.HttpMethod;

public class PanFB
{
    /// <summary>
    /// Prefix placed at the start of every Graph query built here, except DeleteFacebookRequests,
    /// which passes the request id on its own as the query.
    /// </summary>
    private const string FacebookGraphApiVersion = "/v2.4/";
    /// <summary>
    /// Combined with the action type in ShareAction to form the path of a custom action posted
    /// under the current user.
    /// </summary>
    private const string FacebookGameName = "mobugame";

    [HideInInspector]
    public bool IsInitializedFacebook;

    [HideInInspector]
    public bool HasPublishPermission;
    [HideInInspector]
    public bool HasEmailPermission;

    [HideInInspector]
    public string UserId;
    [HideInInspector]
    public string UserThirdPartyId;

    /// <summary>
    /// Written by OnHideUnity whenever the SDK reports that the game has been hidden or shown
    /// again.
    /// </summary>
    [HideInInspector]
    public bool IsGameShowing = true;

    /// <summary>
    /// FacebookName and UserCurrency keep these defaults until a profile response supplies values.
    /// </summary>
    [HideInInspector]
    public string FacebookName = "Default";
    [HideInInspector]
    public string UserCurrency = "USD";
    [HideInInspector]
    public string Email = string.Empty;

    /// <summary>
    /// True between LogIn and its LoginCallback. OnLoginCompleted skips its work while it is set,
    /// so a login started through LogIn runs the profile chain only from LoginCallback.
    /// </summary>
    private bool loginCalled;

    public PanFB()
    {
        // If the SDK is already initialized, both the login hook and Init are skipped, so this
        // instance gets neither OnLoginCompleted nor OnHideUnity.
        if (!IsInitialized())
        {
            FB.OnLoginCompleted = OnLoginCompleted;
            FB.Init(OnInitCompleteStart, OnHideUnity);
        }
    }

    public event Action<bool> LoggedInCompleted;
    public event Action<bool> ReauthorizedCompleted;
    public event Action<string, List<string> > RequestResponseCompleted;
    public event Action<bool, string> RequestFriendsForWhoPlayGameCompleted;
    public event Action<bool, string> RequestFriendsForWhoNotPlayGameCompleted;

    /// <summary>
    /// Handles logins not started by LogIn. Only a non-null access token starts the profile chain;
    /// a failed login here raises no event.
    /// </summary>
    private void OnLoginCompleted(ILoginResult res)
    {

        if (loginCalled)
        {
            return;
        }

        if (res.AccessToken != null)
        {
            GetInformationsAfterLogin();
        }
    }


    private void OnInitCompleteStart()
    {
        // The deep link is requested right after init completes, and its result goes to the
        // analytics controller's handler, not to a caller of this class.
        FB.GetDeepLink(Assets.Scripts.QuadaLia.Instance.AnalyticsController.OnGetDeepLink);

        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.LogWarning("Is game showing? " + isGameShown);
        // A timeScale of 0 freezes scaled game time while the SDK overlay covers the game. It is
        // set back to exactly 1, not to any earlier value.
        Time.timeScale = isGameShown ? 1 : 0;
        IsGameShowing = isGameShown;
    }

    public bool IsInitialized()
    {
        return FB.IsInitialized;
    }

    public void LogIn()
    {
        loginCalled = true;
        // Only the email read permission is requested here. publish_actions is asked for
        // separately through ReauthorizeWithPublishPermissions.
        FB.LogInWithReadPermissions(permissions: new List<string> {"email"},
            callback: LoginCallback);
    }

    /// <summary>
    /// The failure path raises LoggedInCompleted(false) at once. The success path defers the event
    /// until the permission and profile requests finish.
    /// </summary>
    private void LoginCallback(ILoginResult result)
    {
        loginCalled = false;

        if (result.AccessToken != null)
        {
            Debug.LogWarning("Login was successful!");

            GetInformationsAfterLogin();
        }

        else
        {
            Debug.LogWarning("Error Response:\n" + result.Error);

            FireLoggedInCompleted(false);
        }
    }

    public void GetInformationsAfterLogin()
    {
        CheckEmailPermission();
    }

    public void CheckEmailPermission()
    {
        Api("{0}me/permissions".F(FacebookGraphApiVersion), HttpMethod.GET, CheckEmailPermissionResponse);
    }

    private void CheckEmailPermissionResponse(IGraphResult result)
    {
        // An error or an empty body skips parsing, but the chain still goes on to the profile
        // fetch below.
        if (result.Error != null ||
            string.IsNullOrEmpty(result.RawResult))
        {
            Debug.LogError("Check Email Permission Error > " + result.Error);
        }
        else
        {
            try
            {
                var resultJson = JSONObject.Parse(result.RawResult);
                var data = resultJson.GetArray("data");

                // Each entry looks like {"permission":"email","status":"granted"}. A status such
                // as "declined" sets the flag to false. A permission missing from the list leaves
                // its flag at its earlier value.
                for (int i = 0; i < data.Length; i++)
                {
                    var data1 = data[i].Obj;

                    if (data1["permission"].Str.Equals("email"))
                    {
                        HasEmailPermission = data1["status"].Str.Equals("granted");

                        Debug.LogWarning("Has Email Permission  - >" + HasEmailPermission);
                    }

                    if (data1["permission"].Str.Equals("publish_actions"))
                    {
                        HasPublishPermission = data1["status"].Str.Equals("granted");

                        Debug.LogWarning("Has Publish Permission  - >" + HasPublishPermission);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("Failed When getting User Email Permissions");
            }
        }

        // Runs whatever the permission outcome, so a login started here always ends with
        // LoggedInCompleted being raised.
        GetUserProfileInformations(CompletionHandlerForUserInformations);
    }

    public void GetUserProfileInformations(FacebookDelegate<IGraphResult> completionHandler)
    {
		// The email field is always requested, but CompletionHandlerForUserInformations reads it
		// only when HasEmailPermission is set.
		Api("{0}me?fields=id,name,email,currency,third_party_id".F(FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
    }

    public void CompletionHandlerForUserInformations(IGraphResult result)
    {
        if (result.Error != null || string.IsNullOrEmpty(result.RawResult))
        {
            Debug.LogError("User Informations Error > " + result.Error);
        }
        else
        {
            try
            {
                var resultObject = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

                // A body that is not a non-empty JSON object leaves every field unchanged. The
                // return skips the second Fire call at the end, so the event is raised only once.
                if (resultObject == null || resultObject.Count <= 0)
                {
                    FireLoggedInCompleted(true);
                    return;
                }

                // Round-trips through long, so "1234567890" is stored as "1234567890". A
                // non-numeric id throws into the catch block, and the fields assigned after this
                // line keep their earlier values.
                UserId = long.Parse(resultObject["id"].ToString()).ToString();
                UserThirdPartyId = resultObject["third_party_id"].ToString();
                FacebookName = resultObject["name"].ToString();

                // Currency is a nested object. For example, {"currency":{"user_currency":"EUR"}}
                // sets UserCurrency to "EUR", while a missing or empty object keeps the earlier
                // value ("USD" by default).
                var currency = resultObject.ContainsKey("currency") ? resultObject["currency"] as Dictionary<string, object> : null;

                if (currency != null && currency.Count > 0)
                {
                    UserCurrency = currency["user_currency"].ToString();
                }

                if (HasEmailPermission)
                {
                    Email = resultObject["email"].ToString();
                }

                Debug.LogWarning("UserId ->{0} Name ->{1} Email ->{2} Currency -{3}".F(UserId, FacebookName, Email, UserCurrency));
            }

            catch (Exception)
            {
                Debug.LogWarning("Failed when getting User Informations");
            }
        }

        // Reached after request errors and caught parse failures too, so listeners get true
        // whether or not the profile fields were filled.
        FireLoggedInCompleted(true);
    }

    /// <summary>
    /// The outcome flows to ReauthorizeCallback and then to a fresh permissions query, whose answer
    /// decides the value sent to ReauthorizedCompleted.
    /// </summary>
    public void ReauthorizeWithPublishPermissions()
    {
        FB.LogInWithPublishPermissions(permissions: new List<string> {"publish_actions"}, callback: ReauthorizeCallback);
    }

    private void ReauthorizeCallback(ILoginResult result)
    {
        // Only an SDK error counts as failure here. Any other result goes on to the permission
        // query.
        if (result.Error != null)
        {
            Debug.LogWarning("Error Response:\n" + result.Error);

            FireReauthorizedCompleted(false);
        }

        else
        {
            Debug.LogWarning("SucceededResponse" + result.Error);

            CheckPublishPermission();


        }
    }

    public void CheckPublishPermission()
    {
        Api("{0}me/permissions".F(FacebookGraphApiVersion), HttpMethod.GET, CheckPublishPermissionResponse);


    }

    /// <summary>
    /// Raises ReauthorizedCompleted with the current HasPublishPermission. After an error, that is
    /// whatever value was stored before.
    /// </summary>
    private void CheckPublishPermissionResponse(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.LogWarning("Error Response:\n" + result.Error);

        }
        else
        {
            Debug.Log("Permission Data > {0}{1}".F(Environment.NewLine, result.RawResult));

            JSONObject resultJson = JSONObject.Parse(result.RawResult);
            JSONArray data = resultJson.GetArray("data");

            for (int i = 0; i < data.Length; i++)
            {
                JSONObject data1 = data[i].Obj;

                // Only publish_actions is examined, so HasEmailPermission is not touched by this
                // path.
                if (data1["permission"].Str.Equals("publish_actions"))
                {
                    HasPublishPermission = data1["status"].Str.Equals("granted");

                    Debug.LogWarning("Has Publish Permission  - >" + HasPublishPermission);
                }
            }
        }

        FireReauthorizedCompleted(HasPublishPermission);
    }

    public void GetProfileImageForUserId(string userId, FacebookDelegate<IGraphResult> completionHandler, int width, int height)
    {
        // The user id can be any Graph user, not only the logged-in one. The caller's handler gets
        // the raw result.
        Api("{0}{1}/picture?height={2}&width={3}".F(FacebookGraphApiVersion, userId, height, width), HttpMethod.GET, completionHandler);
    }

    public bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public void LogOut()
    {
        FB.LogOut();
    }

    public string GetAccessToken()
    {
        return AccessToken.CurrentAccessToken.TokenString;
    }

    /// <summary>
    /// Requests each friend's name and square picture. CompletionHandlerForFriendsWhoPlayGame is
    /// the matching handler that turns the result into an event.
    /// </summary>
    public void GetFriendsWhoPlayGame(FacebookDelegate<IGraphResult> completionHandler)
    {
        Api("{0}me/friends?fields=picture.type(square),name".F(FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
    }

    public void CompletionHandlerForFriendsWhoPlayGame(IGraphResult result)
    {
        // On error, listeners get false with an empty string. On success, they get the raw JSON
        // body unparsed.
        if (result.Error != null)
        {
            Debug.LogError(result.Error);

            FireRequestFriendsForWhoPlayGameCompleted(false, string.Empty);
        }
        else
        {
            FireRequestFriendsForWhoPlayGameCompleted(true, result.RawResult);
        }
    }

    public void GetFriendsWhoNotPlayGame(FacebookDelegate<IGraphResult> completionHandler)
    {
        // Requests only the ids of invitable friends. CompletionHandlerForFriendsWhoNotPlayGame is
        // the matching handler that raises the event.
        Api("{0}me/invitable_friends?fields=id".F(FacebookGraphApiVersion), HttpMethod.GET, completionHandler);
    }

    public void CompletionHandlerForFriendsWhoNotPlayGame(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.LogError(result.Error);

            FireRequestFriendsForWhoNotPlayGameCompleted(false, string.Empty);
        }
        else
        {
            FireRequestFriendsForWhoNotPlayGameCompleted(true, result.RawResult);
        }
    }

    public void GetAppUrl(FacebookDelegate<IGetDeepLinkResult> completionHandler)
    {
        // Before initialization, nothing is requested and the handler is never called.
        if (IsInitialized())
        {
            FB.GetDeepLink(completionHandler);
        }
    }

    /// <summary>
    /// This overload forwards recipient filters, excluded ids and a recipient cap, with no action
    /// type or object.
    /// </summary>
    public void AppRequest(string message, string title = "", FacebookDelegate<IAppRequestResult> callback = null, string[] to = null, List<object> filters = null, string[] excludeIds = null, int? maxRecipients = null, string data = "")
    {
        FB.AppRequest(message: message,
            to: to,
            filters: filters,
            excludeIds: excludeIds,
            maxRecipients: maxRecipients,
            data: data,
            title: title,
            callback: callback
        );
    }

    /// <summary>
    /// This overload sends an Open Graph action type and object id with the request instead of
    /// filters.
    /// </summary>
    public void AppRequest(string message, OGActionType actionType = null, string objectId = "", string[] to = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
    {
        FB.AppRequest(
            message: message,
            actionType: actionType,
            objectId: objectId,
            to: to,
            data: data,
            title: title,
            callback: callback
        );
    }

    public void ShareLink(string contentURL = "", string contentTitle = "", string contentDescription = "", string photoURL = "", FacebookDelegate<IShareResult> callback = null)
    {
        FB.ShareLink(contentURL: contentURL,
            contentTitle: contentTitle,
            contentDescription: contentDescription,
            photoURL: photoURL,
            callback: callback
            );
    }

    /// <summary>
    /// Every Graph request in the class goes through here. Parameters are sent as form data, and a
    /// null handler means the result is ignored.
    /// </summary>
    public void Api(string query, HttpMethod method, FacebookDelegate<IGraphResult> completionHandler = null,
        Dictionary<string, string> parameters = null)
    {
        FB.API(query: query, method: method, callback: completionHandler, formData: parameters);
    }

    public void ShareAction(string actionType, Dictionary<string, string> parameters, FacebookDelegate<IGraphResult> callback = null)
    {
        // Posted as a custom game action under the current user, with parameters carried as form
        // data.
        Api("{0}me/{1}:{2}".F(FacebookGraphApiVersion, FacebookGameName, actionType), HttpMethod.POST, callback, parameters);
    }

    public void GetRequestsSendToMe(FacebookDelegate<IGraphResult> completionHandler)
    {
        Api("{0}me/apprequests?fields=from,action_type,id,message,object,created_time".F(FacebookGraphApiVersion),
            HttpMethod.GET, completionHandler);
    }

    public void DeleteFacebookRequests(string requestId, FacebookDelegate<IGraphResult> completionHandler)
    {
        // The request id alone is the whole Graph path, with no version prefix.
        Api(requestId, HttpMethod.DELETE, completionHandler);
    }

    /// <summary>
    /// Clears only identity fields and the publish flag. FacebookName, UserCurrency and
    /// HasEmailPermission keep their values, and the SDK session is ended separately through
    /// LogOut.
    /// </summary>
    public void LogOutOperations()
    {
        UserId = null;
        UserThirdPartyId = null;
        HasPublishPermission = false;
        Email = string.Empty;
    }

    #region CallbackBlocks

    /// <summary>
    /// Each Fire method checks for subscribers first, so raising an event with no listeners does
    /// nothing.
    /// </summary>
    public void FireLoggedInCompleted(bool isSuccessfull)
    {
        if (LoggedInCompleted != null)
        {
            LoggedInCompleted(isSuccessfull);
        }
    }

    public void FireReauthorizedCompleted(bool isSuccessful)
    {
        if (ReauthorizedCompleted != null)
        {
            ReauthorizedCompleted(isSuccessful);
        }
    }

    /// <summary>
    /// Nothing in this class calls this method, so RequestResponseCompleted fires only when outside
    /// code calls it.
    /// </summary>
    public void FireRequestResponseCompleted(string requestId, List<string> to)
    {
        if (RequestResponseCompleted != null)
        {
            RequestResponseCompleted(requestId, to);
        }
    }

    public void FireRequestFriendsForWhoPlayGameCompleted(bool isSuccessful, string response)
    {
        if (RequestFriendsForWhoPlayGameCompleted != null)
        {
            RequestFriendsForWhoPlayGameCompleted(isSuccessful, response);
        }
    }

    public void FireRequestFriendsForWhoNotPlayGameCompleted(bool isSuccessful, string response)
    {
        if (RequestFriendsForWhoNotPlayGameCompleted != null)
        {
            RequestFriendsForWhoNotPlayGameCompleted(isSuccessful, response);
        }
    }

    #endregion

    #region Canvas Pay

    public void CanvasPay(string product, int quantity = 1, FacebookDelegate<IPayResult> callback = null, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null)
    {
        // The action is fixed to "purchaseitem". quantity defaults to 1, and the optional bounds
        // and ids pass through unchanged.
        FB.Canvas.Pay(
            product: product,
            action: "purchaseitem",
            quantity: quantity,
            quantityMin: quantityMin,
            quantityMax: quantityMax,
            requestId: requestId,
            pricepointId: pricepointId,
            testCurrency: testCurrency,
            callback: callback
        );
    }

    #endregion
}
