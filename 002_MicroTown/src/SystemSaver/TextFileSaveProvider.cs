/*
 * Uses the binary provider's record format, written as ASCII text lines: a START line, three lines
 * per entry (type name, "category_key", value), then END with no trailing newline.
 * PrepareForWriting rotates three backup copies before recreating the file. PrepareForReading
 * parses every record into dictionaries, which ReadInt, ReadLong and ReadString query with
 * defaults of 0, 0 and "" until CommitReading clears them. ValueTypeToString and StringToValueType
 * convert record tags to and from their text names, so the numeric enum values never reach the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JetBrains.Annotations;

namespace SystemSaver
{
    public class TextFileSaveProvider : ISaveProvider
    {
        
#pragma warning disable CS0618
        private enum ValueType : byte
        {
            Int = 0b1, String = 0b10, Long = 0b11, Start = 0b1000_1001, End = 0b1000_1010
        }
#pragma warning restore CS0618

        private readonly string _fileName;
        /// <summary>
        /// Open only between PrepareForWriting and CommitWriting, or within PrepareForReading.
        /// </summary>
        private FileStream _fileStream;
        private StreamWriter _streamWriter;
        private StreamReader _streamReader;
        /// <summary>
        /// Parsed values, keyed by "category_key".
        /// </summary>
        private readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        private readonly Dictionary<string, long> _longs = new Dictionary<string, long>();
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        public TextFileSaveProvider([NotNull] string fileName)
        {
            _fileName = fileName;
        }

        #region Save Provider
        public bool HasData()
        {
            return File.Exists(_fileName);
        }

        /// <summary>
        /// The oldest backup is shifted first so nothing is overwritten before it has been copied
        /// on. FileMode.Create then truncates the current save.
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
            // With ASCII encoding, characters outside ASCII are written as '?'.
            _streamWriter = new StreamWriter(_fileStream, Encoding.ASCII);
            _streamWriter.WriteLine(ValueTypeToString(ValueType.Start));
        }
        
        public void WriteInt(string category, string key, int value)
        {
            // For example, category "town" with key "pop" gives the combined key "town_pop".
            var combinedKey = category + "_" + key;
            _streamWriter.WriteLine(ValueTypeToString(ValueType.Int));
            _streamWriter.WriteLine(combinedKey);
            _streamWriter.WriteLine(value);
        }

        public void WriteLong(string category, string key, long value)
        {
            var combinedKey = category + "_" + key;
            _streamWriter.WriteLine(ValueTypeToString(ValueType.Long));
            _streamWriter.WriteLine(combinedKey);
            _streamWriter.WriteLine(value);
        }

        public void WriteString(string category, string key, string value)
        {
            var combinedKey = category + "_" + key;
            _streamWriter.WriteLine(ValueTypeToString(ValueType.String));
            _streamWriter.WriteLine(combinedKey);
            // String values must fit on one line, because reading takes exactly one ReadLine per
            // field.
            _streamWriter.WriteLine(value);
        }

        public void CommitWriting()
        {
            // Uses Write, not WriteLine, so the file ends without a newline; ReadLine still
            // returns "END".
            _streamWriter.Write(ValueTypeToString(ValueType.End));
            _streamWriter.Close();
            _fileStream.Close();
        }

        public void PrepareForReading()
        {
            _fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
            _streamReader = new StreamReader(_fileStream, Encoding.ASCII);
            try {
                _ints.Clear();
                _longs.Clear();
                _strings.Clear();
                // ReadLine returns null at end of file, which StringToValueType rejects, so an
                // empty file throws instead of loading nothing.
                var read = StringToValueType(_streamReader.ReadLine()) == ValueType.Start;
                if (read) {
                    var cont = true;
                    do {
                        var valueType = StringToValueType(_streamReader.ReadLine());
                        switch (valueType) {
                            case ValueType.Int:
                                var c1 = _streamReader.ReadLine();
                                // int.Parse throws FormatException on a non-numeric line, aborting
                                // the load.
                                var c2 = int.Parse(_streamReader.ReadLine());
                                _ints.Add(c1, c2);
                                break;
                            case ValueType.Long:
                                var d1 = _streamReader.ReadLine();
                                var d2 = long.Parse(_streamReader.ReadLine());
                                _longs.Add(d1, d2);
                                break;
                            case ValueType.String:
                                var s1 = _streamReader.ReadLine();
                                var s2 = _streamReader.ReadLine();
                                // Add throws on a repeated combined key.
                                _strings.Add(s1, s2);
                                break;
                            case ValueType.End:
                                cont = false;
                                break;
                            case ValueType.Start:
                            default:
                                // A misplaced START or an unknown tag throws. The finally block
                                // closes the streams, but values read so far stay in the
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
            return _longs.ContainsKey(combinedKey) ? _longs[combinedKey] : 0L;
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

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private string ValueTypeToString(ValueType valueType)
        {
            switch (valueType)
            {
                case ValueType.Int:
                    return "Int";
                case ValueType.String:
                    return "String";
                case ValueType.Long:
                    return "Long";
                case ValueType.Start:
                    return "START";
                case ValueType.End:
                    return "END";
                default:
                    throw new ArgumentOutOfRangeException(nameof(valueType), valueType, null);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private ValueType StringToValueType(string str)
        {
            // The string switch is case-sensitive, and a null line falls to default, so unknown,
            // missing or differently cased tags throw.
            switch (str)
            {
                case "Int":
                    return ValueType.Int;
                case "String":
                    return ValueType.String;
                case "Long":
                    return ValueType.Long;
                case "START":
                    return ValueType.Start;
                case "END":
                    return ValueType.End;
                default:
                    throw new ArgumentOutOfRangeException(nameof(str), str, null);
            }
        }
    }
}
