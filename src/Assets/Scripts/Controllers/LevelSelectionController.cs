/*
 * Keeps the level selector in step with the player's progress and passes the selector's choices on
 * to the UI. Awake subscribes to the selector's events, QuadaLia's MaxAchievedLevelChanged and
 * LevelController's static LevelChanged and LevelCompleted, and OnDestroy removes the same six
 * handlers. A chosen level or the InfiniteRun episode goes to UiController.ChangeLevel together
 * with CurrentPanel. Selecting the current episode hides the level-select or pause panel and opens
 * the game panel.
 */
namespace Assets.Scripts.Controllers
{
  using Assets.Scripts.Managers.LevelSelector;

  using CodeStage.AntiCheat.ObscuredTypes;

  using UnityEngine;
  using UnityEngine.UI;

  public class LevelSelectionController : MonoBehaviour
  {
    public LevelSelectorManager LevelSelectorManager;
    /// <summary>
    /// Panel the selector sits in, passed to ChangeLevel; it also chooses which panel is hidden
    /// when the current episode is selected.
    /// </summary>
    public Panels CurrentPanel;

    public LevelSelectionController()
    {
    }

    public void Awake()
    {
      LevelSelectorManager.ChosenEpisodeIsChanged += LevelSelectorManager_ChosenEpisodeIsChanged;
      LevelSelectorManager.ChosenLevelIsChanged += LevelSelectorManager_ChosenLevelIsChanged;
      LevelSelectorManager.CurrentEpisodeIsSelected += LevelSelectorManager_CurrentEpisodeIsSelected;
      QuadaLia.MaxAchievedLevelChanged += QuadaLia_MaxAchievedLevelChanged;
      LevelController.LevelCompleted += LevelController_LevelCompleted;
      LevelController.LevelChanged += LevelControllerOnLevelChanged;
    }

    public void OnDestroy()
    {
      LevelSelectorManager.ChosenEpisodeIsChanged -= LevelSelectorManager_ChosenEpisodeIsChanged;
      LevelSelectorManager.ChosenLevelIsChanged -= LevelSelectorManager_ChosenLevelIsChanged;
      LevelSelectorManager.CurrentEpisodeIsSelected -= LevelSelectorManager_CurrentEpisodeIsSelected;
      QuadaLia.MaxAchievedLevelChanged -= QuadaLia_MaxAchievedLevelChanged;
      LevelController.LevelCompleted -= LevelController_LevelCompleted;
      LevelController.LevelChanged -= LevelControllerOnLevelChanged;
    }

    private void LevelControllerOnLevelChanged(int previousLevel, int level)
    {
      // Mirrors a level switch into the selector's current episode, with the same 0.1 and false
      // that CharacterSucceeded passes.
      LevelSelectorManager.SelectLevelOfEpisode(level, LevelSelectorManager.CurrentEpisode, 0.1f, false);
    }

    public void Start()
    {
    }

    private void QuadaLia_MaxAchievedLevelChanged(int level)
    {
      // Global levels 1, 16, 31 and so on unlock the max achieved episode, and level 10 also
      // unlocks InfiniteRun.
      if (level % 15 == 1)
      {
        LevelSelectorManager.UnlockEpisode(QuadaLia.Instance.MaxAchievedEpisode);
      }

      if (level == 10)
      {
        LevelSelectorManager.UnlockEpisode(EpisodeTypes.InfiniteRun);
      }
      
      // The level is unlocked within its episode; for example, 34 gives 4, and 30 gives 15 because
      // a remainder of 0 maps to 15.
      var l = level % 15;
      if (l == 0)
      {
        l = 15;
      }
      LevelSelectorManager.UnlockLevel(l, QuadaLia.Instance.MaxAchievedEpisode);
    }

    private void LevelController_LevelCompleted(EpisodeTypes episode, int level, LevelResults result, int failCount)
    {
      if (level % 15 == 0)
      {
        episode = episode + 1;
        if (episode > EpisodeTypes.Temple)
        {
          episode = EpisodeTypes.Temple;
        }
      }

      var l = (level + 1) % 15;

      if (l == 0)
      {
        l = 15;
      }
    }

    private void LevelSelectorManager_ChosenLevelIsChanged(EpisodeTypes episodeType, int level)
    {
      QuadaLia.Instance.UiController.ChangeLevel(level, episodeType, CurrentPanel);
    }

    private void LevelSelectorManager_ChosenEpisodeIsChanged(EpisodeTypes episodeType)
    {
      // Among chosen episodes only InfiniteRun changes the level, and it passes level 0.
      if (episodeType == EpisodeTypes.InfiniteRun)
      {
        QuadaLia.Instance.UiController.ChangeLevel(0, episodeType, CurrentPanel);
      }
    }

    private void LevelSelectorManager_CurrentEpisodeIsSelected(EpisodeTypes episodeType)
    {
      var ui = QuadaLia.Instance.UiController;

      if (CurrentPanel == Panels.LevelSelect)
      {
        ui.LevelSelectManager.Hide(ui.OpenGamePanel);
      }
      else if (CurrentPanel == Panels.Pause)
      {
        ui.PauseManager.Hide(ui.OpenGamePanel);
      }
    }
  }
}
