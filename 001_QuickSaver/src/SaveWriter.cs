namespace QuickSaver
{
	/// <summary>
	/// Where a Saver writes its values. Values are written in the order the Saver produces them,
	/// between one StartWriting and one FinishWriting, and a SaveReader reads them back in the
	/// same order.
	/// </summary>
	public abstract class SaveWriter
	{
		public abstract void StartWriting();
		public abstract void FinishWriting();

		public abstract void WriteIntValue(int value);
		public abstract void WriteLongValue(long value);
		public abstract void WriteByteValue(byte value);
		public abstract void WriteFloatValue(float value);
		public abstract void WriteDoubleValue(double value);
		public abstract void WriteBoolValue(bool value);
		/// <summary>
		/// Must accept null, which the matching reader gives back as null.
		/// </summary>
		public abstract void WriteStringValue(string value);
	}
}
