namespace QuickSaver
{
	/// <summary>
	/// Where a Saver reads its values from, in the order a SaveWriter wrote them.
	/// </summary>
	public abstract class SaveReader
	{
		public abstract void StartReading();
		public abstract void FinishReading();

		public abstract int ReadIntValue();
		public abstract long ReadLongValue();
		public abstract byte ReadByteValue();
		public abstract bool ReadBoolValue();
		public abstract float ReadFloatValue();
		public abstract double ReadDoubleValue();
		/// <summary>
		/// Gives back null where null was written.
		/// </summary>
		public abstract string ReadStringValue();
	}
}
