/*
 * Shows the episode list of the level selector and expands the chosen episode into a column of
 * pooled level items. Selecting an episode first collapses the active one, then tweens a height
 * value through ExpandScrollHeight, which spawns or recycles level items to match that height and
 * scrolls the view. Level selection only works on items that are spawned at that moment. Selection
 * changes are announced through the static events, and CenterOnItem scrolls so that an item lines
 * up with TargetTransform.
 */
using System;
using System.Collections.Generic;
using Assets.Dranolio.PanLog;
using Assets.Dranolio.PanObjectPool;
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.LevelSelector
{
    public class LevelSelectorManager : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Layout sizes in UI units: each spawned level adds LevelItemHeight below an episode
        /// header of EpisodeItemHeight.
        /// </summary>
        public const int LevelItemHeight = 115;
        public const float EpisodeItemHeight = 85;

        #endregion

        #region Events

        public static event Action<EpisodeTypes, int> ChosenLevelIsChanged;
        public static event Action<EpisodeTypes> ChosenEpisodeIsChanged;
        public static event Action<EpisodeTypes> CurrentEpisodeIsSelected;

        #endregion

        #region Public Fields

        public Transform EpisodeContainer;
        public Transform LevelPrefab;
        public RectTransform TargetTransform;

        #endregion

        #region Private Fields

        private readonly PanLog _log = new PanLog("LevelSelectorManager", DebugLevels.Log);
        private readonly List<EpisodeItem> _episodes = new List<EpisodeItem>();
        /// <summary>
        /// Holds only the active episode's level items, pushed in level order. The top of the stack
        /// is the highest spawned level, so recycling removes rows from the end of the column.
        /// </summary>
        private readonly Stack<LevelItem> _levels = new Stack<LevelItem>();

        private ScrollRect _scroll;
        private RectTransform _rectTransform;
        private EpisodeItem _activeEpisodeItem;
        public LevelItem ActiveLevelItem;
        /// <summary>
        /// The running scroll tween, if any; its own completion callback clears it.
        /// </summary>
        LTDescr _scrollTween;

        #endregion

        #region Public Properties

        public int CurrentLevel
        {
            // -1 means no level is selected, which is also the case right after an episode is
            // deactivated.
            get { return ActiveLevelItem == null ? -1 : ActiveLevelItem.Level; }
        }

        public EpisodeTypes CurrentEpisode
        {
            get { return _activeEpisodeItem == null ? EpisodeTypes.None : _activeEpisodeItem.EpisodeType; }
        }

        #endregion

        #region Unity Events

        public void Awake()
        {
            _scroll = GetComponent<ScrollRect>();
            _rectTransform = GetComponent<RectTransform>();
        }

        #endregion

        #region Public Methods

        public void RegisterEpisodeItem(EpisodeItem episodeItem)
        {
            _episodes.Add(episodeItem);
        }

        /// <summary>
        /// Only finds levels of the active episode that are spawned at that moment; otherwise
        /// nothing happens.
        /// </summary>
        public void ScrollToLevel(int level, float duration = 0.2f)
        {
            foreach (var levelItem in _levels)
            {
                if (levelItem.Level == level)
                {
                    ScrollToLevel(levelItem, duration);
                    break;
                }
            }
        }

        public void ScrollToLevel(LevelItem levelItem, float duration = 0.2f)
        {
            if(levelItem == null) return;
            CenterOnItem(levelItem.GetComponent<RectTransform>(), duration);
        }


        private void CenterOnItem(RectTransform target, float duration = .3f)
        {
            // Both points are the centres of their rects in this scroll view's local space, so
            // their difference is how far the content must move.
            Vector3 itemCenterPositionInScroll = GetWorldPointInWidget(_rectTransform, GetWidgetWorldPoint(target));
            Vector3 targetPositionInScroll = GetWorldPointInWidget(_rectTransform, GetWidgetWorldPoint(TargetTransform));
            Vector3 differenceVector = targetPositionInScroll - itemCenterPositionInScroll;
            differenceVector.z = 0f;

            if (!_scroll.horizontal) differenceVector.x = 0f;
            if (!_scroll.vertical) differenceVector.y = 0f;

            // Turns the pixel offset into normalized scroll units by dividing by the scrollable
            // range. For example, content 1000 high in a 400 high viewport gives a range of 600,
            // so an offset of 120 changes normalizedPosition.y by 0.2.
            Vector2 normalizedDifference = new Vector2(
                differenceVector.x / (_scroll.content.rect.size.x - _rectTransform.rect.size.x),
                differenceVector.y / (_scroll.content.rect.size.y - _rectTransform.rect.size.y));
            Vector2 newNormalizedPosition = _scroll.normalizedPosition - normalizedDifference;
            // For Elastic and Clamped movement the target is kept inside 0..1; Unrestricted views
            // keep the raw value.
            if (_scroll.movementType != ScrollRect.MovementType.Unrestricted)
            {
                newNormalizedPosition.x = Mathf.Clamp01(newNormalizedPosition.x);
                newNormalizedPosition.y = Mathf.Clamp01(newNormalizedPosition.y);
            }

            // A zero duration jumps straight to the target and leaves any running tween alone.
            if (duration < float.Epsilon)
            {
                SetNormalizedPosition(newNormalizedPosition);
            }
            else
            {
                //If there is currently a tween then just modify the ending point the tween
                if (_scrollTween != null)
                {
                    _scrollTween.to = newNormalizedPosition;
                }
                else
                {
                    // Animates from the current position. The completion callback clears the
                    // field, so the next call starts a fresh tween.
                    _scrollTween = LeanTween.value(gameObject, SetNormalizedPosition, _scroll.normalizedPosition, newNormalizedPosition, duration)
                        .setEase(LeanTweenType.linear)
                        .setOnComplete(() => { _scrollTween = null; });
                }
            }
        }

        public void SetNormalizedPosition(Vector2 value)
        {
            _scroll.normalizedPosition = value;
        }

        /// <summary>
        /// Returns the world position of the rect's centre whatever its pivot. With pivot (0, 1)
        /// and size 100x40, the offset from the local position is (50, -20).
        /// </summary>
        private Vector3 GetWidgetWorldPoint(RectTransform target)
        {
            //pivot position + item size has to be included
            Vector3 pivotOffset = new Vector3(
                (0.5f - target.pivot.x) * target.rect.size.x,
                (0.5f - target.pivot.y) * target.rect.size.y,
                0f);
            Vector3 localPosition = target.localPosition + pivotOffset;
            return target.parent.TransformPoint(localPosition);
        }

        private Vector3 GetWorldPointInWidget(RectTransform target, Vector3 worldPoint)
        {
            return target.InverseTransformPoint(worldPoint);
        }

        /// <summary>
        /// If another episode, or none, is active, the level is selected only after that episode's
        /// expand animation ends, because its level items are spawned during that animation.
        /// animationDuration is used only in that case.
        /// </summary>
        public void SelectLevelOfEpisode(int level, EpisodeTypes episodeType, float animationDuration, bool fireEvent = true, bool scroll = false)
        {
            if (_activeEpisodeItem == null || episodeType != _activeEpisodeItem.EpisodeType)
            {
                SelectEpisode(episodeType, animationDuration, fireEvent, () =>
                {
                    SelectLevel(level, fireEvent);
                });
            }
            else
            {
                SelectLevel(level, fireEvent);
            }
        }

        /// <summary>
        /// Deselects the previous item before marking the new one, so only one border is
        /// highlighted. The event carries the active episode and this item's level.
        /// </summary>
        public void SelectLevel(LevelItem levelItem, bool fireEvent = true, Action onComplete = null)
        {
            if (ActiveLevelItem != null) ActiveLevelItem.IsSelected = false;
            levelItem.IsSelected = true;
            ActiveLevelItem = levelItem;

            if (fireEvent && ChosenLevelIsChanged != null) ChosenLevelIsChanged(CurrentEpisode, CurrentLevel);
            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// If no spawned item has this level, nothing is selected, no event fires and onComplete is
        /// not invoked.
        /// </summary>
        public void SelectLevel(int level, bool fireEvent = true, Action onComplete = null)
        {
            foreach (var item in _levels)
            {
                if (item.Level == level)
                {
                    SelectLevel(item, fireEvent, onComplete);
                    break;
                }
            }
        }

        /// <summary>
        /// Reselecting the active episode only raises CurrentEpisodeIsSelected and does not invoke
        /// onComplete. Otherwise the old episode collapses in a quarter of the duration and the new
        /// one expands in the other three quarters: 0.4 gives 0.1 and 0.3.
        /// </summary>
        public void SelectEpisode(EpisodeItem targetEpisodeItem, float animationDuration = 0.4f, bool fireEvent = true, Action onComplete = null)
        {
            _log.Write("Select : " + targetEpisodeItem.EpisodeType, string.Empty);

            if (_activeEpisodeItem == targetEpisodeItem)
            {
                if (CurrentEpisodeIsSelected != null) CurrentEpisodeIsSelected(targetEpisodeItem.EpisodeType);
                return;
            }
            if (_activeEpisodeItem == null)
            {
                ActivateEpisode(targetEpisodeItem, animationDuration, fireEvent, onComplete);
            }
            else
            {
                DeselectEpisode(_activeEpisodeItem, animationDuration * 0.25f, () =>
                {
                    ActivateEpisode(targetEpisodeItem, animationDuration * .75f, fireEvent, onComplete);
                });
            }
        }

        /// <summary>
        /// When no registered episode has this type, onComplete still runs at once, with no
        /// animation or event.
        /// </summary>
        public void SelectEpisode(EpisodeTypes targetEpisodeType, float animationDuration = 0.4f, bool fireEvent = true, Action onComplete = null)
        {
            if (_activeEpisodeItem != null && _activeEpisodeItem.EpisodeType == targetEpisodeType)
            {
                if (CurrentEpisodeIsSelected != null) CurrentEpisodeIsSelected(targetEpisodeType);
                return;
            }
            else
            {
                foreach (var episode in _episodes)
                {
                    if (episode.EpisodeType == targetEpisodeType)
                    {
                        // onComplete runs once the episode's levels are there.
                        SelectEpisode(episode, animationDuration, fireEvent, onComplete);
                        return;
                    }
                }
            }

            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Marks the episode active before the tween starts, because ExpandScrollHeight reads
        /// _activeEpisodeItem on every step. The height tweens from EpisodeItemHeight to
        /// LevelItemHeight times LevelCount; with 10 levels that is 85 to 1150.
        /// </summary>
        private void ActivateEpisode(EpisodeItem targetEpisodeItem, float animationDuration = 0.3f, bool fireEvent = true, Action onComplete = null)
        {
            _log.Write("Activate : " + targetEpisodeItem.EpisodeType, string.Empty);

            _activeEpisodeItem = targetEpisodeItem;
            _activeEpisodeItem.IsSelected = true;
            if (fireEvent && ChosenEpisodeIsChanged != null) ChosenEpisodeIsChanged(targetEpisodeItem.EpisodeType);

            if (targetEpisodeItem.LevelCount > 0)
            {
                LeanTween.value(gameObject, ExpandScrollHeight, EpisodeItemHeight, LevelItemHeight * targetEpisodeItem.LevelCount, animationDuration)
                    .setEase(LeanTweenType.linear)
                    .setOnComplete(() =>
                    {
                        if (onComplete != null) onComplete();
                    });
            }
            else if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Ignores any episode that is not the active one. The collapse tween ends at
        /// EpisodeItemHeight, and floor(85 / 115) is 0, so every level item is recycled before
        /// DeactivateEpisode runs.
        /// </summary>
        public void DeselectEpisode(EpisodeItem targetEpisodeItem, float animationDuration = 0.3f, Action onComplete = null)
        {
            if (_activeEpisodeItem == null || _activeEpisodeItem != targetEpisodeItem) return;

            if (targetEpisodeItem.LevelCount > 0)
            {
                LeanTween.value(gameObject, ExpandScrollHeight, LevelItemHeight * targetEpisodeItem.LevelCount, EpisodeItemHeight, animationDuration)
                    .setEase(LeanTweenType.linear)
                    .setOnComplete(() =>
                    {
                        DeactivateEpisode(onComplete);
                    });
            }
            else
            {
                DeactivateEpisode(onComplete);
            }
        }

        public void DeactivateEpisode(Action onComplete = null)
        {
            // The collapse tween's last step leaves the height at 85 + 85 = 170, so it is reset
            // here to the plain header height.
            _activeEpisodeItem.LayoutElement.preferredHeight = EpisodeItemHeight;
            _activeEpisodeItem.IsSelected = false;
            _activeEpisodeItem = null;
            // The selected level's item has been recycled with the episode's other levels.
            ActiveLevelItem = null;
            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Called with every tween value, with the header height added on top. The item count is
        /// the number of whole level rows that fit: a value of 240 gives 2 items and a preferred
        /// height of 325.
        /// </summary>
        public void ExpandScrollHeight(float value)
        {
            var levelItemCount = Mathf.Max(Mathf.FloorToInt(value/LevelItemHeight), 0);
            _activeEpisodeItem.LayoutElement.preferredHeight = Mathf.Abs(value) + EpisodeItemHeight;
            var lastLevel = 0;
            // A level is picked for auto-selection only in the furthest reached episode:
            // MaxAchievedLevel modulo 15, with 0 mapped to 15, so 17 gives 2 and 30 gives 15. In
            // other episodes lastLevel stays 0, and no item is selected or scrolled to.
            if (_activeEpisodeItem.EpisodeType == QuadaLia.Instance.MaxAchievedEpisode)
            {
                lastLevel = QuadaLia.Instance.MaxAchievedLevel%15;
                if (lastLevel == 0) lastLevel = 15;
            }

            while (_levels.Count < levelItemCount)
            {
                // Item n sits n-1 rows below the header: the third item, spawned when the count is
                // 2, is placed at y = -(2 * 115) - 85 = -315.
                var li = SpawnLevelItem(_activeEpisodeItem, _levels.Count + 1, new Vector3(0, _levels.Count * LevelItemHeight * -1 - EpisodeItemHeight, 0));
                // scroll to the last level
                if (li.Level < lastLevel) ScrollToLevel(li, 0);
                else if (li.Level == lastLevel)
                {
                    // An existing selection is kept; otherwise the level is selected silently,
                    // without ChosenLevelIsChanged. Every item up to this one triggers an instant
                    // scroll, so the last scroll lands on this level.
                    if (ActiveLevelItem == null) SelectLevel(li, false);
                    ScrollToLevel(li, 0);
                }

            }
            // recycle elements
            while (_levels.Count > levelItemCount) RecycleLevelItem();
        }

        /// <summary>
        /// Only updates items already spawned for the current episode. Items spawned later take
        /// their lock state from LevelItem.Initialize.
        /// </summary>
        public void UnlockLevel(int level, EpisodeTypes episodeType)
        {
            _log.Write("Unlock level " + level, string.Empty);
            if (episodeType != CurrentEpisode) return;
            foreach (var levelItem in _levels)
            {
                if (levelItem.Level == level)
                {
                    levelItem.IsUnlocked = true;
                    break;
                }
            }
        }

        public void UnlockEpisode(EpisodeTypes episodeType)
        {
            _log.Write("Unlock episode " + episodeType, string.Empty);
            foreach (var episodeItem in _episodes)
            {
                if (episodeItem.EpisodeType == episodeType)
                {
                    episodeItem.IsUnlocked = true;
                    break;
                }
            }
        }

        #endregion

        #region Private & Protected Methods

        private LevelItem SpawnLevelItem(EpisodeItem episodeItem, int level, Vector3 position)
        {
            // Every spawned instance is reinitialized, so a reused item gets this episode's level,
            // colours and lock state.
            var levelItemObj = LevelPrefab.Spawn(episodeItem.LevelContainer, position);
            var levelItem = levelItemObj.GetComponent<LevelItem>();
            levelItem.Initialize(episodeItem, level);
            _levels.Push(levelItem);
            return levelItem;
        }

        private void RecycleLevelItem()
        {
            // Pops the highest level first, matching how the rows shrink from the bottom.
            if (_levels.Count <= 0) return;
            _levels.Pop().transform.Recycle();
        }

        #endregion
    }
}
