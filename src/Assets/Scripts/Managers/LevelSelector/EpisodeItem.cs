/*
 * One episode button in the level selector. On Awake it registers with LevelSelectorManager,
 * applies its colour to the border and name, and unlocks itself from the highest level reached.
 * Clicks go to the manager; the selected state shows a border, and the unlocked state controls the
 * button and a disabled overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.LevelSelector
{
    public class EpisodeItem : MonoBehaviour
    {
        public Controllers.EpisodeTypes EpisodeType;
        public Int32 RequiredLevelAchievement;
        public Color EpisodeColor;
        public Int32 LevelCount;
        public Sprite[] LevelIcons;

        public Image Icon;
        public Text Name;
        public GameObject Border;
        public Image Disabled;
        public Transform LevelContainer;
        public LayoutElement LayoutElement;

        public LevelSelectorManager LevelSelectorManager;

        private Boolean _isSelected;
        /// <summary>
        /// Setting it only shows or hides the border; the manager decides which episode is
        /// selected.
        /// </summary>
        public Boolean IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.Border.SetActive(value);
            }
        }

        private Boolean _isUnlocked;
        /// <summary>
        /// Also sets the Button's interactable state, looking up the Button component on every set.
        /// </summary>
        public Boolean IsUnlocked
        {
            get { return this._isUnlocked; }
            set
            {
                this._isUnlocked = value;
                this.GetComponent<Button>().interactable = this._isUnlocked;
                this.Disabled.gameObject.SetActive(!this._isUnlocked);
            }
        }

        public void Awake()
        {
            this.LayoutElement = GetComponent<LayoutElement>();

            this.LevelSelectorManager.RegisterEpisodeItem(this);

            this.Border.GetComponent<Image>().color = this.EpisodeColor;
            this.Name.color = this.EpisodeColor;

            // Strictly greater: with RequiredLevelAchievement 10, the episode unlocks once
            // MaxAchievedLevel reaches 11.
            IsUnlocked = QuadaLia.Instance.MaxAchievedLevel > this.RequiredLevelAchievement;
        }

        /// <summary>
        /// An unselected episode, or a selected one with no levels, is selected again; a selected
        /// one with levels is deselected, so a second click toggles it.
        /// </summary>
        public void OnEpisodeClicked()
        {
            if (!IsSelected || (IsSelected && LevelCount == 0))
            {
                this.LevelSelectorManager.SelectEpisode(this);
            }
            else if (LevelCount > 0)
            {
                this.LevelSelectorManager.DeselectEpisode(this);
            }
        }

        public void OnLevelClicked(LevelItem levelItem)
        {
            this.LevelSelectorManager.SelectLevel(levelItem);
        }
    }
}
