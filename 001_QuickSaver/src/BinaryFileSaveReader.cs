using System.IO;

namespace QuickSaver
{
	/// <summary>
	/// Reads the values of a file written by BinaryFileSaveWriter. The file is opened in
	/// StartReading and closed in FinishReading.
	/// </summary>
	public class BinaryFileSaveReader : SaveReader
	{
		private readonly string _fileName;
		private FileStream _fileStream;
		private BinaryReader _streamReader;

		public BinaryFileSaveReader(string fileName)
		{
			_fileName = fileName;
		}

		public override void StartReading()
		{
			_fileStream = new FileStream(_fileName, FileMode.Open, FileAccess.Read);
			_streamReader = new BinaryReader(_fileStream);
		}

		public override void FinishReading()
		{
			_streamReader.Close();
			_fileStream.Close();
		}

		public override int ReadIntValue()
		{
			return _streamReader.ReadInt32();
		}

		public override long ReadLongValue()
		{
			return _streamReader.ReadInt64();
		}

		public override byte ReadByteValue()
		{
			return _streamReader.ReadByte();
		}

		public override bool ReadBoolValue()
		{
			return _streamReader.ReadBoolean();
		}

		public override float ReadFloatValue()
		{
			return _streamReader.ReadSingle();
		}

		public override double ReadDoubleValue()
		{
			return _streamReader.ReadDouble();
		}

		/// <summary>
		/// The flag written before each string tells whether it was null.
		/// </summary>
		public override string ReadStringValue()
		{
			return _streamReader.ReadBoolean() ? _streamReader.ReadString() : null;
		}
	}
}
