// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: an int kept XOR-encrypted in memory with a per-instance random key, plus a plain honeypot copy.
using System;
using CodeStage.AntiCheat.Detectors;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Holds the value as (value XOR key) with a random key chosen on every assignment; a memory search for the
    /// plain number does not find it. A plain copy (the honeypot) is kept beside it: when that copy no longer
    /// matches the decrypted value while <see cref="ObscuredCheatingDetector"/> runs, the detector reports cheating.
    /// The default value (all fields zero) reads as 0.
    /// </summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int currentCryptoKey;
        private int hiddenValue;
        private int fakeValue;

        private ObscuredInt(int value)
        {
            currentCryptoKey = NewKey();
            hiddenValue = value ^ currentCryptoKey;
            fakeValue = value;
        }

        private static int NewKey()
        {
            int key;
            do
            {
                key = Random.Shared.Next(int.MinValue, int.MaxValue);
            } while (key == 0);
            return key;
        }

        private int InternalDecrypt()
        {
            var value = hiddenValue ^ currentCryptoKey;
            if (fakeValue != value)
            {
                ObscuredCheatingDetector.ReportHoneypotChanged();
            }
            return value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.InternalDecrypt();
        }

        public static ObscuredInt operator ++(ObscuredInt input)
        {
            return new ObscuredInt(input.InternalDecrypt() + 1);
        }

        public static ObscuredInt operator --(ObscuredInt input)
        {
            return new ObscuredInt(input.InternalDecrypt() - 1);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt other && Equals(other);
        }

        public bool Equals(ObscuredInt other)
        {
            return InternalDecrypt() == other.InternalDecrypt();
        }

        public override int GetHashCode()
        {
            return InternalDecrypt().GetHashCode();
        }

        public override string ToString()
        {
            return InternalDecrypt().ToString();
        }
    }
}
