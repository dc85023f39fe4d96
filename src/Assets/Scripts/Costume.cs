/*
 * Holds a costume's type, price, level requirement and availability, and writes them to or reads
 * them from a ByteStream. Serialize and Deserialize must keep the same field order: type byte,
 * 16-bit price, level byte, boolean. The dictionary helpers frame a whole map as a 32-bit count,
 * then for each entry the key byte followed by that costume's own bytes, so each type is stored
 * twice.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class Costume
    {
        #region Fields
        public CostumeTypes CostumeType;
        public short Price;
        public byte LevelRequirement;
        public bool IsAvailable;
        #endregion // Fields

        #region Constructors
        public Costume(CostumeTypes costumeType, short price, byte levelRequirement = 0, bool isAvailable = true)
        {
            CostumeType = costumeType;
            Price = price;
            LevelRequirement = levelRequirement;
            IsAvailable = isAvailable;
        }

        /// <summary>
        /// Reads from the stream's current position onward, so several costumes can be read one
        /// after another from one stream, as the dictionary reader does.
        /// </summary>
        public Costume(ByteStream bs)
        {
            Deserialize(bs);
        }
        #endregion // Constructors

        #region Serialize/Deserealize
        public byte[] Serialize()
        {
            var bs = new ByteStream();
            bs.AddByte((byte) CostumeType);
            bs.AddInt16(Price);
            bs.AddByte(LevelRequirement);
            bs.AddBoolean(IsAvailable);
            return bs.ToArray();
        }

        public void Deserialize(ByteStream bs)
        {
            CostumeType = (CostumeTypes) bs.GetByte();
            Price = bs.GetInt16();
            LevelRequirement = bs.GetByte();
            IsAvailable = bs.GetBoolean();
        }

        public static byte[] SerializeCostumeDictionary(Dictionary<CostumeTypes, Costume> dictionary)
        {
            var bs = new ByteStream();
            bs.AddInt32(dictionary.Count);
            foreach (var pair in dictionary)
            {
                bs.AddByte((byte) pair.Key);
                bs.AddBytes(pair.Value.Serialize());
            }
            return bs.ToArray();
        }

        public static Dictionary<CostumeTypes, Costume> DeserializeCostumeDictionary(ByteStream bs)
        {
            var dictionary = new Dictionary<CostumeTypes, Costume>();
            var count = bs.GetInt32();
            for (var i = 0; i < count; i++)
            {
                // The key byte is read first, then the Costume constructor reads its own type
                // byte, matching the writer. A repeated key makes Dictionary.Add throw.
                dictionary.Add((CostumeTypes) bs.GetByte(), new Costume(bs));
            }
            return dictionary;
        }
        #endregion // Serialize/Deserealize
    }
}
