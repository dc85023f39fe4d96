/*
 * Holds game settings as static fields and properties, and turns them into one byte array and
 * back. SerializeAll takes every setting as an argument, has each section helper write its part
 * into its own ByteStream, and appends the sections in a fixed order: advertisement, common,
 * power-up, store, level, costume. DeserializeAll reads one ByteStream in that same order and
 * assigns the results to the static members, so each Deserialize helper must read exactly the
 * fields and types its Serialize partner wrote, in the same sequence. Collections are written as
 * an Int32 count followed by their entries, and enum values are stored as integer codes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

namespace Assets.Scripts.Helpers
{
    using Models;

    using UnityEngine;

    using Controllers;

    using Dranolio.PanAdMediation.Models;
    /// <summary>
    /// Every member is static, so all instances of this component share one set of settings.
    /// </summary>
    public class Constants : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Unscaled reward count. AdvertisementRewardBananaCount applies the episode multiplier on
        /// read, so this field keeps the value exactly as it was set.
        /// </summary>
        private static ObscuredInt _advertisementRewardBananaCount;

        /// <summary>
        /// Power-up fee per type. DeserializePowerUpVariables replaces it with a new dictionary,
        /// and it is null until that has run.
        /// </summary>
        public static Dictionary<PowerUpTypes, int> PowerUpFees;

        /// <summary>
        /// Amount per store pack item type. DeserializeStoreVariables replaces it, and it is null
        /// before that runs.
        /// </summary>
        public static Dictionary<StorePackItemTypes, int> StorePackAmounts;

        /// <summary>
        /// Filled by Costume.DeserializeCostumeDictionary during DeserializeAll.
        /// </summary>
        public static Dictionary<CostumeTypes, Costume> CostumeDictionary;
        #endregion

        #region Properties
        public static int UserInitialBananaCount { get; set; }
        public static int FinishLevelBananaCount { get; set; }
        public static bool FacebookActionShareIsOpen { get; set; }
        public static bool PromoCodeIsOpen { get; set; }
        public static int FreeBananaReward { get; set; }
        public static int FreeBananaWaitTime { get; set; }
        public static int InterstitialFrequency { get; set; }
        public static int InterstitialStartLimit { get; set; }
        public static string AnalyticsServerUrl { get; set; }
        public static string VideoUrl { get; set; }
        public static string FacebookSharePictureRootUrl { get; set; }
        /// <summary>
        /// Nested lookup: platform, then ad type, then an ordered list of providers. The byte form
        /// keeps the list order because providers are written and read one by one in sequence.
        /// </summary>
        public static Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> AdvertisementPriorities { get; set; }
        /// <summary>
        /// Level key to time value, both plain Int32s in the byte form.
        /// </summary>
        public static Dictionary<int, int> LevelTimes { get; set; }


        /// <summary>
        /// A read returns the stored count times 1 + 0.5 × QuadaLia.Instance.MaxAchievedEpisode,
        /// rounded with Mathf.RoundToInt, which sends exact halves to the even integer. A stored 10
        /// with episode 3 gives 10 × 2.5 = 25. A stored 5 with episode 1 gives 7.5, so 8. A stored
        /// 3 with episode 1 gives 4.5, so 4. A write stores the raw value, so reading right after a
        /// write can return a different number.
        /// </summary>
        public static int AdvertisementRewardBananaCount
        {
            get
            {
                return Mathf.RoundToInt(_advertisementRewardBananaCount * (1+(int)QuadaLia.Instance.MaxAchievedEpisode*0.5f));
            }

            set
            {
                _advertisementRewardBananaCount = value;
            }
        }
        public static int AdvertisementCooldown { get; set; }
        public static string VideoAdUrl { get; set; }
        #endregion

        /// <summary>
        /// Each section helper returns its own byte array, and the arrays are appended in the order
        /// DeserializeAll reads them. Reordering, or adding a section here without the matching
        /// read there, shifts every later field. freeBananaDelay is the value
        /// DeserializeCommonVariables stores into FreeBananaWaitTime.
        /// </summary>
        public static byte[] SerializeAll(string videoAdUrl,
                                          int interstitialFrequency,
                                          int interstitialStartLimit,
                                          int rewardBananaCount,
                                          int coolDown,
                                          Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> advertisementPriorities,
                                          int userInitialBananaCount,
                                          int finishLevelBananaCount,
                                          bool facebookActionShareIsOpen,
                                          bool promoCodeIsOpen,
                                          int freeBananaReward,
                                          int freeBananaDelay,
                                          string analyticsServerUrl,
                                          string videoUrl,
                                          string facebookSharePictureRootUrl,
                                          Dictionary<PowerUpTypes, int> powerUpDictionary,
                                          Dictionary<StorePackItemTypes, int> storePackItemsDictionary,
                                          Dictionary<int, int> levelTimesDictionary,
                                          Dictionary<CostumeTypes, Costume> costumeDictionary)
        {
            ByteStream bs = new ByteStream();

            bs.AddBytes(SerializeAdvertisementVariables(videoAdUrl, interstitialFrequency, interstitialStartLimit, rewardBananaCount, coolDown, advertisementPriorities));
            bs.AddBytes(SerializeCommonVariables(userInitialBananaCount, finishLevelBananaCount, facebookActionShareIsOpen, promoCodeIsOpen, freeBananaReward, freeBananaDelay, analyticsServerUrl, videoUrl, facebookSharePictureRootUrl));
            bs.AddBytes(SerializePowerUpVariables(powerUpDictionary));
            bs.AddBytes(SerializeStoreVariables(storePackItemsDictionary));
            bs.AddBytes(SerializeLevelVariables(levelTimesDictionary));
            bs.AddBytes(SerializeCostumeVariables(costumeDictionary));

            return bs.ToArray();
        }

        /// <summary>
        /// Expects bs to sit at the start of data laid out by SerializeAll, and leaves it after the
        /// costume section. Each step overwrites its static members, so if a read throws part way
        /// through, the earlier sections already hold new values and the later ones keep their old
        /// ones.
        /// </summary>
        public static void DeserializeAll(ByteStream bs)
        {
            DeserializeAdvertisementVariables(bs);
            DeserializeCommonVariables(bs);
            DeserializePowerUpVariables(bs);
            DeserializeStoreVariables(bs);
            DeserializeLevelVariables(bs);
            DeserializeCostumeVariables(bs);
        }

        private static byte[] SerializeAdvertisementVariables(string videoAdUrl,
                                                              int interstitialFrequency,
                                                              int interstitialStartLimit,
                                                              int rewardBananaCount,
                                                              int coolDown,
                                                              Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> advertisementPriorities)
        {
            ByteStream bs = new ByteStream();

            // Section layout: the video ad URL string, four Int32s in the listed order, then the
            // nested priority table.
            bs.AddString(videoAdUrl);
            bs.AddInt32(interstitialFrequency);
            bs.AddInt32(interstitialStartLimit);
            bs.AddInt32(rewardBananaCount);
            bs.AddInt32(coolDown);
            bs.AddBytes(SerializeAdvertisementPriorities(advertisementPriorities));

            return bs.ToArray();
        }

        private static void DeserializeAdvertisementVariables(ByteStream bs)
        {
            VideoAdUrl = bs.GetString();
            InterstitialFrequency = bs.GetInt32();
            InterstitialStartLimit = bs.GetInt32();
            // Goes through the property setter, so the raw count is stored and the episode scaling
            // applies only on later reads.
            AdvertisementRewardBananaCount = bs.GetInt32();
            AdvertisementCooldown = bs.GetInt32();
            AdvertisementPriorities = DeserializeAdvertisementPriorities(bs);
        }

        /// <summary>
        /// Writes the platform count, then each platform's Int32 code followed by its ad type
        /// table. A null dictionary throws NullReferenceException on Count. For one platform with
        /// one ad type holding two providers, the section is seven Int32s: 1, platform, 1, ad type,
        /// 2, provider, provider.
        /// </summary>
        private static byte[] SerializeAdvertisementPriorities(Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> advertisementPriorities)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(advertisementPriorities.Count);
            foreach (KeyValuePair<Platforms, Dictionary<AdTypes, List<Providers>>> pair in advertisementPriorities)
            {
                bs.AddInt32((int)pair.Key);
                bs.AddBytes(SerializeAdTypeSettings(pair.Value));
            }

            return bs.ToArray();
        }

        private static byte[] SerializeAdTypeSettings(Dictionary<AdTypes, List<Providers>> adTypeSettings)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(adTypeSettings.Count);
            foreach (KeyValuePair<AdTypes, List<Providers>> pair in adTypeSettings)
            {
                bs.AddInt32((int)pair.Key);
                bs.AddBytes(SerializeProviderList(pair.Value));
            }

            return bs.ToArray();
        }

        /// <summary>
        /// Public, and paired with the public DeserializeProviderList. It writes an Int32 count,
        /// then one Int32 per provider in list order, so an empty list writes only the count 0.
        /// </summary>
        public static byte[] SerializeProviderList(List<Providers> providers)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(providers.Count);
            foreach (Providers provider in providers)
            {
                bs.AddInt32((int)provider);
            }

            return bs.ToArray();
        }

        private static Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> DeserializeAdvertisementPriorities(ByteStream bs)
        {
            Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>> result = new Dictionary<Platforms, Dictionary<AdTypes, List<Providers>>>();

            // The count comes from the stream. A count of zero yields an empty dictionary, and a
            // repeated platform code makes Add throw ArgumentException.
            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                // C# evaluates arguments left to right, so the platform code is read before its
                // nested table, matching the write order.
                result.Add((Platforms)bs.GetInt32(), DeserializeAdTypeSettings(bs));
            }

            return result;
        }

        private static Dictionary<AdTypes, List<Providers>> DeserializeAdTypeSettings(ByteStream bs)
        {
            Dictionary<AdTypes, List<Providers>> result = new Dictionary<AdTypes, List<Providers>>();

            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                // Same left-to-right reading: the ad type code first, then its provider list.
                result.Add((AdTypes)bs.GetInt32(), DeserializeProviderList(bs));
            }

            return result;
        }

        public static List<Providers> DeserializeProviderList(ByteStream bs)
        {
            List<Providers> result = new List<Providers>();

            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                result.Add((Providers)bs.GetInt32());
            }

            return result;
        }

        /// <summary>
        /// Section layout: two Int32s, two Booleans, two Int32s, then three strings.
        /// DeserializeCommonVariables reads them back in this order.
        /// </summary>
        private static byte[] SerializeCommonVariables(int userInitialBananaCount,
                                                       int finishLevelBananaCount,
                                                       bool facebookActionShareIsOpen,
                                                       bool promoCodeIsOpen,
                                                       int freeBananaReward,
                                                       int freeBananaDelay,
                                                       string analyticsServerUrl,
                                                       string videoUrl,
                                                       string facebookSharePictureRootUrl)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(userInitialBananaCount);
            bs.AddInt32(finishLevelBananaCount);
            bs.AddBoolean(facebookActionShareIsOpen);
            bs.AddBoolean(promoCodeIsOpen);
            bs.AddInt32(freeBananaReward);
            bs.AddInt32(freeBananaDelay);
            bs.AddString(analyticsServerUrl);
            bs.AddString(videoUrl);
            bs.AddString(facebookSharePictureRootUrl);

            return bs.ToArray();
        }

        private static void DeserializeCommonVariables(ByteStream bs)
        {
            UserInitialBananaCount = bs.GetInt32();
            FinishLevelBananaCount = bs.GetInt32();
            FacebookActionShareIsOpen = bs.GetBoolean();
            PromoCodeIsOpen = bs.GetBoolean();
            FreeBananaReward = bs.GetInt32();
            // Receives the freeBananaDelay written by SerializeCommonVariables.
            FreeBananaWaitTime = bs.GetInt32();
            AnalyticsServerUrl = bs.GetString();
            VideoUrl = bs.GetString();
            FacebookSharePictureRootUrl = bs.GetString();
        }

        private static byte[] SerializePowerUpVariables(Dictionary<PowerUpTypes, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            bs.AddBytes(SerializePowerUpDictionary(dictionary));

            return bs.ToArray();
        }

        private static void DeserializePowerUpVariables(ByteStream bs)
        {
            PowerUpFees = DeserializePowerUpDictionary(bs);
        }

        private static byte[] SerializePowerUpDictionary(Dictionary<PowerUpTypes, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(dictionary.Count);

            foreach (KeyValuePair<PowerUpTypes, int> pair in dictionary)
            {
                // Keys are written as one byte, so only enum codes 0 to 255 come back unchanged.
                // Values are full Int32s.
                bs.AddByte((byte)pair.Key);
                bs.AddInt32(pair.Value);
            }
            return bs.ToArray();
        }

        private static Dictionary<PowerUpTypes, int> DeserializePowerUpDictionary(ByteStream bs)
        {
            Dictionary<PowerUpTypes, int> result = new Dictionary<PowerUpTypes, int>();

            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                // Reading the key into its own local first keeps the byte-then-Int32 order the
                // writer used.
                PowerUpTypes key = (PowerUpTypes)bs.GetByte();
                result.Add(key, bs.GetInt32());
            }

            return result;
        }

        private static byte[] SerializeLevelVariables(Dictionary<int, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            bs.AddBytes(SerializeLevelTimesDictionary(dictionary));

            return bs.ToArray();
        }

        private static void DeserializeLevelVariables(ByteStream bs)
        {
            LevelTimes = DeserializeLevelTimesDictionary(bs);
        }

        private static byte[] SerializeLevelTimesDictionary(Dictionary<int, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            // Key and value are both full Int32s here, unlike the power-up and store tables, which
            // store keys as a single byte.
            bs.AddInt32(dictionary.Count);

            foreach (KeyValuePair<int, int> pair in dictionary)
            {
                bs.AddInt32(pair.Key);
                bs.AddInt32(pair.Value);
            }
            return bs.ToArray();
        }

        private static Dictionary<int, int> DeserializeLevelTimesDictionary(ByteStream bs)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();

            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                // Left-to-right argument evaluation reads the key before the value. Rewriting this
                // with separate locals must keep that order.
                result.Add(bs.GetInt32(), bs.GetInt32());
            }

            return result;
        }

        private static byte[] SerializeStoreVariables(Dictionary<StorePackItemTypes, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            bs.AddBytes(SerializeStorePackAmountsDictionary(dictionary));

            return bs.ToArray();
        }

        private static void DeserializeStoreVariables(ByteStream bs)
        {
            StorePackAmounts = DeserializeStorePackAmountsDictionary(bs);
        }

        private static byte[] SerializeStorePackAmountsDictionary(Dictionary<StorePackItemTypes, int> dictionary)
        {
            ByteStream bs = new ByteStream();
            bs.AddInt32(dictionary.Count);

            foreach (KeyValuePair<StorePackItemTypes, int> pair in dictionary)
            {
                // Same one-byte key rule as the power-up table: codes above 255 do not round-trip.
                bs.AddByte((byte)pair.Key);
                bs.AddInt32(pair.Value);
            }
            return bs.ToArray();
        }

        private static Dictionary<StorePackItemTypes, int> DeserializeStorePackAmountsDictionary(ByteStream bs)
        {
            Dictionary<StorePackItemTypes, int> result = new Dictionary<StorePackItemTypes, int>();

            int count = bs.GetInt32();
            for (int i = 0; i < count; i++)
            {
                StorePackItemTypes key = (StorePackItemTypes)bs.GetByte();
                result.Add(key, bs.GetInt32());
            }

            return result;
        }

        private static byte[] SerializeCostumeVariables(Dictionary<CostumeTypes, Costume> dictionary)
        {
            // The costume section's format belongs entirely to Costume's serialize and deserialize
            // pair. This class only places that section last in the stream.
            return Costume.SerializeCostumeDictionary(dictionary);
        }

        private static void DeserializeCostumeVariables(ByteStream bs)
        {
            CostumeDictionary = Costume.DeserializeCostumeDictionary(bs);
        }
    }
}
