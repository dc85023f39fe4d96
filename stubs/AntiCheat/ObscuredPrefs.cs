// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs: values kept encrypted, under an encrypted key and with a check value, in PlayerPrefs.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Hosting;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Each value is stored with PlayerPrefs.SetString under <see cref="EncryptKey"/>(key) as Base64 of
    /// [type byte][payload XOR a key stream derived from the key][4-byte check]. The check covers the key, the type
    /// and the plain payload, so an edited value, or one copied from another key, fails it: the read returns the
    /// default and <see cref="onAlterationDetected"/>, if set, is called (once until the next engine reset).
    /// </summary>
    public static class ObscuredPrefs
    {
        /// <summary>
        /// The key is fixed in this stub, whereas the toolkit lets a game set its own key with
        /// ObscuredPrefs.SetNewCryptoKey.
        /// </summary>
        private const string CryptoKey = "op-stand-in-2016";

        private const byte TypeInt = 1;
        private const byte TypeFloat = 2;
        private const byte TypeString = 3;
        private const byte TypeBool = 4;

        /// <summary>Called when a stored value fails its check on read.</summary>
        public static Action onAlterationDetected;

        private static bool _alterationReported;

        static ObscuredPrefs()
        {
            Engine.Resetting += () =>
            {
                onAlterationDetected = null;
                _alterationReported = false;
            };
        }

        /// <summary>The PlayerPrefs key under which the value of <paramref name="key"/> is kept.</summary>
        public static string EncryptKey(string key)
        {
            var bytes = Encoding.UTF8.GetBytes(key);
            var crypto = Encoding.UTF8.GetBytes(CryptoKey);
            for (var i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= crypto[i % crypto.Length];
            }
            return Convert.ToBase64String(bytes);
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(EncryptKey(key));
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(EncryptKey(key));
        }

        /// <summary>Deletes every saved preference, as PlayerPrefs.DeleteAll does (the keys cannot be told apart).</summary>
        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        public static void SetInt(string key, int value)
        {
            Write(key, TypeInt, BitConverter.GetBytes(value));
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            var payload = Read(key, TypeInt);
            return payload != null && payload.Length == 4 ? BitConverter.ToInt32(payload, 0) : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Write(key, TypeFloat, BitConverter.GetBytes(value));
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            var payload = Read(key, TypeFloat);
            return payload != null && payload.Length == 4 ? BitConverter.ToSingle(payload, 0) : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Write(key, TypeString, Encoding.UTF8.GetBytes(value ?? string.Empty));
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            var payload = Read(key, TypeString);
            return payload != null ? Encoding.UTF8.GetString(payload) : defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            Write(key, TypeBool, new[] { value ? (byte)1 : (byte)0 });
        }

        public static bool GetBool(string key)
        {
            return GetBool(key, false);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            var payload = Read(key, TypeBool);
            return payload != null && payload.Length == 1 ? payload[0] != 0 : defaultValue;
        }

        private static void Write(string key, byte type, byte[] payload)
        {
            var data = new byte[1 + payload.Length + 4];
            data[0] = type;
            var stream = KeyStream(key, payload.Length);
            for (var i = 0; i < payload.Length; i++)
            {
                data[1 + i] = (byte)(payload[i] ^ stream[i]);
            }
            Buffer.BlockCopy(Check(key, type, payload), 0, data, 1 + payload.Length, 4);
            PlayerPrefs.SetString(EncryptKey(key), Convert.ToBase64String(data));
        }

        /// <summary>The plain payload, or null when the key is missing, holds another type or fails its check.</summary>
        private static byte[] Read(string key, byte type)
        {
            var storedKey = EncryptKey(key);
            if (!PlayerPrefs.HasKey(storedKey))
            {
                return null;
            }

            byte[] data;
            try
            {
                data = Convert.FromBase64String(PlayerPrefs.GetString(storedKey));
            }
            catch (FormatException)
            {
                data = null;
            }

            if (data == null || data.Length < 5)
            {
                ReportAlteration();
                return null;
            }

            var payload = new byte[data.Length - 5];
            var stream = KeyStream(key, payload.Length);
            for (var i = 0; i < payload.Length; i++)
            {
                payload[i] = (byte)(data[1 + i] ^ stream[i]);
            }

            var check = Check(key, data[0], payload);
            for (var i = 0; i < 4; i++)
            {
                if (check[i] != data[data.Length - 4 + i])
                {
                    ReportAlteration();
                    return null;
                }
            }

            return data[0] == type ? payload : null;
        }

        private static byte[] KeyStream(string key, int length)
        {
            var stream = new byte[length];
            var seed = Encoding.UTF8.GetBytes(CryptoKey + "|" + key);
            var counter = 0;
            for (var offset = 0; offset < length; counter++)
            {
                var block = SHA256.HashData(Concat(seed, BitConverter.GetBytes(counter)));
                var count = Math.Min(block.Length, length - offset);
                Buffer.BlockCopy(block, 0, stream, offset, count);
                offset += count;
            }
            return stream;
        }

        private static byte[] Check(string key, byte type, byte[] payload)
        {
            var head = Encoding.UTF8.GetBytes(CryptoKey + "|" + key + "|");
            var hash = SHA256.HashData(Concat(Concat(head, new[] { type }), payload));
            return new[] { hash[0], hash[1], hash[2], hash[3] };
        }

        private static byte[] Concat(byte[] a, byte[] b)
        {
            var result = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, result, 0, a.Length);
            Buffer.BlockCopy(b, 0, result, a.Length, b.Length);
            return result;
        }

        private static void ReportAlteration()
        {
            var handler = onAlterationDetected;
            if (_alterationReported || handler == null)
            {
                return;
            }
            _alterationReported = true;
            handler();
        }
    }
}
