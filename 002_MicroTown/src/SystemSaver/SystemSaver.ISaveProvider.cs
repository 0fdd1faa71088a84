using JetBrains.Annotations;

namespace SystemSaver
{
    /// <summary>
    /// Describes a save provider responsible for primarily handling data save and otherwise auxillary responsibilities.
    /// </summary>
    public interface ISaveProvider
    {
        /// <inheritdoc cref="Provider.HasData"/>
        bool HasData();

        /// <inheritdoc cref="Provider.PrepareForWriting"/>
        void PrepareForWriting();

        /// <inheritdoc cref="Provider.WriteInt"/>
        void WriteInt([NotNull] string category, [NotNull] string key, int value);

        /// <inheritdoc cref="Provider.WriteLong"/>
        void WriteLong([NotNull] string category, [NotNull] string key, long value);

        /// <inheritdoc cref="Provider.WriteString"/>
        void WriteString([NotNull] string category, [NotNull] string key, [NotNull] string value);
        
        /// <inheritdoc cref="Provider.CommitWriting"/>
        void CommitWriting();

        /// <inheritdoc cref="Provider.PrepareForReading"/>
        void PrepareForReading();

        /// <inheritdoc cref="Provider.ReadInt"/>
        [JetBrains.Annotations.Pure]
        int ReadInt([NotNull] string category, [NotNull] string key);

        /// <inheritdoc cref="Provider.ReadLong"/>
        [JetBrains.Annotations.Pure]
        long ReadLong([NotNull] string category, [NotNull] string key);

        /// <inheritdoc cref="Provider.ReadString"/>
        [JetBrains.Annotations.Pure]
        string ReadString([NotNull] string category, [NotNull] string key);

        
        /// <inheritdoc cref="Provider.CommitReading"/>
        void CommitReading();
    }
}
