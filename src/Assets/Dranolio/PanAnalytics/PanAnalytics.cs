/*
 * Collects gameplay analytics into a current package of logs stamped with _on, an in-app seconds
 * count kept by the Tick coroutine, and moves packages into a send queue. SendData posts the
 * queue, one package at a time, to AnalyticsServerUrl as JSON in the "analyticsData" form field.
 * Initialize must run first, either by itself or through AutoStart, because every tracking call
 * returns early until then. CheckData polls every 15 seconds and decides when to queue. On pause
 * or quit the session is ended, the current package is queued, and the queue is saved to
 * PlayerPrefs so the next Initialize can reload it.
 */
using Assets.Dranolio.PanAnalytics.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

using Assets.Dranolio.PanLog;
using Assets.Scripts.Helpers;
using UnityEngine;

namespace Assets.Dranolio.PanAnalytics
{
    public class PanAnalytics : MonoBehaviour
    {
        #region Related Properties

        /// <summary>
        /// Seconds since the last successful send after which CheckData queues the current package;
        /// OnApplicationPause also uses it as the time away that starts a new session.
        /// </summary>
        public const int DataSendInterval = 120; // seconds
        /// <summary>
        /// Seconds between CheckData polls.
        /// </summary>
        public const int DataCheckInterval = 15; // seconds
        /// <summary>
        /// Compared with the number of logs in the current package: at 5 or more, the next poll
        /// queues it.
        /// </summary>
        public const int DataSendLimit = 5; // log package count

        // Events

        public static event Action<string, Dictionary<string, string>> DeepLinkReceived;
        /// <summary>
        /// Raised from TrackDeepLink with the reward and rewardType query values, whatever the
        /// action, whenever both keys are present.
        /// </summary>
        public static event Action<string, string> RewardReceived;

        #endregion Related Properties

        #region Inspector Properties

        public string AnalyticsServerUrl = Constants.AnalyticsServerUrl;
        /// <summary>
        /// When false, Start does not call Initialize, and every tracking call is dropped until a
        /// caller does.
        /// </summary>
        public bool AutoStart = true;

        #endregion Inspector Properties

        #region Local Properties

        private readonly PanLog.PanLog _log = new PanLog.PanLog("PanAnalytics", DebugLevels.Error);

        /// <summary>
        /// Packages awaiting upload, oldest first; SendData always takes index 0 and removes it
        /// only after a request completes without a transport error.
        /// </summary>
        private List<AnalyticsLogPackage> _logPackagesWillBeSent;
        /// <summary>
        /// Receives new logs; it is replaced by a fresh empty package each time it is queued.
        /// </summary>
        private AnalyticsLogPackage _currentLogPackage;
        /// <summary>
        /// Holds only the latest TrackProgress value until the current package is queued.
        /// </summary>
        private ProgressLog _lastProgressLog;

        private int _analyticsUserId;
        private string _analyticsRefId;
        private string _analyticsRefSubId;

        /// <summary>
        /// Gets or sets the user ID for analytics data. This value is 
        /// assigned by server when initial analytics packages are sent.
        /// </summary>
        public int AnalyticsUserId
        {
            // A zero field means the value has not been read yet, so the value stored under
            // "AnUsId" is loaded once and cached; with nothing stored the result stays 0, which
            // SendData treats as an unidentified device.
            get
            {
                if (_analyticsUserId == 0
                    && PlayerPrefs.HasKey("AnUsId"))
                {
                    _analyticsUserId = PlayerPrefs.GetInt("AnUsId");
                }
                return _analyticsUserId;
            }
            set
            {
                // Writes through to PlayerPrefs so the server-assigned id survives restarts.
                _analyticsUserId = value;
                PlayerPrefs.SetInt("AnUsId", _analyticsUserId);
            }
        }

        public string AnalyticsRefId
        {
            get
            {
                // Same lazy load as AnalyticsUserId, with null or empty meaning the value has not
                // been read yet.
                if (string.IsNullOrEmpty(_analyticsRefId)
                    && PlayerPrefs.HasKey("AnRefId"))
                {
                    _analyticsRefId = PlayerPrefs.GetString("AnRefId");
                }
                return _analyticsRefId;
            }
            set
            {
                _analyticsRefId = value;
                PlayerPrefs.SetString("AnRefId", _analyticsRefId);
            }
        }

        public string AnalyticsRefSubId
        {
            get
            {
                if (string.IsNullOrEmpty(_analyticsRefSubId)
                    && PlayerPrefs.HasKey("AnRefSubId"))
                {
                    _analyticsRefSubId = PlayerPrefs.GetString("AnRefSubId");
                }
                return _analyticsRefSubId;
            }
            set
            {
                _analyticsRefSubId = value;
                PlayerPrefs.SetString("AnRefSubId", _analyticsRefSubId);
            }
        }

        /// <summary>
        /// Start and OnApplicationPause check _isInitialized before calling Initialize, and every
        /// tracking call is gated on it; _isSessionStarted keeps TrackSessionStart from logging
        /// twice; _isSendingData stops a second SendData from starting.
        /// </summary>
        private bool _isInitialized;
        private bool _isSessionStarted;
        private bool _isSendingData;

        /// <summary>
        /// The last time session is ended.
        /// </summary>
        private DateTime _lastSessionIsEndedOn;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first CheckData poll queues any logs at once; it is
        /// set in UTC after each successful send.
        /// </summary>
        private DateTime _lastPackageSentOn;
        /// <summary>
        /// Not saved, so it restarts from 0 on each launch, and it does not advance while Tick is
        /// stopped during a pause.
        /// </summary>
        private int _on;

        #endregion Local Properties

        #region MonoBehaviour Handlers

        public void Start()
        {
            // Started by name so that StopCoroutine("Tick") in the pause and quit handlers can
            // stop it; the string overload stops only coroutines that were started by name.
            StartCoroutine("Tick");

            if (AutoStart)
            {
                if (!_isInitialized)
                {
                    Initialize();
                }
            }
        }

        public void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                StopCoroutine("Tick");
                // Ending the session queues the current package, so the save that follows includes
                // it and its SessionEnd log.
                TrackSessionEnd();
                SaveDataToPrefs();
            }
            else
            {
                StartCoroutine("Tick");
                if (!_isInitialized)
                {
                    Initialize();
                }
                else
                {
                    // Back after more than 120 seconds, a new SessionStart is logged.
                    if (DateTime.Now.Subtract(_lastSessionIsEndedOn).TotalSeconds > DataSendInterval)
                    {
                        TrackSessionStart();
                    }
                    else
                    {
                        // Back within 120 seconds, the session counts as continuing with no new
                        // SessionStart log: resuming 90 s after a pause only sets the flag.
                        _isSessionStarted = true;
                    }
                }
            }
        }

        public void OnApplicationQuit()
        {
            StopCoroutine("Tick");
            // Same steps as pausing, so logs still in the current package are saved for the next
            // launch.
            TrackSessionEnd();
            SaveDataToPrefs();
        }

        #endregion MonoBehaviour Handlers

        #region Initialize / Tick Methods

        public void Initialize()
        {
            // Set first because TrackSessionStart below returns early while it is false.
            _isInitialized = true;

            _log.Write("Initializing...");

            _logPackagesWillBeSent = new List<AnalyticsLogPackage>();

            // May replace the empty list with packages saved by SaveDataToPrefs on an earlier
            // pause or quit.
            LoadDataFromPrefs();

            // Takes the user id known at this moment; a package created before the server assigns
            // one carries 0.
            _currentLogPackage = new AnalyticsLogPackage(new List<AnalyticsLog>(), AnalyticsUserId, null);

            TrackSessionStart();

            // Polling starts only here, so without Initialize nothing is ever sent.
            StartCoroutine(CheckData());
        }

        private IEnumerator Tick()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                _on++;
            }
        }

        #endregion Initialize / Tick Methods

        #region Deep Link Handlers

        public void TrackDeepLink(string deepLink)
        {
            _log.Write("DEEPLINK -> " + deepLink);

            // The Uri constructor throws if the link is not an absolute URI; the host becomes
            // "Action" and the query pairs become the other keys.
            var attributes = ParseDeepLink(deepLink);

            if (!attributes.ContainsKey("Action"))
            {
                return;
            }

            var action = attributes["Action"];
            // Removed so that listeners and the cases below see only the query attributes.
            attributes.Remove("Action");

            if (DeepLinkReceived != null)
            {
                DeepLinkReceived(action, attributes);
            }

            // The reward event fires for any action, including ones the switch below rejects.
            if (attributes.ContainsKey("reward") && attributes.ContainsKey("rewardType"))
            {
                if (RewardReceived != null)
                {
                    RewardReceived(attributes["reward"], attributes["rewardType"]);
                }
            }

            switch (action)
            {
                // Set referrer action
                case "install":

                    var referrer = "Organic";
                    var referrerSub = "na";

                    if (attributes.ContainsKey("ref"))
                    {
                        referrer = attributes["ref"];
                    }

                    if (attributes.ContainsKey("refSub"))
                    {
                        referrerSub = attributes["refSub"];
                    }

                    SetReferrer(referrer, referrerSub);

                    break;

                // Event Analytic action
                case "gameEvent":

                    // Returns after both events have already been raised; no log is added without
                    // a non-empty eventId.
                    if (!attributes.ContainsKey("eventId") || string.IsNullOrEmpty(attributes["eventId"]))
                    {
                        return;
                    }

                    var eventId = attributes["eventId"];
                    var eventParameters = new Dictionary<string, object>();

                    foreach (var attribute in attributes)
                    {
                        // Only keys starting with "prm" become parameters, with the prefix
                        // stripped, so "prmLevel=3" gives Level = "3" as a string.
                        if (!attribute.Key.StartsWith("prm"))
                        {
                            continue;
                        }
                        eventParameters.Add(attribute.Key.Substring(3), attribute.Value);
                    }

                    // An empty parameter set is passed on as null, not as an empty dictionary.
                    if (eventParameters.Count > 0)
                    {
                        TrackGameEvent(eventId, eventParameters);
                    }
                    else
                    {
                        TrackGameEvent(eventId);
                    }

                    break;

                // User Event Analytic action
                case "userEvent":

                    if (!attributes.ContainsKey("eventName"))
                    {
                        return;
                    }

                    int count = 1;
                    if (attributes.ContainsKey("count"))
                    {
                        // A value that fails to parse leaves count at 0, since TryParse writes 0
                        // on failure, so count=abc logs a count of 0.
                        int.TryParse(attributes["count"], out count);
                    }

                    TrackUserEvent(attributes["eventName"], count);

                    break;

                default:
                    _log.Warning("Deeplink COULD NOT be processed!");
                    break;
            }
        }

        #endregion Deep Link Handlers

        #region Analytic Methods

        /// <summary>
        /// Returns true and writes an error when Initialize has not run; each tracking method
        /// returns early on true.
        /// </summary>
        private bool CheckIfNotInitialized()
        {
            var result = !_isInitialized;

            if (result)
            {
                Debug.LogError("PanAnalytics is NOT initialized!");
            }

            return result;
        }

        /// <summary>
        /// Tracks the name of the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        public void SetUserName(string userName)
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            _currentLogPackage.Logs.Add(new UserLog(_on, userName));
        }

        /// <summary>
        /// Sets the referrer parameters.
        /// </summary>
        /// <param name="referer">The referer.</param>
        /// <param name="refererSub">The referer sub.</param>
        public void SetReferrer(string referer = "Organic", string refererSub = "na")
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            // Stored in PlayerPrefs at once, while the ReferrerLog below waits in the package
            // until it is queued.
            AnalyticsRefId = referer;
            AnalyticsRefSubId = refererSub;

            _currentLogPackage.Logs.Add(new ReferrerLog(_on, referer, refererSub));
        }

        /// <summary>
        /// Log the start of a game session.
        /// </summary>
        private void TrackSessionStart()
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            // Repeated starts with no end in between add no duplicate SessionStart.
            if (_isSessionStarted)
            {
                return;
            }

            _currentLogPackage.Logs.Add(new AnalyticsLog(_on, LogTypes.SessionStart));
            _isSessionStarted = true;
        }

        /// <summary>
        /// Logs the end of a game session.
        /// </summary>
        private void TrackSessionEnd()
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            // Local time, matching the DateTime.Now comparison on resume.
            _lastSessionIsEndedOn = DateTime.Now;

            _currentLogPackage.Logs.Add(new AnalyticsLog(_on, LogTypes.SessionEnd));
            _isSessionStarted = false;

            // Queues the package right away so the pause and quit handlers can save it.
            PackageAnalyticsDataForSending();
        }

        /// <summary>
        /// Tracks in app purchase.
        /// </summary>
        /// <param name="product">Purchased item</param>
        /// <param name="amount">Amount of the purchase</param>
        /// <param name="currency">Currency (ISO 4217 Alphabetic) of the ammount</param>
        public void TrackPayment(string product, double amount, string currency)
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            _currentLogPackage.Logs.Add(new PaymentLog(_on, product, amount, currency));
        }

        /// <summary>
        /// Logs user progress.
        /// </summary>
        /// <param name="progress">0-Home, 1-Level 1</param>
        public void TrackProgress(int progress)
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            // Overwrites any value not yet packaged: TrackProgress(1) then TrackProgress(2) before
            // a send logs only 2, stamped at the second call's _on.
            _lastProgressLog = new ProgressLog(_on, progress);
        }
    
        /// <summary>
        /// Logs user events (ie "level completed", "achievement unlocked")
        /// </summary>
        /// <param name="eventName">Name of the event</param>
        /// <param name="count">How many times this event has occured</param>
        public void TrackUserEvent(string eventName, int count = 1)
        {
            if (CheckIfNotInitialized())
            {
                return;
            }

            _currentLogPackage.Logs.Add(new UserEventLog(_on, eventName, count));
        }
    
        /// <summary>
        /// Logs a game event and it's parameters (if any).
        /// </summary>
        /// <param name="eventId">The event id</param>
        /// <param name="parameters">The Dictionary of parameters related with the event (optional)</param>
        public void TrackGameEvent(string eventId, Dictionary<string, object> parameters = null)
        {
            if (CheckIfNotInitialized())
            {
                return;
            }
            _log.Write("GameEventId: " + eventId);

            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    _log.Write(string.Format("\t{0}\t\t{1}", pair.Key, pair.Value));
                }
            }

            // A null parameters argument is passed through as null.
            _currentLogPackage.Logs.Add(new GameEventLog(_on, eventId, parameters));
        }

        #endregion Analytic Methods

        private IEnumerator CheckData()
        {
            _log.Warning("CheckData started");

            while (true)
            {
                // Queues when 120 s have passed since the last successful send, when the current
                // package holds 5 or more logs, or while packages are still waiting; the last case
                // lets a new sender start after SendData stopped, but only once the current
                // package has a log.
                if (DateTime.UtcNow.Subtract(_lastPackageSentOn).TotalSeconds > DataSendInterval
                    || _currentLogPackage.Logs.Count >= DataSendLimit
                    || (_logPackagesWillBeSent.Count > 0))
                {
                    PackageAnalyticsDataForSending();
                }
                yield return new WaitForSeconds(DataCheckInterval);
            }
        }

        private void PackageAnalyticsDataForSending()
        {
            // The pending progress log is appended here, so it is the last log in its package.
            if(_lastProgressLog != null)
            {
                _currentLogPackage.Logs.Add(_lastProgressLog);
                _lastProgressLog = null;
            }

            // Do not send empty packages!
            if (_currentLogPackage.Logs.Count == 0)
            {
                // With no logs, nothing is queued and no sender starts, even if older packages are
                // waiting.
                return;
            }

            // Stamps the package with the seconds count at the time it is queued.
            _currentLogPackage.On = _on;
            _logPackagesWillBeSent.Add(_currentLogPackage);

            _log.Write("Current log package is queued. Create one");
            // The new package takes the current AnalyticsUserId, so packages queued after the
            // server replied carry the assigned id.
            _currentLogPackage = new AnalyticsLogPackage(new List<AnalyticsLog>(), AnalyticsUserId, null);

            _log.Write("Sending data to server");

            // A sender that is still running sends the new package after the queued ones, so no
            // second sender sends the same first package again.
            if (!_isSendingData)
            {
                StartCoroutine(SendData());
            }
        }
        private IEnumerator SendData()
        {
            _log.Warning("SendData started!");
            _isSendingData = true;

            // A failed attempt keeps the package at the head and adds to retryCount, and a success
            // resets it, so the loop stops after four failures in a row or once the queue is
            // empty.
            int retryCount = 0;

            while (_logPackagesWillBeSent.Count > 0 && retryCount < 4)
            {
                var currentAnalyticsLogPackage = _logPackagesWillBeSent[0];

                var elapsedTime = 0;

                // COn is set by SaveDataToPrefs, and the seconds since then are added to On to
                // cover the time away: On 300 saved 60 s ago is sent as 360.
                if (currentAnalyticsLogPackage.COn != null)
                {
                    var now = DateTime.UtcNow;
                    var ellapsed = now.Subtract(currentAnalyticsLogPackage.COn.Value);
                    elapsedTime = Convert.ToInt32(ellapsed.TotalSeconds);
                    currentAnalyticsLogPackage.On += elapsedTime;
                }

                // Set device info if user is not set
                // If user is not set, this device is not identified.
                if (currentAnalyticsLogPackage.UserId == 0 && currentAnalyticsLogPackage.DeviceInfo == null)
                {
                    currentAnalyticsLogPackage.DeviceInfo = new DeviceDetails();
                }

                // Create json for analyticsLogPackage
                var encodedData = Json.encode(currentAnalyticsLogPackage);
                _log.Write("Trying to send analyticsData: \n" + encodedData);

                // Start sending data to the server
                _log.Error("Send Analytics Data");
                var form = new WWWForm();
                form.AddField("analyticsData", encodedData);
                // Posts the JSON as a form field; the yield below waits for the request to finish.
                var www = new WWW(AnalyticsServerUrl, form);

                yield return www;

                // Any completed request without a transport error counts as sent, even if the body
                // does not decode or Success is false.
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    var response = Json.decode<AnalyticsResponse>(www.text);

                    Debug.LogWarning("RESPONSE: " + response);
                    if (response == null)
                    {
                        _log.Error("Analytics ERROR!\nResult:\n" + www.text);
                        // An undecodable body becomes a failed response with no user id, so no id
                        // is assigned.
                        response = new AnalyticsResponse { Success = false, UserId = 0 };
                    }

                    // Set User Id
                    if (currentAnalyticsLogPackage.UserId == 0 && response.UserId > 0)
                    {
                        // Only a reply to an unidentified package sets the id, and the setter
                        // persists it.
                        AnalyticsUserId = response.UserId;
                        _log.Write("User Id is set to " + AnalyticsUserId);
                    }

                    // Update last sent date
                    _lastPackageSentOn = DateTime.UtcNow;

                    DataIsSent(currentAnalyticsLogPackage);
                    retryCount = 0;
                    _log.Write("Attribution Result: " + response.Success + " \n" + encodedData);
                }
                else
                {
                    if (currentAnalyticsLogPackage.COn != null)
                    {
                        // Takes back the added time away so the next attempt does not add it
                        // twice; DeviceInfo is cleared so the next attempt builds it fresh.
                        currentAnalyticsLogPackage.On -= elapsedTime;
                    }
                    currentAnalyticsLogPackage.DeviceInfo = null;
                    retryCount++;
                    _log.Warning("ERROR (" + retryCount + "): " + www.error + "AnalyticsServerUrl: " + AnalyticsServerUrl);
                }

                // Half a second between attempts, after a success or a failure.
                yield return new WaitForSeconds(0.5f);
            }
            // Cleared before the trailing wait, so a new sender can start during it.
            _isSendingData = false;
            
            yield return new WaitForSeconds(DataCheckInterval);
        }

        private void DataIsSent(AnalyticsLogPackage data)
        {
            _log.Write("Remove sent log package");
            _logPackagesWillBeSent.Remove(data);
            // Once every queued package is sent, the copy saved when the game was left holds only
            // sent packages: it is dropped so that the next start does not send them again.
            if (_logPackagesWillBeSent.Count == 0)
            {
                PlayerPrefs.DeleteKey("OffAnalytics");
            }
        }

        public Dictionary<string, string> ParseDeepLink(string deepLink)
        {
            var attributes = new Dictionary<string, string>();

            var linkParts = new Uri(deepLink);
            attributes.Add("Action", linkParts.Host);

            // Query includes the leading '?', so a length of 1 or less means there are no pairs.
            if (linkParts.Query.Length <= 1)
            {
                return attributes;
            }

            var queryString = linkParts.Query.Substring(1);
            var pairs = queryString.Split('&');

            foreach(var pair in pairs)
            {
                // Pairs without '=' are skipped, only the text between the first and second '=' is
                // kept, a repeated key keeps its last value, and only values are unescaped, not
                // keys.
                var values = pair.Split('=');
                if (values.Length < 2)
                {
                    continue;
                }
                attributes[values[0]] = Uri.UnescapeDataString(values[1]);
            }

            return attributes;
        }

        public void SaveDataToPrefs() {
            // Stamps every queued package with the save time so SendData can add the time spent
            // away; the current package itself is not saved, which is why the callers end the
            // session first.
            if(_logPackagesWillBeSent != null && _logPackagesWillBeSent.Count > 0)
            {
                foreach (var analyticsLogPackage in _logPackagesWillBeSent)
                {
                    analyticsLogPackage.COn = DateTime.UtcNow;
                }

                PlayerPrefs.SetString("OffAnalytics", Json.encode(_logPackagesWillBeSent));
                Debug.LogWarningFormat("{0} Log Packages are saved to player prefs", _logPackagesWillBeSent.Count);
            }
        }

        public void LoadDataFromPrefs() {
            if(PlayerPrefs.HasKey("OffAnalytics"))
            {
                var logData = PlayerPrefs.GetString("OffAnalytics");
                // Deleted on read, so each saved set loads once; a later pause or quit saves it
                // again while it is still queued.
                PlayerPrefs.DeleteKey("OffAnalytics");
                // An undecodable value leaves an empty queue.
                _logPackagesWillBeSent = Json.decode<List<AnalyticsLogPackage>>(logData);
                if (_logPackagesWillBeSent == null)
                {
                    _logPackagesWillBeSent = new List<AnalyticsLogPackage>();
                }
                if (_logPackagesWillBeSent.Count > 0)
                {
                    Debug.LogWarningFormat("{0} Log Packages are loaded from player prefs", _logPackagesWillBeSent.Count);
                }
            }
        }
    }
}
