/*
 * Holds game tuning values as static members and converts them to and from one byte stream.
 * SerializeAll writes five sections in a fixed order: advertisement, common, power-up, store,
 * level. DeserializeAll reads them back in that order and assigns the statics. The sections carry
 * no tags or lengths, so every writer and reader step must match field by field. Each dictionary
 * is written as an Int32 count followed by key/value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// All state is static; a component instance is not needed to read the values.
/// </summary>
public class Constants : MonoBehaviour 
{
    #region Common Variables

    public static int UserInitialBananaCount { get; set; }
    public static int FinishLevelBananaCount { get; set; }
    public static bool FacebookActionShareIsOpen { get; set; }
    public static bool PromoCodeIsOpen { get; set; }

    #endregion

    #region Advertisement Variables
    public static float[] AdvertisementPriorities { get; set; }
    public static Dictionary<int, int> LevelTimes { get; set; }

    /// <summary>
    /// The anti-cheat ObscuredInt type keeps the stored value obscured in memory; the int property
    /// converts to and from it implicitly.
    /// </summary>
    private static ObscuredInt _advertisementRewardBananaCount;
    public static int AdvertisementRewardBananaCount 
    { 
        get
        {
            return _advertisementRewardBananaCount;
        }
        set
        {
            _advertisementRewardBananaCount  = value;
        } 
    }

    public static int AdvertisementCooldown { get; set; }
    #endregion

    #region Powerup Dictionaries

    /// <summary>
    /// A public field rather than a property; it stays null until DeserializeAll has run.
    /// </summary>
    public static Dictionary<PowerUpTypes, int> PowerUpFees;

    #endregion

    #region Store Dictionaries

    public static Dictionary<StorePackItemTypes, int> StorePackAmounts;

    #endregion

    #region Main Functions

    /// <summary>
    /// Takes the values as arguments rather than reading the statics, so it can build a stream
    /// without changing the current settings.
    /// </summary>
    public static byte[] SerializeAll(int rewardBananaCount, int coolDown, float[] advertisementPriorities, int userInitialBananaCount, int finishLevelBananaCount, bool facebookActionShareIsOpen, bool promoCodeIsOpen,
        Dictionary<PowerUpTypes, int> powerUpDictionary, 
        Dictionary<StorePackItemTypes, int> storePackItemsDictionary, 
        Dictionary<int, int> levelTimesDictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddBytes(SerializeAdvertisementVariables(rewardBananaCount, coolDown, advertisementPriorities));
        serializedObject.AddBytes(SerializeCommonVariables(userInitialBananaCount, finishLevelBananaCount, facebookActionShareIsOpen, promoCodeIsOpen));
        serializedObject.AddBytes(SerializePowerUpVariables(powerUpDictionary));
        serializedObject.AddBytes(SerializeStoreVariables(storePackItemsDictionary));
        serializedObject.AddBytes(SerializeLevelVariables(levelTimesDictionary));
        return serializedObject.ToArray();
    }

    /// <summary>
    /// Every Deserialize call advances the same stream, so reordering these lines would shift every
    /// following field and assign wrong values.
    /// </summary>
    public static void DeserializeAll(ByteStream bs)
    {
        DeserializeAdvertisementVariables(bs);
        DeserializeCommonVariables(bs);
        DeserializePowerUpVariables(bs);
        DeserializeStoreVariables(bs);
        DeserializeLevelVariables(bs);
    }
    #endregion
    

    #region Secondary Functions

    /// <summary>
    /// Section layout: reward Int32, cooldown Int32, then the priorities array.
    /// </summary>
    private static byte[] SerializeAdvertisementVariables(int rewardBananaCount, int coolDown, float[] advertisementPriorities)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddInt32(rewardBananaCount);
        serializedObject.AddInt32(coolDown);
        serializedObject.AddBytes(SerializeAdvertisementPrioritiesArray(advertisementPriorities));
        return serializedObject.ToArray();
    }

    private static void DeserializeAdvertisementVariables(ByteStream bs)
    {
        AdvertisementRewardBananaCount = bs.GetInt32();
        AdvertisementCooldown = bs.GetInt32();
        AdvertisementPriorities = DeserializeAdvertisementPrioritiesArray(bs);
    }

    /// <summary>
    /// Throws NullReferenceException on a null array; an empty array writes only the count 0.
    /// </summary>
    private static byte[] SerializeAdvertisementPrioritiesArray(float[] array)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddInt32(array.Length);
        foreach (var item in array)
        {
            serializedObject.AddFloat(item);
        }
        return serializedObject.ToArray();
    }

    private static float[] DeserializeAdvertisementPrioritiesArray(ByteStream bs)
    {
        // The count comes first; a negative value makes new float[] throw OverflowException.
        // Example: count 3 reads three floats.
        var array = new float[bs.GetInt32()];
        for(int i = 0; i < array.Length; i++)
        {
            array[i] = bs.GetFloat();
        }
        return array;
    }

    //COMMON

    private static byte[] SerializeCommonVariables(int userInitialBananaCount, int finishLevelBananaCount, bool facebookActionShareIsOpen, bool promoCodeIsOpen)
    {
        var serializedObject = new ByteStream();        
        serializedObject.AddInt32(userInitialBananaCount);
        serializedObject.AddInt32(finishLevelBananaCount);
        serializedObject.AddBoolean(facebookActionShareIsOpen);
        serializedObject.AddBoolean(promoCodeIsOpen);
        return serializedObject.ToArray();
    }

    /// <summary>
    /// Field order must match SerializeCommonVariables: two Int32 values, then two booleans.
    /// </summary>
    private static void DeserializeCommonVariables(ByteStream bs)
    {
        UserInitialBananaCount = bs.GetInt32();
        FinishLevelBananaCount = bs.GetInt32();
        FacebookActionShareIsOpen = bs.GetBoolean();
        PromoCodeIsOpen = bs.GetBoolean();        
    }


    //POWER UP

    private static byte[] SerializePowerUpVariables(Dictionary<PowerUpTypes, int> dictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddBytes(SerializePowerUpDictionary(dictionary));
        return serializedObject.ToArray();
    }

    private static void DeserializePowerUpVariables(ByteStream bs)
    {
        PowerUpFees = DeserializePowerUpDictionary(bs);
    }

    private static byte[] SerializePowerUpDictionary(Dictionary<PowerUpTypes, int> dictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddInt32(dictionary.Count);
        foreach (var kvp in dictionary)
        {
            // Keys are stored as one byte, so only enum values 0 to 255 round-trip unchanged.
            serializedObject.AddByte((byte)kvp.Key);
            serializedObject.AddInt32(kvp.Value);
        }
        return serializedObject.ToArray();
    }

    private static Dictionary<PowerUpTypes, int> DeserializePowerUpDictionary(ByteStream bs)
    {
        var dictionary = new Dictionary<PowerUpTypes, int>();
        var count = bs.GetInt32();
        for (int i = 0; i < count; i++)
        {
            var key = (PowerUpTypes)bs.GetByte();
            var value = bs.GetInt32();

            // Dictionary.Add throws ArgumentException if the stream contains the same key twice.
            dictionary.Add(key, value);

        }
        return dictionary;
    }
    

    //LEVEL

    private static byte[] SerializeLevelVariables(Dictionary<int, int> dictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddBytes(SerializeLevelTimesDictionary(dictionary));
        return serializedObject.ToArray();
    }

    private static void DeserializeLevelVariables(ByteStream bs)
    {
        // Replaces LevelTimes with a new dictionary instead of merging into the old one.
        LevelTimes = DeserializeLevelTimesDictionary(bs);
    }

    private static byte[] SerializeLevelTimesDictionary(Dictionary<int, int> dictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddInt32(dictionary.Count);
        foreach (var kvp in dictionary)
        {
            // Level keys keep the full Int32, unlike the byte-sized enum keys.
            serializedObject.AddInt32(kvp.Key);
            serializedObject.AddInt32(kvp.Value);
        }
        return serializedObject.ToArray();
    }

    private static Dictionary<int, int> DeserializeLevelTimesDictionary(ByteStream bs)
    {
        var dictionary = new Dictionary<int, int>();
        var count = bs.GetInt32();
        for (int i = 0; i < count; i++)
        {
            var key = bs.GetInt32();
            var value = bs.GetInt32();
            dictionary.Add(key, value);
        }
        return dictionary;
    }

    //STORE

    private static byte[] SerializeStoreVariables(Dictionary<StorePackItemTypes, int> dictionary)
    {
        var serializedObject = new ByteStream();
        serializedObject.AddBytes(SerializeStorePackAmountsDictionary(dictionary));
        return serializedObject.ToArray();
    }

    private static void DeserializeStoreVariables(ByteStream bs)
    {
        StorePackAmounts = DeserializeStorePackAmountsDictionary(bs);
    }

    private static byte[] SerializeStorePackAmountsDictionary(Dictionary<StorePackItemTypes, int> dictionary)
    {        
        var serializedObject = new ByteStream();
        serializedObject.AddInt32(dictionary.Count);
        foreach (var kvp in dictionary)
        {
            // Same byte-key rule as the power-up section: StorePackItemTypes values must fit in 0
            // to 255.
            serializedObject.AddByte((byte)kvp.Key);
            serializedObject.AddInt32(kvp.Value);
        }
        return serializedObject.ToArray();
    }

    private static Dictionary<StorePackItemTypes, int> DeserializeStorePackAmountsDictionary(ByteStream bs)
    {
        var dictionary = new Dictionary<StorePackItemTypes, int>();
        var count = bs.GetInt32();
        for (int i = 0; i < count; i++)
        {            
            var key = (StorePackItemTypes)bs.GetByte();
            var value = bs.GetInt32();            
            // A duplicate key in the stream throws here and leaves StorePackAmounts unassigned.
            dictionary.Add(key, value);

        }
        return dictionary;

    }



    #endregion
}
