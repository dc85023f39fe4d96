using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause-menu level button for one episode and level index.
/// </summary>
public class Button_PauseCanvas_LevelSelect : MonoBehaviour {

    public EpisodeTypes EpisodeType;
    public int LevelIndex;
    public Button ButtonLevel;
    public Image ImageNonSelectedBorder;
    public Image ImageSelectedBorder;
    public Text TextLevel;

	private void Awake () {
        // The level list of LevelSelectorManager spawns its own items, so nothing registers here.
	}
	
	public void OpenLevel()
    {
        // The level is selected in the level selector before ChangeLevel runs.
        QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.SelectLevelOfEpisode(LevelIndex, EpisodeType, 0.4f, false);
        QuadaLia.Instance.UiController.ChangeLevel(LevelIndex, EpisodeType, Panels.Pause);
    }
}
