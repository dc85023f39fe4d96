/*
 * Drives one level button in the level selector. Initialize binds it to its episode, sets its
 * number, icon and colours, and works out the locked state from saved progress. The selection and
 * unlock properties keep the borders, tint and button interactivity in step with their flags.
 * Clicks are passed on to the owning episode.
 */
using System.Globalization;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.LevelSelector
{
    public class LevelItem : MonoBehaviour
    {
        #region Public Fields

        public int Level;
        public Image Image;
        public Text NumberText;
        public GameObject Border;
        public GameObject SelectedBorder;

        #endregion

        #region Private Fields

        private bool _isSelected;
        private bool _isUnlocked;
        private EpisodeItem _episodeItem;

        #endregion

        #region Public Properties

        /// <summary>
        /// Once set, exactly one of Border and SelectedBorder is active.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                Border.SetActive(!value);
                SelectedBorder.SetActive(value);
            }
        }

        /// <summary>
        /// Needs a Button on the same GameObject. Locked items are tinted gray and cannot be
        /// clicked.
        /// </summary>
        public bool IsUnlocked
        {
            get { return _isUnlocked; }
            set
            {
                _isUnlocked = value;
                GetComponent<Button>().interactable = _isUnlocked;
                if (_isUnlocked) Image.color = Color.white;
                else Image.color = Color.gray;
            }
        }

        #endregion

        #region Public Methods

        public void Initialize(EpisodeItem episodeItem, int level)
        {
            _episodeItem = episodeItem;
            Level = level;
            NumberText.text = level.ToString(CultureInfo.InvariantCulture);
            // Level is 1-based, so level 3 uses LevelIcons[2]. If the array is shorter, the
            // prefab's current sprite is kept.
            if (level >= 1 && episodeItem.LevelIcons.Length >= level)
            {
                Image.sprite = episodeItem.LevelIcons[level-1];
            }
            SelectedBorder.GetComponent<Image>().color = episodeItem.EpisodeColor;
            NumberText.color = episodeItem.EpisodeColor;
            IsSelected = false;

            var achievedLevel = LevelController.GetAchievedLevel(level, episodeItem.EpisodeType);
            IsUnlocked = achievedLevel <= QuadaLia.Instance.MaxAchievedLevel;
        }

        public void OnLevelClicked()
        {
            // Returns before the sound plays, so a blocked click is silent. Initialize must have
            // run first, because the click is passed to the stored episode.
            if (QuadaLia.Instance.UiController.IsLevelSelectorInputBlocked) return;
            QuadaLia.Instance.UiController.UiAudioController.PlayWelcomeScreenPassAudio();
            _episodeItem.OnLevelClicked(this);
        }

        #endregion
    }
}
