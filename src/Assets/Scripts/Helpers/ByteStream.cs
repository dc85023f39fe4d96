using System;
using System.Collections.Generic;
using System.Text;

namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// Flat binary stream for the data files: Add* appends, Get* reads from the current position in
    /// the same order. Little-endian; Int16 2 bytes, Int32 and Float 4, Byte and Boolean 1 (0/1);
    /// a string is an Int32 count of UTF-8 bytes (-1 for null) followed by the bytes.
    /// </summary>
    public class ByteStream
    {
        #region Fields
        private readonly List<byte> _buffer;
        private int _position;
        #endregion

        #region Constructors
        public ByteStream()
        {
            _buffer = new List<byte>();
        }

        /// <summary>
        /// Wraps existing bytes for the Get* calls to read from the start (the game always passes readMode true).
        /// </summary>
        public ByteStream(byte[] buffer, bool readMode)
        {
            _buffer = new List<byte>(buffer);
        }
        #endregion

        #region Write
        public byte[] ToArray()
        {
            return _buffer.ToArray();
        }

        public void AddBytes(byte[] value)
        {
            _buffer.AddRange(value);
        }

        public void AddByte(byte value)
        {
            _buffer.Add(value);
        }

        public void AddBoolean(bool value)
        {
            _buffer.Add(value ? (byte)1 : (byte)0);
        }

        public void AddInt16(short value)
        {
            _buffer.Add((byte)value);
            _buffer.Add((byte)(value >> 8));
        }

        public void AddInt32(int value)
        {
            _buffer.Add((byte)value);
            _buffer.Add((byte)(value >> 8));
            _buffer.Add((byte)(value >> 16));
            _buffer.Add((byte)(value >> 24));
        }

        public void AddString(string value)
        {
            if (value == null)
            {
                AddInt32(-1);
                return;
            }
            var bytes = Encoding.UTF8.GetBytes(value);
            AddInt32(bytes.Length);
            AddBytes(bytes);
        }
        #endregion

        #region Read
        private byte Next()
        {
            if (_position >= _buffer.Count)
            {
                throw new InvalidOperationException("ByteStream: read past the end of the data.");
            }
            return _buffer[_position++];
        }

        public byte GetByte()
        {
            return Next();
        }

        public bool GetBoolean()
        {
            return Next() != 0;
        }

        public short GetInt16()
        {
            int b0 = Next();
            int b1 = Next();
            return (short)(b0 | (b1 << 8));
        }

        public int GetInt32()
        {
            int b0 = Next();
            int b1 = Next();
            int b2 = Next();
            int b3 = Next();
            return b0 | (b1 << 8) | (b2 << 16) | (b3 << 24);
        }

        public string GetString()
        {
            var length = GetInt32();
            if (length < 0)
            {
                return null;
            }
            if (_position + length > _buffer.Count)
            {
                throw new InvalidOperationException("ByteStream: string runs past the end of the data.");
            }
            var value = Encoding.UTF8.GetString(_buffer.GetRange(_position, length).ToArray());
            _position += length;
            return value;
        }
        #endregion
    }
}
