/*
 * Checks the Facebook link: connecting from the main menu after the first win pays fifty bananas
 * once, a later win posts a finish action and allows one wall share, and a declined publish
 * permission is asked for only once. FinishAtStart builds a level that is won at once,
 * VictoryShown is the condition polled for a finished level, and
 * ConnectAfterTheFirstWinAndStartAgain runs the common setup. That setup ends with a start on the
 * kept save, so both tests see a player who is already logged in.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class FacebookTests
{
	/// <summary>Level content that finishes the level: the finish area where the player starts, the end banana a few steps on.</summary>
	internal static void FinishAtStart(GameObject level)
	{
		Trigger(level, "FinishArea", GameHost.Start, new Vector2(4f, 4f));
		// The banana sits 4 units ahead and 1.6 up, with a 10-unit-tall box so the player meets it
		// whatever its height.
		GameObject banana = Trigger(level, "Banana", GameHost.Start + new Vector3(4f, 1.6f, 0f), new Vector2(1f, 10f));
		banana.AddComponent<SpriteRenderer>();
		banana.AddComponent<Banana>();
	}

	public static bool VictoryShown()
	{
		// The null check lets this be polled during boot, before the game instance exists.
		UIController ui = QuadaLia.Instance == null ? null : QuadaLia.Instance.UiController;
		// The final canvas must be active as well as the panel set to Victory.
		return ui != null && ui.CurrentPanel == Panels.Victory && ui.VictoryManager.FinalCanvas.gameObject.activeSelf;
	}

	private static GameObject Trigger(GameObject level, string name, Vector3 position, Vector2 size)
	{
		var go = new GameObject(name);
		go.transform.SetParent(level.transform, false);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = size;
		return go;
	}

	private static UIController UI
	{
		get { return QuadaLia.Instance.UiController; }
	}

	/// <summary>Wins level 1, connects from the main menu and starts again (the login is kept); returns the bananas after connecting.</summary>
	private static int ConnectAfterTheFirstWinAndStartAgain()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(VictoryShown));
		// Before connecting, the wall share button stays hidden after a win.
		Assert.False(UI.ButtonShareOnFacebookWall.gameObject.activeSelf);

		GameHost.Press("VictoryManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => UI.CurrentPanel == Panels.Welcome));
		Assert.True(UI.ButtonConnectToFacebook.gameObject.activeSelf);
		int bananas = QuadaLia.Instance.CharacterController.BananaCount;
		GameHost.Press("Button_WelcomeScreen_ConnectToFacebook.ConnectToFacebook");
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.SocialController.IsFacebookUser));
		// Connecting pays exactly 50 bananas on top of the count read before the press.
		Assert.Equal(bananas + 50, QuadaLia.Instance.CharacterController.BananaCount);
		Assert.False(UI.ButtonConnectToFacebook.gameObject.activeSelf);

		// The prefs are written out before the start on the same save folder, so the login is
		// still there afterwards.
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		return bananas + 50;
	}

	[Fact]
	public void ConnectingPaysFiftyBananasOnceAndALaterWinSharesTheLevelAndItsAction()
	{
		GameHost.LevelContent = (episode, level, go) => { if (level == 1) FinishAtStart(go); };
		try
		{
			int bananas = ConnectAfterTheFirstWinAndStartAgain();
			Assert.True(GameHost.RunUntil(VictoryShown));
			// The login for the publish permission pays nothing more (the won level's banana is not shown again).
			Assert.Equal(bananas, QuadaLia.Instance.CharacterController.BananaCount);
			Assert.True(UI.ButtonShareOnFacebookWall.gameObject.activeSelf);
			// The finish action is posted through the Graph API once the win is shown, with the
			// level's action id.
			Assert.True(GameHost.RunUntil(() => FB.Posts.Count > 0));
			FB.GraphPost action = Assert.Single(FB.Posts);
			Assert.Equal("me/mobugame:Finish", action.Path);
			Assert.Equal("LEVEL1_ACTION_ID", action.FormData["level"]);

			// Sharing hides the button, so a second share of the same win is not offered.
			UI.ButtonShareOnFacebookWall.ShareOnWall();
			FB.SharedLink share = Assert.Single(FB.SharedLinks);
			Assert.Equal("I finished level 1 of River in QuadaLia with a score of 60!", share.ContentTitle);
			Assert.Equal("http://share.example/share/Episode1_Level1.PNG", share.PhotoUrl);
			Assert.Equal("https://play.google.com/store/apps/details?id=com.dranolio.quadalia", share.ContentUrl);
			Assert.False(UI.ButtonShareOnFacebookWall.gameObject.activeSelf);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}

	[Fact]
	public void ADeclinedPublishPermissionIsAskedForOnlyOnce()
	{
		GameHost.LevelContent = (episode, level, go) => { if (level == 1) FinishAtStart(go); };
		try
		{
			ConnectAfterTheFirstWinAndStartAgain();
			// Makes the next login, the one for the publish permission, end as cancelled.
			FB.LoginCancelled = true;
			Assert.True(GameHost.RunUntil(() => VictoryShown() && TestGame.Logged("SucceededResponse")));
			// The permission request is remembered in the save, which keeps it from being asked
			// for again.
			Assert.True(ObscuredPrefs.GetBool("PermissionAsked"));
			Assert.Single(TestGame.Log, line => line.StartsWith("SucceededResponse"));

			GameHost.Press("VictoryManager.OnRestartClicked");
			Assert.True(GameHost.RunUntil(() => !VictoryShown()));
			Assert.True(GameHost.RunUntil(VictoryShown));
			// A few more frames give any late response time to reach the log before it is counted.
			GameHost.RunUntil(() => false, 10);
			// The log, cleared at the last start, shows three share attempts but a single response
			// and no post.
			Assert.Equal(3, TestGame.Log.FindAll(line => line.StartsWith("Sharing Type > ShareAction")).Count);
			Assert.Single(TestGame.Log, line => line.StartsWith("SucceededResponse"));
			Assert.Empty(FB.Posts);
		}
		finally
		{
			GameHost.LevelContent = null;
		}
	}
}
