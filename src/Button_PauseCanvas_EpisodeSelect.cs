using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pause-menu episode button; the click selects its episode in the level selector.
/// </summary>
public class Button_PauseCanvas_EpisodeSelect : MonoBehaviour {

    public EpisodeTypes EpisodeType;
    public Button ButtonEpisodeSelect;
    public Image ImageEpisode;
    public Image ImageSelectedBorder;
    public Text TextLevelName;

	public void EpisodeClicked()
    {
        QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.SelectEpisode(EpisodeType);
    }
}
