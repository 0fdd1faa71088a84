using System;
using System.Collections;
using System.IO;
using QuickSaver;

namespace Tests.QuickSaver {
    // Saves through a real temp file and loads it back; the file is deleted after loading.
    internal static class SaveFile {
        public static string Write<T>(Saver<T> saver, T value) where T : class {
            var path = Path.Combine(Path.GetTempPath(), $"quicksaver-{Guid.NewGuid():N}.sav");
            saver.SaveAll(value, new BinaryFileSaveWriter(path));
            return path;
        }

        public static T Read<T>(Saver<T> saver, string path, bool ignoreHigherRevision = false, bool ignoreHigherVersion = false, params IEnumerable[] external) where T : class {
            try { return saver.LoadAll(new BinaryFileSaveReader(path), ignoreHigherRevision, ignoreHigherVersion, external); }
            finally { File.Delete(path); }
        }

        public static T RoundTrip<T>(Saver<T> saver, T value, params IEnumerable[] external) where T : class =>
            Read(saver, Write(saver, value), false, false, external);
    }
}
