/*
 * Checks the main menu, the pause panel and popups by pressing UI handlers through GameHost and
 * stepping frames until the panel state changes. BootPlayerAt boots once, writes a max achieved
 * level, saves the prefs and boots again without a fresh save, so the second start reads the
 * stored level. LevelSelectTests reuses BootPlayerAt, and this class reuses LevelSelectTests.Click
 * to open episodes and levels. Ui reads the singleton on each access, so it follows the latest
 * boot.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.Hosting;
using Xunit;

public class MenuTests
{
	/// <summary>Starts the program for a player who has reached the given level: the game saves it, then starts again.</summary>
	internal static void BootPlayerAt(int maxAchievedLevel)
	{
		// The order matters: the level is set on the first instance, PlayerPrefs.Save persists it,
		// and the reboot with freshSave false keeps those prefs. The final wait holds until the
		// second start has a LevelController with a nonzero current level.
		TestGame.Boot();
		QuadaLia.Instance.MaxAchievedLevel = maxAchievedLevel;
		PlayerPrefs.Save();
		TestGame.Boot(freshSave: false);
		Assert.True(GameHost.RunUntil(() => QuadaLia.Instance.LevelController != null && QuadaLia.Instance.LevelController.CurrentLevel != 0));
	}

	private static UIController Ui
	{
		get { return QuadaLia.Instance.UiController; }
	}

	[Fact]
	public void APlayerPastLevelThreeStartsOnTheMainMenuWhoseButtonsLeadOn()
	{
		// With level 5 reached, the game opens on the Welcome panel with the main menu canvas
		// shown and player input blocked.
		BootPlayerAt(5);
		Assert.Equal(Panels.Welcome, Ui.CurrentPanel);
		Assert.True(Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf);
		Assert.True(QuadaLia.Instance.CharacterController.IsInputBlocked);

		// Each menu button opens its panel and hides the main menu canvas, and the panel's own
		// back button restores both.
		GameHost.Press("MainMenuManager.OnStoreClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Store && !Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf));
		GameHost.Press("StoreManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Welcome && Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf));

		GameHost.Press("MainMenuManager.OnPlayClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.LevelSelect && !Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf));
		GameHost.Press("LevelSelectManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Welcome && !Ui.LevelSelectManager.LevelSelectCanvas.gameObject.activeSelf));

		// The story button plays exactly one movie.
		GameHost.Press("MainMenuManager.OnStoryClicked");
		Assert.Single(Engine.PlayedMovies);

		// Escape on the Welcome panel sets QuitRequested after one step; the wardrobe button still
		// responds afterwards.
		Engine.Key(KeyCode.Escape);
		Engine.Step();
		Assert.True(Engine.QuitRequested);

		GameHost.Press("MainMenuManager.OnWardrobeClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Wardrobe));
	}

	[Fact]
	public void PauseStopsTheTimerAndResumeShiftsItAndTheMusicButtonMutes()
	{
		TestGame.Boot();
		Assert.True(GameHost.RunUntil(() => TestGame.Logged("Starting level 1")));
		LevelController level = QuadaLia.Instance.LevelController;
		// Space starts play; after 60 steps the elapsed time and the bar's fill are recorded as
		// the baseline.
		Engine.Key(KeyCode.Space);
		GameHost.RunUntil(() => false, 60);
		Assert.True(QuadaLia.Instance.CharacterController.IsStartedToPlay);
		float elapsed = level.GetElapsedTime(), fill = Ui.TimeBar.fillAmount;

		// Escape opens the pause panel within one step and makes the player's body kinematic,
		// which holds it in place.
		Engine.Key(KeyCode.Escape);
		Engine.Step();
		Assert.Equal(Panels.Pause, Ui.CurrentPanel);
		Assert.True(QuadaLia.Instance.CharacterController.GetComponent<Rigidbody2D>().isKinematic);
		// 120 paused steps leave the fill unchanged, and the blur texture from this pause is kept
		// for the check after the second pause.
		GameHost.RunUntil(() => false, 120);
		Texture blur = Ui.BlurMat.mainTexture;
		Assert.Equal(fill, Ui.TimeBar.fillAmount);

		// The music button toggles the listener volume, 0 on the first press and 1 on the second.
		GameHost.Press("PauseManager.OnMusicButtonClicked");
		Assert.Equal(0f, AudioListener.volume);
		GameHost.Press("PauseManager.OnMusicButtonClicked");
		Assert.Equal(1f, AudioListener.volume);

		GameHost.Press("PauseManager.OnResumeClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Game));
		// Despite the 120 paused steps, elapsed time grew by only 0.5 to 0.6 s, so the paused span
		// is left out of the level's time.
		Assert.InRange(level.GetElapsedTime() - elapsed, 0.5f, 0.6f);
		Assert.False(QuadaLia.Instance.CharacterController.GetComponent<Rigidbody2D>().isKinematic);

		// The second pause's blur replaces the first's texture, which is freed.
		GameHost.Press("UIController.PauseButtonPressed");
		GameHost.RunUntil(() => false, 30);
		// The comparison with null uses Unity's overloaded equality: once the first RenderTexture
		// is destroyed it compares equal to null, while the C# reference still exists and is still
		// a RenderTexture.
		Assert.True(blur is RenderTexture && blur == null && Ui.BlurMat.mainTexture != null);
		// Leaving from the pause panel shows the main menu and ends play, so IsStartedToPlay turns
		// false.
		GameHost.Press("PauseManager.OnMainMenuClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Welcome));
		Assert.True(Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf);
		Assert.False(QuadaLia.Instance.CharacterController.IsStartedToPlay);
	}

	[Fact]
	public void APopUpClosesBackToThePanelItWasOpenedOver()
	{
		BootPlayerAt(10);
		// With no internet, the free-banana button opens the Info panel with the connection-error
		// subtype and the blur overlay.
		Engine.InternetReachable = false;
		GameHost.Press("MainMenuManager.OnFreeBananaClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Info));
		Assert.Equal(QuadaliaGeneralInformationSubTypes.InternetConnectionError, Ui.CurrentQuadaliaGeneralInformationSubType);
		Assert.True(Ui.BlurImageOverGui.gameObject.activeSelf);
		GameHost.RunUntil(() => false, 60);
		// Escape closes that popup back to Welcome and hides the blur overlay.
		Engine.Key(KeyCode.Escape);
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Welcome && !Ui.BlurImageOverGui.gameObject.activeSelf));
		Assert.True(Ui.MainMenuManager.MainMenuCanvas.gameObject.activeSelf);

		// Level 10 opens the free run: its first level start says so over the game.
		GameHost.Press("MainMenuManager.OnPlayClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.LevelSelect));
		LevelSelectTests.Click(EpisodeTypes.River);
		// River level 4 is played at an achieved level of 10, and its start shows the FreeRun
		// general popup over the game.
		LevelSelectTests.Click(4);
		Assert.True(GameHost.RunUntil(() => Ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.GeneralInformationPopUp));
		Assert.Equal(QuadaliaGeneralInformationSubTypes.FreeRun, Ui.CurrentQuadaliaGeneralInformationSubType);
		GameHost.RunUntil(() => false, 60);
		// Closing the popup leaves the Game panel in place with the play canvas enabled.
		GameHost.Press("UIController.CloseCurrentQuadaLiaPopUp");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.None));
		Assert.Equal(Panels.Game, Ui.CurrentPanel);
		Assert.True(Ui.PlayCanvas.enabled);

		GameHost.Press("UIController.PauseButtonPressed");
		GameHost.RunUntil(() => false, 30);
		// The recording popup opened from the pause panel closes on Escape back to Pause, not to
		// Game.
		GameHost.Press("PauseManager.OnCameraButtonClicked");
		Assert.True(GameHost.RunUntil(() => Ui.CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.RecordingOptionsPopUp));
		GameHost.RunUntil(() => false, 60);
		Engine.Key(KeyCode.Escape);
		Assert.True(GameHost.RunUntil(() => Ui.CurrentPanel == Panels.Pause));
		Assert.Equal(QuadaLiaInformationPopUpTypes.None, Ui.CurrentQuadaLiaInformationPopUpType);
	}
}
