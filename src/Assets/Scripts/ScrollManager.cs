/*
 * Drives a scrollable level-select panel with one container per episode, tracking which episode
 * and level buttons are highlighted and which can be pressed. Level buttons are collected through
 * RegisterLevelItem. Once QuadaLia raises EpisodeStarted and the level controller is captured,
 * Instantiate sorts the buttons, shows the entered episode's container and unlocks buttons from
 * the saved maximum progress. After that, level controller events, EpisodeChanged and episode
 * clicks move the highlight and swap containers. Opening the pause panel snaps back to the playing
 * episode and scrolls to the current level. CurrentContainer is the shared index into
 * ScrollContainers that all of these keep in step.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class ScrollManager : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of ScrollEpisodeClick, after the chosen episode's container is shown
        /// and recoloured.
        /// </summary>
        public event Action ScrollEpisodeClicked;

        /// <summary>
        /// Level buttons per episode, filled by RegisterLevelItem; every lookup into these lists
        /// uses index level - 1.
        /// </summary>
        public Dictionary<EpisodeTypes, List<Button_PauseCanvas_LevelSelect>> LevelItems;
        public Dictionary<EpisodeTypes, Color32> EpisodeColors;

        public ScrollContainer[] ScrollContainers;
        /// <summary>
        /// Index into ScrollContainers of the visible container; it is also cast to EpisodeTypes to
        /// pick that episode's level list.
        /// </summary>
        public int CurrentContainer;

        private Button_PauseCanvas_LevelSelect _currentLevelSelectItem;
        /// <summary>
        /// The setter moves the highlight: it hides the old border, tints the new one with its
        /// episode colour, shows it and makes its button interactable even if Instantiate locked
        /// it. The value must not be null, since it is dereferenced at once.
        /// </summary>
        public Button_PauseCanvas_LevelSelect CurrentLevelSelectItem
        {
            get
            {
                return _currentLevelSelectItem;
            }
            set
            {
                if (_currentLevelSelectItem != null)
                {
                    _currentLevelSelectItem.ImageSelectedBorder.enabled = false;
                }
                _currentLevelSelectItem = value;
                ArrangeImageColor(ref _currentLevelSelectItem.ImageSelectedBorder, _currentLevelSelectItem.EpisodeType);
                _currentLevelSelectItem.ImageSelectedBorder.enabled = true;
                _currentLevelSelectItem.ButtonLevel.interactable = true;
            }
        }
        private Button_PauseCanvas_EpisodeSelect _currentEpisodeSelectItem;
        /// <summary>
        /// Works like the level highlight, but toggles the border's GameObject instead of the Image
        /// component.
        /// </summary>
        public Button_PauseCanvas_EpisodeSelect CurrentEpisodeSelectItem
        {
            get
            {
                return _currentEpisodeSelectItem;
            }
            set
            {
                if (_currentEpisodeSelectItem != null)
                {
                    _currentEpisodeSelectItem.ImageSelectedBorder.gameObject.SetActive(false);
                }
                _currentEpisodeSelectItem = value;
                ArrangeImageColor(ref _currentEpisodeSelectItem.ImageSelectedBorder, _currentEpisodeSelectItem.EpisodeType);
                _currentEpisodeSelectItem.ImageSelectedBorder.gameObject.SetActive(true);
            }
        }

        private LevelController _levelController;
        private UIController _uiController;
        private ScrollRect _scrollRect;

        /// <summary>
        /// This is the level that PanelOpening scrolls to; LevelChanged and EpisodeChanged update
        /// it.
        /// </summary>
        private int _currentLevel;
        /// <summary>
        /// Set once by Instantiate. It blocks repeated setup and keeps OnLevelWasLoaded a no-op
        /// until then.
        /// </summary>
        private bool _enabled;
        private int _totalMaxLevel = 1;
        private int _episode = 1;

        /// <summary>
        /// Instantiate does nothing until EpisodeStarted has fired through this subscription and
        /// supplied the level controller.
        /// </summary>
        void OnEnable()
        {
            QuadaLia.Instance.EpisodeStarted += EpisodeStarted;
        }

        void OnDisable()
        {
            QuadaLia.Instance.EpisodeStarted -= EpisodeStarted;
        }

        public void Instantiate()
        {
            // Setup runs once, and only after EpisodeStarted has set the level controller and an
            // episode has been entered. LevelItems must already hold registered buttons, or the
            // loop below throws.
            if (_enabled || _levelController == null || EnteranceScene.CurrentEpisode == 0)
                return;

            _enabled = true;
            _uiController = QuadaLia.Instance.UiController;
            _uiController.PanelOpening += PanelOpening;
            _scrollRect = GetComponent<ScrollRect>();
            _currentLevel = EnteranceScene.CurrentLevel;
            _episode = EnteranceScene.CurrentEpisode;

            // One fixed RGBA colour per episode. ArrangeImageColor and ArrangeTextColor look
            // colours up here, so this must exist before any highlight or recolouring below.
            EpisodeColors = new Dictionary<EpisodeTypes, Color32>
            {
                {EpisodeTypes.Episode1, new Color32(0, 160, 230, 255)},
                {EpisodeTypes.Episode2, new Color32(0, 155, 50, 255)},
                {EpisodeTypes.Episode3, new Color32(255, 30, 30, 255)}
            };

            foreach (var pair in LevelItems)
            {
                // Sorting by LevelIndex puts the buttons in level order, which the [level - 1]
                // lookups rely on.
                SortLevelItems(pair.Value);
            }

            // Every container is hidden, then only the entered episode's container is shown.
            for (int i = 0; i < ScrollContainers.Length; i++)
            {
                ScrollContainers[i].gameObject.SetActive(false);
            }

            CurrentContainer = EnteranceScene.CurrentEpisode - 1;
            var scrollContainer = ScrollContainers[CurrentContainer];
            scrollContainer.gameObject.SetActive(true);
            _scrollRect.content = scrollContainer.RectTransformScrollContainer;

            // Example: if the highest episode is 2 with saved level 5, the total is 20, so in the
            // loop maxEpisode is 1 and the remainder is 5.
            var totalMaxLevel = FindTotalMaxAchivedLevel();
            ArrangeLevelItemsColors();

            foreach (var pair in LevelItems)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    pair.Value[i].ImageSelectedBorder.enabled = false;
                    // With a total of 20, lists whose key has int value below 1 are fully enabled,
                    // the key with value 1 enables its first 5 buttons (20 % 15), and later keys
                    // stay locked. A total of 15 gives maxEpisode 1 and remainder 0, so that key's
                    // list is fully locked.
                    var maxEpisode = (totalMaxLevel / 15);
                    if ((int)pair.Key < maxEpisode)
                    {
                        pair.Value[i].ButtonLevel.interactable = true;
                        continue;
                    }

                    if ((int)pair.Key == maxEpisode)
                    {
                        pair.Value[i].ButtonLevel.interactable = i < (totalMaxLevel % 15);
                        continue;
                    }

                    pair.Value[i].ButtonLevel.interactable = false;
                }
            }

            // Offsets the container by 23 units per level relative to level 9: level 12 gives (12
            // - 9) * 23 = 69, and level 1 gives -184.
            var anchorPoint = (EnteranceScene.CurrentLevel - 9) * 23;
            ScrollContainers[CurrentContainer].transform.localPosition = new Vector3(0, anchorPoint, 250);

            // Setting both highlights here also re-enables the current level's button, even if the
            // unlock loop locked it.
            CurrentEpisodeSelectItem = ScrollContainers[CurrentContainer].EpisodeItems[CurrentContainer];
            CurrentLevelSelectItem = LevelItems[(EpisodeTypes)CurrentContainer][EnteranceScene.CurrentLevel - 1];
            ArrangeEpisodesInteractable();
        }

        void EpisodeStarted()
        {
            // Capturing the controller here is what lets Instantiate proceed and lets level events
            // move the highlight.
            _levelController = QuadaLia.Instance.LevelController;
            _levelController.MaxAchievedLevelChanged += MaxAchievedLevelChanged;
            _levelController.LevelChanged += LevelChanged;
        }

        /// <summary>
        /// This restores the container for _episode, the entered episode until EpisodeChanged sets
        /// another.
        /// </summary>
        void OnLevelWasLoaded(int level)
        {
            if (!_enabled)
                return;

            for (int i = 0; i < ScrollContainers.Length; i++)
            {
                ScrollContainers[i].gameObject.SetActive(false);
            }

            var scrollContainer = ScrollContainers[_episode - 1];
            scrollContainer.gameObject.SetActive(true);
            _scrollRect.content = scrollContainer.RectTransformScrollContainer;

            // Keeps CurrentContainer matching the shown container, which PanelOpening and
            // ScrollEpisodeClick use to hide the right one.
            CurrentContainer = _episode - 1;
        }

        void MaxAchievedLevelChanged(int level)
        {
            // A level of 16 leaves the highlight unchanged. Other levels select index level - 1 in
            // the controller's episode list.
            if (level == 16)
                return;

            CurrentLevelSelectItem = LevelItems[(EpisodeTypes)(_levelController.Episode - 1)][level - 1];
        }

        void LevelChanged(int exLevel, int curLevel)
        {
            _currentLevel = curLevel;
            // Selects within the controller's current episode, not within the container on screen.
            CurrentLevelSelectItem = LevelItems[(EpisodeTypes)(_levelController.Episode - 1)][curLevel - 1];
        }

        public void EpisodeChanged(int episode, int level)
        {
            _currentLevel = level;
            _episode = episode;

            // The episode item is taken from the new episode's own container, at that episode's
            // position.
            CurrentEpisodeSelectItem = ScrollContainers[episode - 1].EpisodeItems[episode - 1];
            CurrentLevelSelectItem = LevelItems[(EpisodeTypes)(episode - 1)][level - 1];
            ArrangeEpisodesInteractable();
        }

        void PanelOpening(Panels panel)
        {
            // On pausing, this brings back the playing episode's container if another was being
            // browsed. It then scrolls to _currentLevel with the same 23-unit offset as
            // Instantiate.
            if (panel == Panels.Pause)
            {
                if (CurrentContainer != _levelController.Episode - 1)
                {
                    ScrollContainers[CurrentContainer].gameObject.SetActive(false);

                    _scrollRect.content = ScrollContainers[_levelController.Episode - 1].RectTransformScrollContainer;
                    ScrollContainers[_levelController.Episode - 1].gameObject.SetActive(true);

                    CurrentContainer = _levelController.Episode - 1;
                    CurrentEpisodeSelectItem = ScrollContainers[CurrentContainer].EpisodeItems[CurrentContainer];
                    ArrangeEpisodesInteractable();
                }

                var anchorPoint = (_currentLevel - 9) * 23;
                ScrollContainers[CurrentContainer].transform.localPosition = new Vector3(0, anchorPoint, 250);
            }
        }

        private int FindTotalMaxAchivedLevel()
        {
            // Example: highest episode 3 with saved level 4 gives (3 - 1) * 15 + 4 = 34.
            var maxEpisode = LevelController.GetMaxAchievedEpisode();
            var saveName = LevelController.GetMaxSaveName(maxEpisode);
            var level = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(saveName);
            return ((maxEpisode - 1) * 15) + level;
        }

        public void ScrollEpisodeClick(Button_PauseCanvas_EpisodeSelect episodeItem)
        {
            ScrollContainers[CurrentContainer].gameObject.SetActive(false);
            // A newly chosen episode always starts at offset -500, not at its current level.
            ScrollContainers[(int)episodeItem.EpisodeType].transform.localPosition = new Vector3(0, -500, 250);

            _scrollRect.content = ScrollContainers[(int)episodeItem.EpisodeType].RectTransformScrollContainer;
            ScrollContainers[(int)episodeItem.EpisodeType].gameObject.SetActive(true);

            CurrentEpisodeSelectItem = ScrollContainers[(int)episodeItem.EpisodeType].EpisodeItems[(int)episodeItem.EpisodeType];
            // CurrentContainer must change before the two calls below, because both read it to
            // pick the container and the level list.
            CurrentContainer = (int)episodeItem.EpisodeType;
            ArrangeEpisodesInteractable();
            ArrangeLevelItemsColors();

            // The null check skips raising the event when no handler is attached.
            if (ScrollEpisodeClicked != null)
                ScrollEpisodeClicked();
        }

        void ArrangeEpisodesInteractable()
        {
            var maxEpisode = LevelController.GetMaxAchievedEpisode();
            var currentContainer = ScrollContainers[CurrentContainer];
            var items = currentContainer.EpisodeItems;
            for (int i = 0; i < items.Count; i++)
            {
                // The shown episode's own item is skipped and keeps whatever state it had.
                if (CurrentContainer == i)
                    continue;

                var button = items[i].GetComponent<Button>();
                // Example: a maximum achieved episode of 2 enables items 0 and 1 and disables item
                // 2.
                button.interactable = (maxEpisode - 1) >= i;
            }
        }
        public void RegisterLevelItem(Button_PauseCanvas_LevelSelect levelItem)
        {
            // The dictionary is created on the first registration.
            if (LevelItems == null)
                LevelItems = new Dictionary<EpisodeTypes, List<Button_PauseCanvas_LevelSelect>>();
            if (!LevelItems.ContainsKey(levelItem.EpisodeType))
            {
                LevelItems.Add(levelItem.EpisodeType, new List<Button_PauseCanvas_LevelSelect> { levelItem });
                return;
            }

            // A second button with the same LevelIndex in the same episode is ignored, so the
            // first one registered stays.
            var temp = LevelItems[levelItem.EpisodeType].Find(level => level.LevelIndex == levelItem.LevelIndex);
            if (temp != null)
                return;

            LevelItems[levelItem.EpisodeType].Add(levelItem);
        }

        public void SortLevelItems(List<Button_PauseCanvas_LevelSelect> levelItems)
        {
            levelItems.Sort(SortLevelItemsByIndex);
        }

        /// <summary>
        /// Orders buttons ascending by LevelIndex; equal indexes compare as 0.
        /// </summary>
        public int SortLevelItemsByIndex(Button_PauseCanvas_LevelSelect x, Button_PauseCanvas_LevelSelect y)
        {
            if (x.LevelIndex > y.LevelIndex)
                return 1;
            if (x.LevelIndex == y.LevelIndex)
                return 0;
            return -1;
        }

        public void ArrangeLevelItemsColors()
        {
            // Only the visible episode's buttons are recoloured. The indexer throws
            // KeyNotFoundException if that episode has no registered buttons.
            foreach (var item in LevelItems[(EpisodeTypes)CurrentContainer])
            {
                ArrangeImageColor(ref item.ImageSelectedBorder, item.EpisodeType);
                ArrangeTextColor(ref item.TextLevel, item.EpisodeType);
            }
        }

        void ArrangeImageColor(ref Image image, EpisodeTypes episodeType)
        {
            image.color = EpisodeColors[episodeType];
        }

        void ArrangeTextColor(ref Text text, EpisodeTypes episodeType)
        {
            text.color = EpisodeColors[episodeType];
        }
    }
}
