/*
 * Gives the rest of the game a static front for text lookups: every member forwards a key string
 * to one PanLocManager and returns what it gives back. Properties are thin wrappers whose names
 * mirror their key strings, so call sites use member names instead of literal keys. Nothing is
 * cached here, and each read does a fresh dictionary lookup, so text follows whatever language the
 * manager has loaded at that moment. When a key has no non-empty translation, the manager returns
 * the key itself, and that is what reaches the screen.
 */
using UnityEngine;

public class Loc
{
	/// <summary>
	/// Resolved once, when Loc's static fields are initialized before first use. Reading
	/// PanLocManager.Instance there finds a manager in the scene or creates one, so merely touching
	/// Loc can create the _Localization object. The reference is not refreshed afterwards, so every
	/// lookup in this class goes to the manager that existed at that point.
	/// </summary>
	private static PanLocManager i = PanLocManager.Instance;

	/// <summary>
	/// Looks the term up verbatim. Lookups are exact in case and characters because the manager's
	/// dictionary uses the default string comparer, so "Ok" and "OK" are different keys.
	/// </summary>
	public static string Get(string term)
	{
		return i.Get(term);
	}
	/// <summary>
	/// Formats first and looks up afterwards, so the key searched is the formatted result, not a
	/// template: Get("Episode_{0}", 3) searches for "Episode_3". The arguments are never inserted
	/// into the translated text. string.Format throws FormatException when term names an index past
	/// the end of args, e.g. "{1}" with one argument.
	/// </summary>
	public static string Get (string term, params object[] args)
	{
		return Loc.i.Get (string.Format (term, args));
	}
	/// <summary>
	/// Each property below repeats one pattern: the key string is identical to the property name,
	/// and a missing key returns that string unchanged. Renaming a property does not rename its
	/// key; the string literal must still match a msgid in every language file.
	/// </summary>
	public static string LongJump { get { return i.Get("LongJump"); } }
	public static string Turkish { get { return i.Get("Turkish"); } }
	public static string Store { get { return i.Get("Store"); } }
	public static string Story { get { return i.Get("Story"); } }
	public static string Play { get { return i.Get("Play"); } }
	public static string WelcomeToTutorial { get { return i.Get("WelcomeToTutorial"); } }
	public static string Skip { get { return i.Get("Skip"); } }
	public static string Login { get { return i.Get("Login"); } }
	public static string EarnedBanana { get { return i.Get("EarnedBanana"); } }
	public static string Success { get { return i.Get("Success"); } }
	public static string Fail { get { return i.Get("Fail"); } }
	public static string Information { get { return i.Get("Information"); } }
	public static string EmptyDescription { get { return i.Get("EmptyDescription"); } }
	/// <summary>
	/// The PromoCode_ result keys are separate entries, so each outcome needs its own msgid in each
	/// language file; a missing one shows the raw key, such as PromoCode_Expired.
	/// </summary>
	public static string PromoCode_Success { get { return i.Get("PromoCode_Success"); } }
	public static string PromoCode_InvalidCode { get { return i.Get("PromoCode_InvalidCode"); } }
	public static string PromoCode_AlreadyUsed { get { return i.Get("PromoCode_AlreadyUsed"); } }
	public static string PromoCode_UseLimitReached { get { return i.Get("PromoCode_UseLimitReached"); } }
	public static string PromoCode_Expired { get { return i.Get("PromoCode_Expired"); } }
	public static string Store_PromoCode { get { return i.Get("Store_PromoCode"); } }
	public static string Store_WatchForBanana { get { return i.Get("Store_WatchForBanana"); } }
	public static string Store_Buy { get { return i.Get("Store_Buy"); } }
	/// <summary>
	/// Power-up names here and their Desc variants further down are independent keys; translating
	/// one does not supply the other.
	/// </summary>
	public static string PowerUp_ExtraTime { get { return i.Get("PowerUp_ExtraTime"); } }
	public static string PowerUp_HeadStart { get { return i.Get("PowerUp_HeadStart"); } }
	public static string PowerUp_StopSwing { get { return i.Get("PowerUp_StopSwing"); } }
	public static string PowerUp_StopFire { get { return i.Get("PowerUp_StopFire"); } }
	public static string Banana_Warning { get { return i.Get("Banana_Warning"); } }

	/// <summary>
	/// The manager has no notion of groups or prefixes, so the underscore in these names is simply
	/// part of the key string.
	/// </summary>
	public static string PromoCode_Title { get { return i.Get("PromoCode_Title"); } }
	public static string PromoCode_Description { get { return i.Get("PromoCode_Description"); } }
	public static string PromoCode_InputPlaceHolder { get { return i.Get("PromoCode_InputPlaceHolder"); } }
	public static string PromoCode_Claim { get { return i.Get("PromoCode_Claim"); } }
	/// <summary>
	/// ERROR, Error_InternalError and Common_Error are three distinct keys; only exact spelling
	/// decides which translation is returned.
	/// </summary>
	public static string ERROR { get { return i.Get("ERROR"); } }
	public static string Error_InternetConnection { get { return i.Get("Error_InternetConnection"); } }
	public static string Error_InternalError { get { return i.Get("Error_InternalError"); } }

	public static string Replays { get { return i.Get("Replays"); } }
	public static string PowerUp_StopFireDesc { get { return i.Get("PowerUp_StopFireDesc"); } }
	public static string PowerUp_StopSwingDesc { get { return i.Get("PowerUp_StopSwingDesc"); } }
	public static string PowerUp_HeadStartDesc { get { return i.Get("PowerUp_HeadStartDesc"); } }
	public static string PowerUp_ExtraTimeDesc { get { return i.Get("PowerUp_ExtraTimeDesc"); } }
	public static string PowerUp_Use { get { return i.Get("PowerUp_Use"); } }
	public static string PowerUp_Try { get { return i.Get("PowerUp_Try"); } }
	public static string Error_YouDontHaveAnyBanana { get { return i.Get("Error_YouDontHaveAnyBanana"); } }
	public static string GoToStore { get { return i.Get("GoToStore"); } }
	public static string WatchAds { get { return i.Get("WatchAds"); } }
	public static string VictoryScreen_Score { get { return i.Get("VictoryScreen_Score"); } }
	public static string VictoryScreen_Share { get { return i.Get("VictoryScreen_Share"); } }

	/// <summary>
	/// A key may repeat a word, as in ReplaySettings_ReplaySettings; the lookup treats the whole
	/// string as one opaque key.
	/// </summary>
	public static string ReplaySettings_ReplaySettings { get { return i.Get("ReplaySettings_ReplaySettings"); } }
	public static string ReplaySettings_GameCam { get { return i.Get("ReplaySettings_GameCam"); } }
	public static string ReplaySettings_FaceCam { get { return i.Get("ReplaySettings_FaceCam"); } }

	public static string Common_Error { get { return i.Get("Common_Error"); } }

	/// <summary>
	/// Tutorial keys are not numbered contiguously, and their order in this class has no effect;
	/// lookups are by name alone, so gaps or reordering change nothing.
	/// </summary>
	public static string Tutorial_1_1 { get { return i.Get("Tutorial_1_1"); } }
	public static string Tutorial_1_2 { get { return i.Get("Tutorial_1_2"); } }
	public static string Time_Tutorial_Text { get { return i.Get("Time_Tutorial_Text"); } }
	public static string Loading { get { return i.Get("Loading"); } }
	public static string Tutorial_5 { get { return i.Get("Tutorial_5"); } }
	public static string Ad_CooldownError { get { return i.Get("Ad_CooldownError"); } }
	public static string Tutorial_7_Text { get { return i.Get("Tutorial_7_Text"); } }
	/// <summary>
	/// Earned_Banana and EarnedBanana differ only by an underscore and are looked up as two
	/// separate entries.
	/// </summary>
	public static string Earned_Banana { get { return i.Get("Earned_Banana"); } }
	public static string Banana_Tutorial_Text { get { return i.Get("Banana_Tutorial_Text"); } }
	public static string Tutorial_2_1 { get { return i.Get("Tutorial_2_1"); } }
	public static string Tutorial_2_2 { get { return i.Get("Tutorial_2_2"); } }
	public static string Tutorial_2_3 { get { return i.Get("Tutorial_2_3"); } }
	public static string Tutorial_3 { get { return i.Get("Tutorial_3"); } }
	public static string Tutorial_5_2 { get { return i.Get("Tutorial_5_2"); } }
	public static string Tutorial_5_3 { get { return i.Get("Tutorial_5_3"); } }
	public static string Tutorial_5_1 { get { return i.Get("Tutorial_5_1"); } }
	public static string Tutorial_Avoid_Obstacles { get { return i.Get("Tutorial_Avoid_Obstacles"); } }
	/// <summary>
	/// Episode keys appear out of numeric order, with Episode_1 and Episode_5 declared further
	/// down; Get("Episode_{0}", n) reaches the same entries through formatting.
	/// </summary>
	public static string Episode_4 { get { return i.Get("Episode_4"); } }
	public static string Episode_3 { get { return i.Get("Episode_3"); } }
	public static string Episode_2 { get { return i.Get("Episode_2"); } }

	/// <summary>
	/// Upper-case keys follow the same rule: the manager does not normalize case, so the language
	/// files must use these exact capitals.
	/// </summary>
	public static string WHAT_DO_YOU_THINK_ABOUT_QUADALIA { get { return i.Get("WHAT_DO_YOU_THINK_ABOUT_QUADALIA"); } }
	public static string I_LIKE_IT { get { return i.Get("I_LIKE_IT"); } }
	public static string I_DISLIKE_IT { get { return i.Get("I_DISLIKE_IT"); } }
	public static string WOULD_YOU_LIKE_TO_RATE_US { get { return i.Get("WOULD_YOU_LIKE_TO_RATE_US"); } }
	public static string RATE_NOW { get { return i.Get("RATE_NOW"); } }
	public static string NOT_NOW { get { return i.Get("NOT_NOW"); } }
	/// <summary>
	/// The double underscore is part of the key and must be matched exactly in the language files.
	/// </summary>
	public static string NO__THANKS { get { return i.Get("NO__THANKS"); } }
	public static string WOULD_YOU_LIKE_TO_SEND_FEED_BACK { get { return i.Get("WOULD_YOU_LIKE_TO_SEND_FEED_BACK"); } }
	public static string SEND_FEEDBACK { get { return i.Get("SEND_FEEDBACK"); } }
	public static string FREE_BANANAS { get { return i.Get("FREE_BANANAS"); } }
	public static string THERE_IS_NO_ADS_AVAILABLE_NOW_PLEASE_TRY_AGAIN_LATER { get { return i.Get("THERE_IS_NO_ADS_AVAILABLE_NOW_PLEASE_TRY_AGAIN_LATER"); } }
	public static string NO_ADS_AVAILABLE { get { return i.Get("NO_ADS_AVAILABLE"); } }
	/// <summary>
	/// Returned as stored; nothing here inserts a number into it, so any placeholder in the
	/// translation has to be filled by the caller, e.g. with string.Format on the returned text.
	/// </summary>
	public static string TRYING_AGAIN_IN_SECONDS { get { return i.Get("TRYING_AGAIN_IN_SECONDS"); } }
	public static string SORRY{ get { return i.Get("SORRY"); } }
	public static string CONGRATZ{ get { return i.Get("CONGRATZ"); } }
	public static string GOLDEN_TEMPLE_IS_COMING_SOON{ get { return i.Get("GOLDEN_TEMPLE_IS_COMING_SOON"); } }
	public static string YOU_HAVE_UNLOCKED_FREE_RUN{ get { return i.Get("YOU_HAVE_UNLOCKED_FREE_RUN"); } }
	/// <summary>
	/// Costume names are plain keys as well; a costume missing from a language file is shown under
	/// its upper-case key instead of a translation.
	/// </summary>
	public static string ASTRONAUT{ get { return i.Get("ASTRONAUT"); } }
	public static string AZTEC{ get { return i.Get("AZTEC"); } }
	public static string BIKER{ get { return i.Get("BIKER"); } }
	public static string COMMANDER{ get { return i.Get("COMMANDER"); } }
	public static string COWBOY{ get { return i.Get("COWBOY"); } }
	public static string DIVER{ get { return i.Get("DIVER"); } }
	public static string ELVIS{ get { return i.Get("ELVIS"); } }
	public static string FIREFIGHTER{ get { return i.Get("FIREFIGHTER"); } }
	public static string GANGSTA{ get { return i.Get("GANGSTA"); } }
	public static string GENTLEMAN{ get { return i.Get("GENTLEMAN"); } }
	public static string INDIAN{ get { return i.Get("INDIAN"); } }
	public static string KARATE{ get { return i.Get("KARATE"); } }
	public static string KING{ get { return i.Get("KING"); } }
	public static string LEDERHOSEN{ get { return i.Get("LEDERHOSEN"); } }
	public static string MAID{ get { return i.Get("MAID"); } }
	public static string MEXICAN{ get { return i.Get("MEXICAN"); } }
	public static string NAPOLEON{ get { return i.Get("NAPOLEON"); } }
	public static string NORMAL{ get { return i.Get("NORMAL"); } }
	public static string NURSE{ get { return i.Get("NURSE"); } }
	public static string PHARAOH{ get { return i.Get("PHARAOH"); } }
	public static string PIRATE{ get { return i.Get("PIRATE"); } }
	public static string SAMURAI{ get { return i.Get("SAMURAI"); } }
	public static string SANTA{ get { return i.Get("SANTA"); } }
	public static string SPARTA{ get { return i.Get("SPARTA"); } }
	public static string SOLDIER{ get { return i.Get("SOLDIER"); } }
	public static string TENNIS{ get { return i.Get("TENNIS"); } }
	public static string VIKING{ get { return i.Get("VIKING"); } }
	public static string WOODMAN{ get { return i.Get("WOODMAN"); } }
	public static string ZORO{ get { return i.Get("ZORO"); } }
	public static string WARDROBE{ get { return i.Get("WARDROBE"); } }
	public static string OK{ get { return i.Get("OK"); } }
	public static string CANCEL{ get { return i.Get("CANCEL"); } }
	public static string USE{ get { return i.Get("USE"); } }
	public static string TRY_IT_NOW{ get { return i.Get("TRY_IT_NOW"); } }
	public static string CONGRATZ_YOU_HAVE_UNLOCKED_COSTUME{ get { return i.Get("CONGRATZ_YOU_HAVE_UNLOCKED_COSTUME"); } }
	public static string MORE_COSTUMES_ARE_COMING_SOON{ get { return i.Get("MORE_COSTUMES_ARE_COMING_SOON"); } }
	public static string COMINGSOON{ get { return i.Get("COMINGSOON"); } }
	public static string CURRENT_COSTUME{ get { return i.Get("CURRENT_COSTUME"); } }
	public static string BEAT_TO_UNLOCK{ get { return i.Get("BEAT_TO_UNLOCK"); } }
	public static string Episode_1{ get { return i.Get("Episode_1"); } }
	public static string Please_Wait{ get { return i.Get("Please_Wait"); } }
	public static string WRESTLER { get { return i.Get ("WRESTLER"); } }
	public static string Episode_5{ get { return i.Get("Episode_5"); } }
	public static string Looking_For_Bananas{ get { return i.Get("Looking_For_Bananas"); } }
	public static string Episode_Infinite { get { return i.Get ("Episode_Infinite"); } }
	public static string BEAT_LEVEL_TO_UNLOCK { get { return i.Get ("BEAT_LEVEL_TO_UNLOCK"); } }
	public static string PowerUp_NoBats { get { return i.Get ("PowerUp_NoBats"); } }
	public static string PowerUp_NoBatsDesc { get { return i.Get ("PowerUp_NoBatsDesc"); } }
	public static string PowerUp_JawStopper { get { return i.Get ("PowerUp_JawStopper"); } }
	public static string PowerUp_JawStopperDesc { get { return i.Get ("PowerUp_JawStopperDesc"); } }
	public static string Episode_Unlocked_In_InfiniteRun { get { return i.Get ("Episode_Unlocked_In_InfiniteRun"); } }
	public static string Check_It_Now_For_More_Bananas { get { return i.Get ("Check_It_Now_For_More_Bananas"); } }
	/// <summary>
	/// Each read repeats the dictionary lookup and, when the key is missing, logs another warning
	/// through the manager, so reading a missing key repeatedly logs every time.
	/// </summary>
	public static string YOU_HAVE_UNLOCKED_ALL_EPISODES {get {return i.Get ("YOU_HAVE_UNLOCKED_ALL_EPISODES");}}
	/// <summary>
	/// Facebook_ShareOnWall and its _Survival variant are separate keys; the suffix selects a
	/// different entry rather than modifying the first.
	/// </summary>
	public static string Facebook_ShareOnWall {get {return i.Get ("Facebook_ShareOnWall");}}
	public static string Facebook_ShareOnWall_Survival {get {return i.Get ("Facebook_ShareOnWall_Survival");}}
}
