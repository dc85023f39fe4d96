/*
 * Runs a horizontally scrolling costume carousel. InitializeCostumes spawns one CostumeItem per
 * costume under the scroll content, and Initialize lays them out in a row centred on zero and
 * centres the current costume. Update then tracks touches, snaps the content to a slot once it
 * slows, and detects which item sits in the middle. Each time the middle item changes,
 * CostumeOnMiddleChanged moves the skeleton animation to that item and rewrites the name, price,
 * status and action button. The button reports Use or Buy through the static ActionOccurred event,
 * and the two unlock methods handle costumes gated by level.
 */
using System;
using System.Collections.Generic;
using Assets.Dranolio.PanLog;
using Assets.Dranolio.PanObjectPool;
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Managers.Wardrobe
{
	public class WardrobeManager : MonoBehaviour
	{
		/// <summary>
		/// Raised by OnActionButtonClicked with the centred item and the chosen action. Because it
		/// is static, subscribers need no reference to this component.
		/// </summary>
		public static event Action<CostumeItem, WardrobeActionTypes> ActionOccurred;
		private readonly List<CostumeItem> _costumeItems = new List<CostumeItem>();
		private readonly PanLog _log = new PanLog("WardrobeManager", DebugLevels.Log);
		/// <summary>
		/// Horizontal spacing between item slots in local units. Item positions, content size, snap
		/// targets and the centred-item calculation all scale by it.
		/// </summary>
		public int CostumeItemWidth = 155;
		public CostumeItem CenteredCostumeItem
		{
			get
			{
				return _centeredCostumeItem;
			}
			set
			{
				// Stops the previous item's skeleton animation before starting the new one, so
				// only the latest item set here animates. The new value must not be null.
				if (_centeredCostumeItem != null)
				{
					_centeredCostumeItem.StopSkeletonAnimation();
				}
				_centeredCostumeItem = value;
				_centeredCostumeItem.PlaySkeletonAnimation();
			}
		}
		/// <summary>
		/// Vertical local position that Initialize gives to every item.
		/// </summary>
		public int OffsetY;
		public Canvas WardrobeCanvas;
		
		public Transform CostumePrefab;

		public Text CostumeNameText;
		public Text CostumePriceText;
		public Text CostumeActionText;
		public Text CostumeStatusText;
		public Transform ActionButton;
		public Color ActionButtonBuyColor;
		public Color ActionButtonUseColor;
		public Image BananaImage;

		public ScrollRect ScrollRect;
		public RectTransform ContentRectTransform;
		public BoxCollider2D BoxCollider2D;

		private CostumeItem _centeredCostumeItem;
		private Dictionary<CostumeTypes, Costume> _costumes;
		private List<Costume> _costumesWithLevelRequirements;
		/// <summary>
		/// _drag is true while at least one touch is down. _tween is true from the start of a snap
		/// or click tween until the next touch calls StopTween, not just while the tween runs. This
		/// keeps Update from restarting the snap every frame.
		/// </summary>
		private bool _drag;
		private bool _tween;

		/// <summary>
		/// List index, not Order, of the item last reported as centred. It starts at 0.
		/// </summary>
		private int _orderOfCenteredItem;

		private UIController _uiController;

		private void Update()
		{
			// Any touch counts as a drag and cancels a running tween. Lifting every finger ends
			// the drag.
			if (Input.touchCount > 0)
			{
				StartDrag();
			}
			else if (Input.touchCount == 0)
			{
				StopDrag();
			}

			// The snap starts once no finger is down and the ScrollRect's horizontal inertia is
			// below 400 units per second. Until then the scroll view moves freely.
			if (!_tween && !_drag)
			{
				if (Mathf.Abs(ScrollRect.velocity.x) < 400)
				{
					StartTween();
				}
			}

			// The labels and animation are rebuilt only when a different list index reaches the
			// middle, which can happen in the middle of a drag.
			int orderOfItem = GetOrderOfCenteredItem();
			if (_orderOfCenteredItem != orderOfItem)
			{
				_orderOfCenteredItem = orderOfItem;
				CostumeOnMiddleChanged(_costumeItems[_orderOfCenteredItem]);
			}
		}

		/// <summary>
		/// A target equal to default(CostumeTypes) means the costume currently worn. Because of
		/// this, the enum's default member cannot be targeted directly.
		/// </summary>
		public void Show(bool centerToCostume, CostumeTypes targetCostume = default(CostumeTypes))
		{
			_uiController = QuadaLia.Instance.UiController;
			_uiController.FirePanelOpening(Panels.Wardrobe);
			QuadaLia.Instance.WardrobeController.Initialize();
			WardrobeCanvas.gameObject.SetActive(true);
			if (centerToCostume)
			{
				if (targetCostume == default(CostumeTypes))
				{
					targetCostume = QuadaLia.Instance.WardrobeController.CurrentCostume;
				}
				QuadaLia.Instance.WardrobeController.WardrobeManager.CenterToCostume(targetCostume);
			}
			// Stores the highest level reached at the time the wardrobe opens.
			// CheckForUnlockedCostumes reads this key and skips its popup for that level.
			ObscuredPrefs.SetInt("WardropeOpened", QuadaLia.Instance.MaxAchievedLevel);
			_uiController.FirePanelOpened(Panels.Wardrobe);
		}

		public void Hide()
		{
			_uiController.FirePanelClosing(Panels.Wardrobe);
			WardrobeCanvas.gameObject.SetActive(false);
			_uiController.FirePanelClosed(Panels.Wardrobe);
			_uiController.HideBackgroundBlocker(PopupTarget.OverGui, true);
		}

		public void OnStoreButtonClicked()
		{
			Hide();
			_uiController.StoreManager.Show();
		}

		/// <summary>
		/// Costumes still above the highest reached level are kept for the unlock checks. A costume
		/// counts as bought if it is in boughtCostumes or if it has a positive level requirement
		/// that is already reached. Items are appended in the dictionary's enumeration order, which
		/// becomes their left-to-right order.
		/// </summary>
		public void InitializeCostumes(Dictionary<CostumeTypes, Costume> costumes,
			List<CostumeTypes> boughtCostumes)
		{
			_costumes = costumes;
			_costumesWithLevelRequirements = new List<Costume>();
			foreach (Costume costume in costumes.Values)
			{
				costume.IsAvailable = true;
				if (!costume.IsAvailable)
				{
					continue;
				}

				if (costume.LevelRequirement > QuadaLia.Instance.MaxAchievedLevel)
				{
					_costumesWithLevelRequirements.Add(costume);
				}
				
				bool isBought = boughtCostumes.Contains(costume.CostumeType);
				if (!isBought && costume.LevelRequirement > 0 &&
					costume.LevelRequirement <= QuadaLia.Instance.MaxAchievedLevel)
				{
					isBought = true;
				}

				CostumeItem instance =
					CostumePrefab.Spawn(ContentRectTransform).GetComponent<CostumeItem>();
				instance.Initialize(costume, isBought);
				_costumeItems.Add(instance);
			}
		}

		/// <summary>
		/// Needs the items from InitializeCostumes. An even count is bumped to odd before the first
		/// Order is computed. For example, 3 items get Orders -1, 0, 1, and 4 items get -2, -1, 0,
		/// 1. Each item sits at x = Order * CostumeItemWidth, so a content x of -Order * width puts
		/// that item in the middle.
		/// </summary>
		public void Initialize()
		{
			int itemCount = _costumeItems.Count;
			if (itemCount % 2 == 0)
			{
				itemCount += 1;
			}

			int order = -(itemCount - 1) / 2;

			for (int i = 0; i < _costumeItems.Count; i++)
			{
				_costumeItems[i].transform.localPosition = new Vector3(CostumeItemWidth * order, OffsetY, -80);
				CostumeItem costumeItem = _costumeItems[i].GetComponent<CostumeItem>();
				costumeItem.Order = order;
				order += 1;
			}

			// The content and its collider are sized to exactly one slot per item.
			ContentRectTransform.sizeDelta = new Vector2(_costumeItems.Count * CostumeItemWidth,
				ContentRectTransform.rect.height);
			BoxCollider2D.size = new Vector2(_costumeItems.Count * CostumeItemWidth,
				ContentRectTransform.rect.height);
			CenterToCostume(QuadaLia.Instance.WardrobeController.CurrentCostume);
		}

		/// <summary>
		/// Acts only on pending costumes whose requirement equals the current highest reached
		/// level. The PlayerPrefs key of the type name plus "Unlocked" makes each unlock run once:
		/// the item is marked bought, the labels show it through OnCostumeBought, and the
		/// controller records the purchase.
		/// </summary>
		public void UnlockCostumeWithLevelRequirement()
		{
			if (_costumesWithLevelRequirements == null)
			{
				return;
			}
			foreach (Costume costume in _costumesWithLevelRequirements)
			{
				if (_uiController == null)
				{
					_uiController = QuadaLia.Instance.UiController;
				}
				if (costume.LevelRequirement != QuadaLia.Instance.MaxAchievedLevel)
				{
					continue;
				}
				CostumeTypes costumeType = costume.CostumeType;
				foreach (CostumeItem costumeItem in _costumeItems)
				{
					if (costumeItem.Costume.CostumeType == costumeType)
					{
						if (!PlayerPrefs.HasKey(costumeType + "Unlocked"))
						{
							PlayerPrefs.SetInt(costumeType + "Unlocked", 1);
							OnCostumeBought(costumeItem);
							QuadaLia.Instance.WardrobeController.AddBoughtCostume(costumeType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the unlock popup for a pending costume whose requirement equals the current
		/// highest level, unless the stored "WardropeOpened" level has already reached it. The key
		/// is written before the popup, so a second costume with the same requirement is skipped
		/// and at most one popup appears per level.
		/// </summary>
		public void CheckForUnlockedCostumes()
		{
			if (_costumesWithLevelRequirements == null)
			{
				return;
			}
			foreach (Costume costume in _costumesWithLevelRequirements)
			{
				if (_uiController == null)
				{
					_uiController = QuadaLia.Instance.UiController;
				}
				if (costume.LevelRequirement != QuadaLia.Instance.MaxAchievedLevel ||
					ObscuredPrefs.GetInt("WardropeOpened", 0) >= QuadaLia.Instance.MaxAchievedLevel)
				{
					continue;
				}
				ObscuredPrefs.SetInt("WardropeOpened", QuadaLia.Instance.MaxAchievedLevel);
				CostumeTypes costumeType = costume.CostumeType;
				foreach (CostumeItem costumeItem in _costumeItems)
				{
					if (costumeItem.Costume.CostumeType == costumeType)
					{
						// The popup is shown far off-screen for a moment so that Initialize can
						// set its skeleton while the object is active. It is then put back and
						// hidden until OpenQuadaLiaPopUp shows it.
						Vector3 hidePosition = QuadaLia.Instance.UiController.CostumeUnlockedPopup.localPosition;
						_uiController.CostumeUnlockedPopup.localPosition = Vector3.one*-1000f;

						_uiController.CostumeUnlockedPopup.gameObject.SetActive(true);

						Window_Popup_CostumeUnlocked window =
							QuadaLia.Instance.UiController.CostumeUnlockedPopup.GetComponent<Window_Popup_CostumeUnlocked>();
						window.Initialize(costumeType);
						_uiController.CostumeUnlockedPopup.localPosition = hidePosition;
						_uiController.CostumeUnlockedPopup.gameObject.SetActive(false);
						window.Description.text = string.Format(Loc.CONGRATZ_YOU_HAVE_UNLOCKED_COSTUME,
							Loc.Get(costumeType.ToString()));

						QuadaLia.Instance.UiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.CostumeUnlockedPopup, null, false);
					}
				}
			}
		}

		/// <summary>
		/// Returns a list index, not an Order. Content x divided by the width is -Order of the
		/// middle item. Adding (count-1)/2 in integer division and mirroring with count-1-n gives
		/// the index, which is then clamped. For example, with 3 items and x = -155: round(-1 + 1)
		/// = 0, then 3 - 0 - 1 = 2, the item with Order 1.
		/// </summary>
		private int GetOrderOfCenteredItem()
		{
			float position = ContentRectTransform.localPosition.x;
			int count = _costumeItems.Count;
			int orderOfItem = (int) Math.Round((position/CostumeItemWidth + ((count - 1)/2)));
			orderOfItem = count - orderOfItem - 1;
			if (orderOfItem < 0)
			{
				orderOfItem = 0;
			}
			else if (orderOfItem > count - 1)
			{
				orderOfItem = count - 1;
			}
			return orderOfItem;
		}

		private void StartDrag()
		{
			if (_drag)
			{
				return;
			}

			StopTween();
			_drag = true;
		}

		private void StopDrag()
		{
			if (!_drag)
			{
				return;
			}
			_drag = false;
		}

		private void StartTween()
		{
			_tween = true;

			// Adding Count before the int cast and subtracting it afterwards turns truncation into
			// a floor for positions down to -Count widths. For example, x = -200 with width 155
			// gives -1.29, which floors to -2. A rightward velocity then adds one, so the snap
			// goes toward the direction of motion.
			int position = (int) (ContentRectTransform.localPosition.x/CostumeItemWidth + _costumeItems.Count);
			position -= _costumeItems.Count;

			if (ScrollRect.velocity.x > 0)
			{
				position += 1;
			}

			// The target is clamped to the content positions that centre the first and last items,
			// Count/2 and -(Count-1)/2 using integer division, as Initialize orders them.
			if (position > _costumeItems.Count/2)
			{
				position = _costumeItems.Count/2;
			}
			else if (position < (_costumeItems.Count - 1)/-2)
			{
				position = (_costumeItems.Count - 1)/-2;
			}

			// Zeroing the velocity stops ScrollRect inertia from fighting the 0.8 s ease-out
			// tween.
			ScrollRect.velocity = Vector2.zero;
			LeanTween.moveLocalX(ContentRectTransform.gameObject, position*CostumeItemWidth, .8f).setEase(LeanTweenType.easeOutQuart);
		}

		private void StopTween()
		{
			if (!_tween)
			{
				return;
			}
			_tween = false;
			LeanTween.cancel(ContentRectTransform.gameObject);
		}

		/// <summary>
		/// Moves the content to -Order * width, which centres the clicked item, and replaces any
		/// running tween. Setting _tween keeps Update's snap from starting until the next touch.
		/// </summary>
		public void OnCostumeClicked(CostumeItem costumeItem)
		{
			_tween = true;
			LeanTween.cancel(ContentRectTransform.gameObject);
			LeanTween.moveLocalX(ContentRectTransform.gameObject, costumeItem.Order*-CostumeItemWidth, .8f).setEase(LeanTweenType.easeOutQuart);
		}

		/// <summary>
		/// The given item becomes CenteredCostumeItem and its details are shown, even if a
		/// different item is in the middle.
		/// </summary>
		public void OnCostumeBought(CostumeItem costumeItem)
		{
			costumeItem.IsBought = true;
			CostumeOnMiddleChanged(costumeItem);
		}

		public void OnCostumeUsed(CostumeItem costumeItem)
		{
			CostumeOnMiddleChanged(costumeItem);
		}

		/// <summary>
		/// Returns the index of the first item of that type, or -1 if there is none.
		/// </summary>
		private int FindIndexOfCostume(CostumeTypes costumeTypes)
		{
			for (int i = 0; i < _costumeItems.Count; i++)
			{
				if (_costumeItems[i].Costume.CostumeType == costumeTypes)
				{
					return i;
				}
			}
			return -1;
		}

		public void OnActionButtonClicked()
		{
			// The action depends on IsBought alone.
			WardrobeActionTypes actionType;
			if (CenteredCostumeItem.IsBought)
			{
				actionType = WardrobeActionTypes.Use;
			}
			else
			{
				actionType = WardrobeActionTypes.Buy;
			}
			if (ActionOccurred != null)
			{
				ActionOccurred.Invoke(CenteredCostumeItem, actionType);
			}
		}

		/// <summary>
		/// Cases are checked in order: the COMINGSOON placeholder, the costume currently worn, an
		/// unreached level requirement, and then an available costume. The first three hide the
		/// action button and show a status line instead.
		/// </summary>
		private void CostumeOnMiddleChanged(CostumeItem costumeItem)
		{
			CenteredCostumeItem = costumeItem;
			CostumeNameText.text = Loc.Get(costumeItem.Costume.CostumeType.ToString());
			CostumePriceText.text = costumeItem.Costume.Price.ToString();

			if (costumeItem.Costume.CostumeType == CostumeTypes.COMINGSOON)
			{
				ActionButton.gameObject.SetActive(false);
				CostumeStatusText.gameObject.SetActive(true);
				CostumeStatusText.text = Loc.MORE_COSTUMES_ARE_COMING_SOON;
			}
			else if (_centeredCostumeItem.Costume.CostumeType == QuadaLia.Instance.WardrobeController.CurrentCostume)
			{
				ActionButton.gameObject.SetActive(false);
				CostumeStatusText.gameObject.SetActive(true);
				CostumeStatusText.text = Loc.CURRENT_COSTUME;
			}
			else if (_centeredCostumeItem.Costume.LevelRequirement > 0 &&
				QuadaLia.Instance.MaxAchievedLevel < _centeredCostumeItem.Costume.LevelRequirement)
			{
				ActionButton.gameObject.SetActive(false);
				CostumeStatusText.gameObject.SetActive(true);
				// Levels are counted in fifteens here. A requirement of 31 gives floor(31/15) = 2
				// with remainder 1, so the text names Episode_2. A requirement of 35 gives
				// remainder 5, so BEAT_LEVEL_TO_UNLOCK receives 4 and Episode_3.
				EpisodeTypes episodeType =
					(EpisodeTypes) Mathf.FloorToInt(_centeredCostumeItem.Costume.LevelRequirement/15f);
				if (_centeredCostumeItem.Costume.LevelRequirement%15 == 1 ||
					_centeredCostumeItem.Costume.LevelRequirement%15 == 0)
				{
					CostumeStatusText.text = string.Format(Loc.BEAT_TO_UNLOCK, Loc.Get("Episode_" + (int) episodeType));
				}
				else
				{
					CostumeStatusText.text = string.Format(Loc.BEAT_LEVEL_TO_UNLOCK,
						_centeredCostumeItem.Costume.LevelRequirement%15 - 1, Loc.Get("Episode_" + ((int) episodeType + 1)));
				}
			}
			else
			{
				ActionButton.gameObject.SetActive(true);
				CostumeStatusText.gameObject.SetActive(false);
				// Use applies to a bought item, to WardrobeStandard, or to a costume whose
				// positive requirement is reached. The Use look hides the price and banana icon,
				// while Buy shows them beside left-aligned text.
				if (_centeredCostumeItem.IsBought ||
					_centeredCostumeItem.Costume.CostumeType == CostumeTypes.WardrobeStandard ||
					_centeredCostumeItem.Costume.LevelRequirement > 0 &&
					_centeredCostumeItem.Costume.LevelRequirement <= QuadaLia.Instance.MaxAchievedLevel)
				{
					CostumeActionText.text = Loc.USE;
					CostumePriceText.enabled = false;
					BananaImage.enabled = false;
					CostumeActionText.alignment = TextAnchor.MiddleCenter;
					ActionButton.GetComponent<Image>().color = ActionButtonUseColor;
				}
				else
				{
					CostumeActionText.text = Loc.Store_Buy;
					CostumePriceText.enabled = true;
					BananaImage.enabled = true;
					CostumeActionText.alignment = TextAnchor.MiddleLeft;
					ActionButton.GetComponent<Image>().color = ActionButtonBuyColor;
				}
			}
		}

		/// <summary>
		/// Updates the labels first, then jumps the content without a tween. For example, with 5
		/// items and width 155, index 4 becomes Order 2 and content x = -310.
		/// </summary>
		public void CenterToCostume(CostumeTypes costumeType)
		{
			int targetIndex = FindIndexOfCostume(costumeType);
			CostumeOnMiddleChanged(_costumeItems[targetIndex]);
			// This converts the list index into an Order, offset by Count/2 as in Initialize. An
			// unknown costume gives an index of -1, and the list lookup above throws.
			targetIndex -= _costumeItems.Count/2;
			ContentRectTransform.localPosition = new Vector3(-targetIndex * CostumeItemWidth,
				ContentRectTransform.localPosition.y, ContentRectTransform.localPosition.z);
			// Clears leftover inertia so the content does not drift off the item that was just
			// centred.
			ScrollRect.velocity = Vector2.zero;
		}
	}
}
