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
        // Registers with the scroll controller in Awake, so UiController.Scroll must already
        // exist.
        QuadaLia.Instance.UiController.Scroll.RegisterLevelItem(this);
	}
	
	public void OpenLevel()
    {
        // The selected item is set before ChangeLevel runs.
        QuadaLia.Instance.UiController.Scroll.CurrentLevelSelectItem = this;
        QuadaLia.Instance.UiController.ChangeLevel(this);
    }
}
