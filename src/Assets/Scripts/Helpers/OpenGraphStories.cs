/*
 * Builds a static lookup from story keys to Facebook Open Graph settings.
 * InitializeOpenGraphStories fills a new dictionary with twenty entries, fifteen levels and five
 * episodes. Each entry pairs an action type, an associated object type and an action ID, and the
 * method then publishes the dictionary through OpenGraphStoriesList. The list is null until that
 * method runs, so it must be called before any lookup.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// One story's settings: the action it uses, the kind of object it is attached to, and its
    /// action ID string.
    /// </summary>
    public class OpenGraphObjectInfo
    {
        #region Variables
        public FacebookActionTypes FacebookActionType;

        public FacebookAssociatedObjectTypes FacebookAssociatedObjectType;
        #endregion

        public string ActionID;
    }

    /// <summary>
    /// Holds no instance state; all access goes through the static list and its initializer.
    /// </summary>
    public class OpenGraphStories
    {
        #region Variables

        /// <summary>
        /// Static and shared. It is null until InitializeOpenGraphStories runs, and each call
        /// replaces it with a whole new dictionary.
        /// </summary>
        public static Dictionary<string, OpenGraphObjectInfo> OpenGraphStoriesList;

        #endregion

        #region Methods

        /// <summary>
        /// Calling again builds a fresh dictionary and swaps it in, so repeated calls do not throw
        /// on existing keys. A key repeated within one call would make Add throw ArgumentException.
        /// </summary>
        public static void InitializeOpenGraphStories()
        {
            // Filled as a local and assigned only at the end, so OpenGraphStoriesList never holds
            // a half-built dictionary.
            Dictionary<string, OpenGraphObjectInfo> openGraphStoriesList = new Dictionary<string, OpenGraphObjectInfo>();

            // Level entries run from Level1 to Level15, each a Finish action on a Level object.
            // The ID is the key upper-cased with _ACTION_ID appended, so Level3 maps to
            // LEVEL3_ACTION_ID.
            openGraphStoriesList.Add("Level1", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL1_ACTION_ID" });
            openGraphStoriesList.Add("Level2", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL2_ACTION_ID" });
            openGraphStoriesList.Add("Level3", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL3_ACTION_ID" });
            openGraphStoriesList.Add("Level4", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL4_ACTION_ID" });
            openGraphStoriesList.Add("Level5", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL5_ACTION_ID" });

            openGraphStoriesList.Add("Level6", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL6_ACTION_ID" });
            openGraphStoriesList.Add("Level7", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL7_ACTION_ID" });
            openGraphStoriesList.Add("Level8", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL8_ACTION_ID" });
            openGraphStoriesList.Add("Level9", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL9_ACTION_ID" });
            openGraphStoriesList.Add("Level10", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL10_ACTION_ID" });

            openGraphStoriesList.Add("Level11", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL11_ACTION_ID" });
            openGraphStoriesList.Add("Level12", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL12_ACTION_ID" });
            openGraphStoriesList.Add("Level13", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL13_ACTION_ID" });
            openGraphStoriesList.Add("Level14", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL14_ACTION_ID" });
            openGraphStoriesList.Add("Level15", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Level, ActionID = "LEVEL15_ACTION_ID" });

            // Episode1 to Episode5 differ from the level entries only in their Episode object type
            // and their EPISODE-prefixed IDs.
            openGraphStoriesList.Add("Episode1", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Episode, ActionID = "EPISODE1_ACTION_ID" });
            openGraphStoriesList.Add("Episode2", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Episode, ActionID = "EPISODE2_ACTION_ID" });
            openGraphStoriesList.Add("Episode3", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Episode, ActionID = "EPISODE3_ACTION_ID" });
            openGraphStoriesList.Add("Episode4", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Episode, ActionID = "EPISODE4_ACTION_ID" });
            openGraphStoriesList.Add("Episode5", new OpenGraphObjectInfo { FacebookActionType = FacebookActionTypes.Finish, FacebookAssociatedObjectType = FacebookAssociatedObjectTypes.Episode, ActionID = "EPISODE5_ACTION_ID" });

            OpenGraphStoriesList = openGraphStoriesList;
        }

        #endregion
    }
}
