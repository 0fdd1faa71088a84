using System.IO;

namespace QuickSaver
{
	/// <summary>
	/// Writes the values to a binary file. The file is created (or truncated) in StartWriting and
	/// only complete after FinishWriting, which flushes and closes it.
	/// </summary>
	public class BinaryFileSaveWriter : SaveWriter
	{
		private readonly string _fileName;
		private FileStream _fileStream;
		private BinaryWriter _streamWriter;

		public BinaryFileSaveWriter(string fileName)
		{
			_fileName = fileName;
		}

		public override void StartWriting()
		{
			_fileStream = new FileStream(_fileName, FileMode.Create, FileAccess.Write);
			_streamWriter = new BinaryWriter(_fileStream);
		}

		public override void FinishWriting()
		{
			_streamWriter.Close();
			_fileStream.Close();
		}

		public override void WriteIntValue(int value)
		{
			_streamWriter.Write(value);
		}

		public override void WriteLongValue(long value)
		{
			_streamWriter.Write(value);
		}

		public override void WriteByteValue(byte value)
		{
			_streamWriter.Write(value);
		}

		public override void WriteFloatValue(float value)
		{
			_streamWriter.Write(value);
		}

		public override void WriteDoubleValue(double value)
		{
			_streamWriter.Write(value);
		}

		public override void WriteBoolValue(bool value)
		{
			_streamWriter.Write(value);
		}

		/// <summary>
		/// BinaryWriter cannot write a null string, so a flag telling whether a string follows
		/// comes first.
		/// </summary>
		public override void WriteStringValue(string value)
		{
			_streamWriter.Write(value != null);
			if (value != null)
				_streamWriter.Write(value);
		}
	}
}
