/*
 * Stores save data in a binary file as tagged records: a Start byte, then for each entry a type
 * byte, the "category_key" string and the value, then an End byte. Writing first rotates up to
 * three backup copies and then recreates the file. Reading parses the whole file into in-memory
 * dictionaries, which ReadInt, ReadLong and ReadString query, returning defaults for missing keys.
 * Calls must run in the order PrepareForWriting, Write*, CommitWriting, or PrepareForReading,
 * Read*, CommitReading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JetBrains.Annotations;

namespace SystemSaver
{
    public class BinaryFileSaveProvider : ISaveProvider
    {
        #region Fields
        private readonly string _fileName;
        /// <summary>
        /// These handles are open only between PrepareForWriting and CommitWriting; reading opens
        /// and closes its own inside PrepareForReading.
        /// </summary>
        private FileStream _fileStream;
        private BinaryWriter _streamWriter;
        private BinaryReader _streamReader;
        /// <summary>
        /// The three dictionaries are filled by PrepareForReading, keyed by "category_key", and
        /// emptied by CommitReading.
        /// </summary>
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, long> _longs = new Dictionary<string, long>();
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
        #endregion

        public BinaryFileSaveProvider([NotNull] string fileName)
        {
            _fileName = fileName;
        }

        #region Save Provider
        public bool HasData()
        {
            return File.Exists(_fileName);
        }

        /// <summary>
        /// The oldest backup is shifted first so each file is copied on before being overwritten.
        /// FileMode.Create then truncates the current save.
        /// </summary>
        public void PrepareForWriting()
        {
            // Backup 1 -> Backup 2
            if (File.Exists(_fileName + ".bak1")) File.Copy(_fileName + ".bak1", _fileName + ".bak2", true);
            // Backup 0 -> Backup 1
            if (File.Exists(_fileName + ".bak0")) File.Copy(_fileName + ".bak0", _fileName + ".bak1", true);
            // Current Save -> Backup 0
            if (File.Exists(_fileName)) File.Copy(_fileName, _fileName + ".bak0", true);
            
            // Prepare File for Writing
            _fileStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write);
            // Write(string) emits a length-prefixed string that ReadString reads back. With ASCII
            // encoding, characters outside ASCII are stored as '?'.
            _streamWriter = new BinaryWriter(_fileStream, Encoding.ASCII);
            _streamWriter.Write((byte) ValueType.Start);
        }
        
        public void WriteInt(string category, string key, int value)
        {
            // For example, category "town" with key "pop" gives the combined key "town_pop".
            var combinedKey = category + "_" + key;
            // Records are written as tag, key, value, which is the same order PrepareForReading
            // consumes them in.
            _streamWriter.Write((byte) ValueType.Int);
            _streamWriter.Write(combinedKey);
            _streamWriter.Write(value);
        }

        public void WriteLong(string category, string key, long value)
        {
            var combinedKey = category + "_" + key;
            _streamWriter.Write((byte) ValueType.Long);
            _streamWriter.Write(combinedKey);
            _streamWriter.Write(value);
        }

        public void WriteString(string category, string key, string value)
        {
            var combinedKey = category + "_" + key;
            _streamWriter.Write((byte) ValueType.String);
            _streamWriter.Write(combinedKey);
            _streamWriter.Write(value);
        }

        public void CommitWriting()
        {
            // The End byte stops the read loop. A file without it runs the reader past the end of
            // the stream, which throws.
            _streamWriter.Write((byte) ValueType.End);
            _streamWriter.Close();
            _fileStream.Close();
        }
        
        public void PrepareForReading()
        {
            // FileMode.Open throws if the file is missing; SaveBox checks HasData before calling
            // this.
            _fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
            _streamReader = new BinaryReader(_fileStream, Encoding.ASCII);
            try {
                _ints.Clear();
                _longs.Clear();
                _strings.Clear();
                // If the first byte is not Start, nothing is loaded and every read returns its
                // default.
                var read = _streamReader.ReadByte() == (byte) ValueType.Start;
                if (read) {
                    var cont = true;
                    do {
                        var valueType = (ValueType) _streamReader.ReadByte();
                        switch (valueType) {
                            case ValueType.Int:
                                var c1 = _streamReader.ReadString();
                                var c2 = _streamReader.ReadInt32();
                                // Add throws on a repeated combined key, which aborts the load.
                                _ints.Add(c1, c2);
                                break;
                            case ValueType.Long:
                                var d1 = _streamReader.ReadString();
                                var d2 = _streamReader.ReadInt64();
                                _longs.Add(d1, d2);
                                break;
                            case ValueType.String:
                                var s1 = _streamReader.ReadString();
                                var s2 = _streamReader.ReadString();
                                _strings.Add(s1, s2);
                                break;
                            case ValueType.End:
                                cont = false;
                                break;
                            case ValueType.Start:
                            default:
                                // A second Start or an unknown tag throws. The finally block still
                                // closes the streams, but entries read so far stay in the
                                // dictionaries.
                                throw new ArgumentOutOfRangeException();
                        }
                    } while (cont);
                }
            } finally {
                _streamReader.Close();
                _fileStream.Close();
            }
        }

        [Pure]
        public int ReadInt(string category, string key)
        {
            var combinedKey = category + "_" + key;
            // A missing key yields 0 instead of throwing.
            return _ints.ContainsKey(combinedKey) ? _ints[combinedKey] : 0;
        }

        public long ReadLong(string category, string key)
        {
            var combinedKey = category + "_" + key;
            return _longs.ContainsKey(combinedKey) ? _longs[combinedKey] : 0;
        }

        [Pure]
        public string ReadString(string category, string key)
        {
            var combinedKey = category + "_" + key;
            // A missing string yields "", which SaveBox treats as an empty key list.
            return _strings.ContainsKey(combinedKey) ? _strings[combinedKey] : "";
        }

        public void CommitReading()
        {
            // After this call every read returns its default until the next PrepareForReading.
            _ints.Clear();
            _longs.Clear();
            _strings.Clear();
        }
        #endregion

        /// <summary>
        /// In-memory tag values written as single bytes; TextFileSaveProvider declares the same
        /// set.
        /// </summary>
        private enum ValueType : byte
        {
            Int = 0b1, String = 0b10, Long = 0b11, Start = 0b1000_1001, End = 0b1000_1010
        }
    }
}
