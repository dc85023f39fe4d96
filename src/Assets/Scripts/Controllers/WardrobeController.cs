/*
 * Tracks which costumes the player owns and which one is worn, and applies the worn one to the
 * character's Spine skeleton. Both are kept in ObscuredPrefs. Once the game data files are loaded,
 * the owned list is read from a "|"-separated string, NORMAL is added if it is missing, and the
 * list goes to WardrobeManager with the costume dictionary. Initialize can be held back until the
 * data is loaded. It restores the worn costume and listens for WardrobeManager actions: a buy
 * spends bananas and records the costume, and a wear changes CurrentCostume. ChangeCostume turns a
 * costume type into a skin name.
 */
using System;
using System.Collections.Generic;
using Assets.Dranolio.PanLog;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers.GameData;
using Assets.Scripts.Managers.Wardrobe;
using Assets.Scripts.Models;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
	public class WardrobeController : MonoBehaviour
	{
		/// <summary>
		/// Raised by BuyCostume with the type just bought; CurrentCostume itself is not changed
		/// there.
		/// </summary>
		public static event Action<CostumeTypes> ActiveCostumeChanged;
		public WardrobeManager WardrobeManager;

		/// <summary>
		/// Owned costume types, stored under BCostumes and rewritten in full on every purchase.
		/// </summary>
		private List<CostumeTypes> _boughtCostumes;
		private Dictionary<CostumeTypes, Costume> _costumes;
		private UIController _uiController;
		private CharacterController _characterController;
		private SkeletonAnimator _characterSkeletonAnimator;
		private CostumeTypes _currentCostume;
		private bool _isInitialized;
		private readonly PanLog _log = new PanLog("WardrobeController", DebugLevels.Log);
		/// <summary>
		/// Raised after a purchase with the costume and its price taken from the dictionary.
		/// </summary>
		public static event Action<Costume, int> CostumeBought;
		public CostumeTypes CurrentCostume
		{
			get
			{
				// NORMAL doubles as the not-yet-loaded state: while the field is NORMAL and a
				// stored id exists, the stored id is read. Only the low byte of the stored int is
				// kept, so 300 would read as 44.
				if (_currentCostume == CostumeTypes.NORMAL && ObscuredPrefs.HasKey("UsedCostumeId"))
				{
					_currentCostume = (CostumeTypes)(byte)ObscuredPrefs.GetInt("UsedCostumeId");
				}
				return _currentCostume;
			}
			set
			{
				// An unchanged value skips the prefs write.
				if (_currentCostume == value)
					return;
				_currentCostume = value;
				ObscuredPrefs.SetInt("UsedCostumeId", (byte)_currentCostume);
			}
		}

		private void Awake()
		{
			_characterController = QuadaLia.Instance.CharacterController;
			_characterSkeletonAnimator = _characterController.ActorAnimator.GetComponent<SkeletonAnimator>();
			_uiController = QuadaLia.Instance.UiController;
			// Runs the data setup at once if the files are already loaded, otherwise waits for the
			// completion event.
			if (QuadaLia.Instance.IsGameDataFilesLoaded)
			{
				QuadaLia_AllGameDataFileOperationsCompleted();
			}
			else
			{
				QuadaLia.AllGameDataFileOperationsCompleted += QuadaLia_AllGameDataFileOperationsCompleted;
			}
		}

		private void QuadaLia_AllGameDataFileOperationsCompleted()
		{
			// Detaches first so the setup runs once for each subscription.
			QuadaLia.AllGameDataFileOperationsCompleted -= QuadaLia_AllGameDataFileOperationsCompleted;

			_costumes = Constants.CostumeDictionary;
			_boughtCostumes = LoadBoughtCostumeData();
			// NORMAL always counts as owned, even with no saved data.
			if (!_boughtCostumes.Contains(CostumeTypes.NORMAL))
				_boughtCostumes.Add(CostumeTypes.NORMAL);
			WardrobeManager.InitializeCostumes(_costumes, _boughtCostumes);
		}

		private void GameDataIsLoaded()
		{
			Initialize();
		}

		public void Initialize()
		{
			// When data is not ready it subscribes and returns; once it has run, later calls
			// return without subscribing again.
			if (!QuadaLia.Instance.IsGameDataFilesLoaded || _isInitialized)
			{
				if (!_isInitialized) QuadaLia.AllGameDataFileOperationsCompleted += GameDataIsLoaded;
				return;
			}
			_log.Write("GameDataIsLoaded -> Initializing WardrobeManager");
			_isInitialized = true;
			// Drops the deferred subscription in case an earlier call added it while data was
			// still loading.
			QuadaLia.AllGameDataFileOperationsCompleted -= GameDataIsLoaded;
			// The getter pulls the stored id into the field; the setter then sees an equal value
			// and writes nothing.
			CurrentCostume = CurrentCostume;

			WardrobeManager.Initialize();
			// Subscribed only after _isInitialized is set, so repeat calls never add a second
			// handler.
			WardrobeManager.ActionOccurred += WardrobeActionOccurred;
		}

		public void UpdateCostumeOfQuadaLia()
		{
			ChangeCostume(_characterSkeletonAnimator.skeleton, CurrentCostume);
		}

		private void WardrobeActionOccurred(CostumeItem costumeItem, WardrobeActionTypes actionTypes)
		{
			switch (actionTypes)
			{
				case WardrobeActionTypes.Buy:
					// Example: a price of 100 with 80 bananas opens the not-enough pop-up and
					// hides the wardrobe; with 120 bananas it buys the costume and shows the
					// wardrobe again.
					if (_characterController.BananaCount >= _costumes[costumeItem.Costume.CostumeType].Price)
					{
						BuyCostume(costumeItem);
						WardrobeManager.Show(false, CostumeTypes.NORMAL);
					}
					else
					{
						_uiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp);
						WardrobeManager.Hide();
					}
					break;
				case WardrobeActionTypes.Wear:
				// Wear and any other action type make the item the worn costume, which the setter
				// saves.
				default:
					CurrentCostume = costumeItem.Costume.CostumeType;
					WardrobeManager.OnCostumeBought(costumeItem);
					break;
			}
		}

		public void BuyCostume(CostumeItem costumeItem)
		{
			// An already-owned costume returns before any bananas are taken or events raised.
			if (_boughtCostumes.Contains(costumeItem.Costume.CostumeType)) return;
			// For example, 250 bananas and a price of 100 leave 150.
			_characterController.SetBananaCount(_characterController.GetBananaCount() - _costumes[costumeItem.Costume.CostumeType].Price);

			AddBoughtCostume(costumeItem.Costume.CostumeType);
			WardrobeManager.OnCostumeBought(costumeItem);
			if (ActiveCostumeChanged != null)
				ActiveCostumeChanged(costumeItem.Costume.CostumeType);
            
			if (CostumeBought != null)
				CostumeBought(costumeItem.Costume, _costumes[costumeItem.Costume.CostumeType].Price);
		}

		/// <summary>
		/// Appends without checking for duplicates, then saves the whole list.
		/// </summary>
		public void AddBoughtCostume(CostumeTypes costumeType)
		{
			_boughtCostumes.Add(costumeType);
			SaveBoughtCostumeData();
		}

		private void SaveBoughtCostumeData()
		{
			var data = string.Empty;
			foreach (var bCostume in _boughtCostumes)
			{
				// Each id gets a leading separator: ids 0 and 3 give "|0|3".
				data += "|" + (int)bCostume;
			}

			ObscuredPrefs.SetString("BCostumes", data);
		}

		private List<CostumeTypes> LoadBoughtCostumeData()
		{
			var boughtCostumes = new List<CostumeTypes>();
			if (!ObscuredPrefs.HasKey("BCostumes")) return boughtCostumes;
			// "|0|3" splits into "", "0", "3"; the empty first entry is skipped, giving two
			// costumes.
			var costumeIds = ObscuredPrefs.GetString("BCostumes").Split('|');
			foreach (var costumeId in costumeIds)
			{
				if(string.IsNullOrEmpty(costumeId)) continue;
				// int.Parse throws if a stored entry is not numeric.
				boughtCostumes.Add((CostumeTypes)int.Parse(costumeId));
			}

			return boughtCostumes;
		}

		/// <summary>
		/// Maps each listed type to its skin name; a type not listed keeps the current skin but
		/// still resets the slots.
		/// </summary>
		public void ChangeCostume(Skeleton targetSkeleton, CostumeTypes costumeTypes)
		{
			switch (costumeTypes)
			{
				case CostumeTypes.BIKER:
					targetSkeleton.SetSkin("Biker");
					break;
				case CostumeTypes.COMMANDER:
					targetSkeleton.SetSkin("Commander");
					break;
				case CostumeTypes.COWBOY:
					targetSkeleton.SetSkin("Cowboy");
					break;
				case CostumeTypes.DIVER:
					targetSkeleton.SetSkin("Diver");
					break;
				case CostumeTypes.ELVIS:
					targetSkeleton.SetSkin("Elvis");
					break;
				case CostumeTypes.GANGSTA:
					targetSkeleton.SetSkin("Gangsta");
					break;
				case CostumeTypes.GENTLEMAN:
					targetSkeleton.SetSkin("Centleman");
					break;
				case CostumeTypes.INDIAN:
					targetSkeleton.SetSkin("Injun");
					break;
				case CostumeTypes.KARATE:
					targetSkeleton.SetSkin("Karate");
					break;
				case CostumeTypes.KING:
					targetSkeleton.SetSkin("King");
					break;
				case CostumeTypes.LEDERHOSEN:
					targetSkeleton.SetSkin("Lederhosen");
					break;
				case CostumeTypes.MEXICAN:
					targetSkeleton.SetSkin("Mexican");
					break;
				case CostumeTypes.NAPOLEON:
					targetSkeleton.SetSkin("Napoleon");
					break;
				case CostumeTypes.NORMAL:
					targetSkeleton.SetSkin("Normal");
					break;
				case CostumeTypes.PIRATE:
					targetSkeleton.SetSkin("Pirate");
					break;
				case CostumeTypes.SANTA:
					targetSkeleton.SetSkin("Santa");
					break;
				case CostumeTypes.SPARTA:
					targetSkeleton.SetSkin("Sparta");
					break;
				case CostumeTypes.SOLDIER:
					targetSkeleton.SetSkin("Soldier");
					break;
				case CostumeTypes.VIKING:
					targetSkeleton.SetSkin("Viking");
					break;
				case CostumeTypes.WOODMAN:
					targetSkeleton.SetSkin("Woodman");
					break;
				case CostumeTypes.WRESTLER:
					targetSkeleton.SetSkin("Wrestler1");
					break;
				case CostumeTypes.ASTRONAUT:
					targetSkeleton.SetSkin("Astronaut");
					break;
				case CostumeTypes.FIREFIGHTER:
					targetSkeleton.SetSkin("Firefighter");
					break;
				case CostumeTypes.MAID:
					targetSkeleton.SetSkin("Maid");
					break;
				case CostumeTypes.NURSE:
					targetSkeleton.SetSkin("Nurse");
					break;
				case CostumeTypes.PHARAOH:
					targetSkeleton.SetSkin("Pharaoh");
					break;
				case CostumeTypes.SAMURAI:
					targetSkeleton.SetSkin("Samurai");
					break;
				case CostumeTypes.TENNIS:
					targetSkeleton.SetSkin("Tennis");
					break;
				case CostumeTypes.ZORO:
					targetSkeleton.SetSkin("Zoro");
					break;
				case CostumeTypes.AZTEC:
					targetSkeleton.SetSkin("Aztec");
					break;
			}
			// Resets slots to the setup pose so the attachments of the new skin become visible.
			targetSkeleton.SetSlotsToSetupPose();
		}
	}
}
