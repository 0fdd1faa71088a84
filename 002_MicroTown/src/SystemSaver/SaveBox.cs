/*
 * Collects named SaveBlobs and transfers them to and from an ISaveProvider. Upload writes the save
 * version under category "^", key "!", and the '&'-joined blob identifiers under "^", "^". For
 * each blob it then writes the blob's version and, for each value type, an '&'-joined key list
 * followed by the values. Download reverses this: it checks the stored version against an allowed
 * range, then uses the key lists to fetch values, so only keys named in a list are restored. Bools
 * are stored as the ints 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace SystemSaver
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "MemberCanBeMadeStatic.Global")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
    public class SaveBox
    {
        /// <summary>
        /// Set by Download from the stored save version; Upload takes its version as a parameter
        /// instead.
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Keyed by blob identifier; AppendBlob throws if an identifier is repeated.
        /// </summary>
        private readonly Dictionary<string, SaveBlob> _blobs = new Dictionary<string,SaveBlob>();

        public void Clear()
        {
            _blobs.Clear();
        }

        public void AppendBlob([NotNull] string identifier, [NotNull] SaveBlob blob)
        {
            _blobs.Add(identifier, blob);
        }

        [CanBeNull]
        public SaveBlob GetBlobFor([NotNull] string identifier)
        {
            return _blobs.ContainsKey(identifier) ? _blobs[identifier] : null;
        }

        public void Upload([NotNull] ISaveProvider saveProvider, int saveVersion)
        {
            saveProvider.PrepareForWriting();
            
            saveProvider.WriteInt("^", "!", saveVersion);
            var keys = _blobs.Keys.ToList();
            // Identifiers and value keys must not contain '&', because Download splits these lists
            // on it.
            var keyList = string.Join("&", keys.ToArray());
            saveProvider.WriteString("^", "^", keyList);
            
            foreach (var key in keys)
            {
                var blob = _blobs[key];
                // Each blob's entries use its identifier as the category, e.g. blob "town" with
                // key "pop" becomes "town_pop" in the provider.
                saveProvider.WriteInt(key, "!", blob.Version);

                // Ints
                keyList = string.Join("&", blob.ints.Keys.ToArray());
                // "^I", "^L", "^B" and "^S" hold the key lists for ints, longs, bools and strings,
                // which Download reads to know which keys to fetch.
                saveProvider.WriteString(key, "^I", keyList);
                foreach (var pair in blob.ints) {
                    saveProvider.WriteInt(key, pair.Key, pair.Value);
                }
                
                // Longs
                keyList = string.Join("&", blob.longs.Keys.ToArray());
                saveProvider.WriteString(key, "^L", keyList);
                foreach (var pair in blob.longs) {
                    saveProvider.WriteLong(key, pair.Key, pair.Value);
                }
                
                // Bools
                keyList = string.Join("&", blob.bools.Keys.ToArray());
                saveProvider.WriteString(key, "^B", keyList);
                foreach (var pair in blob.bools) {
                    saveProvider.WriteInt(key, pair.Key, pair.Value ? 1 : 0);
                }
                
                // Strings
                keyList = string.Join("&", blob.strings.Keys.ToArray());
                saveProvider.WriteString(key, "^S", keyList);
                foreach (var pair in blob.strings) {
                    saveProvider.WriteString(key, pair.Key, pair.Value);
                }
            }
            
            // Writes the end marker and closes the file; until this runs the save file is
            // incomplete.
            saveProvider.CommitWriting();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ConvertIfStatementToReturnStatement")]
        public DownloadResult Download([NotNull] ISaveProvider saveProvider, int minSaveVersion, int maxSaveVersion)
        {
            // Cleared first, so any failed or rejected download leaves the box empty.
            _blobs.Clear();
            if (!saveProvider.HasData()) {
                return DownloadResult.NoSave;
            }
            
            saveProvider.PrepareForReading();

            // With the providers shown, a missing version reads as 0, which counts as no save.
            Version = saveProvider.ReadInt("^", "!");
            if (Version <= 0) {
                saveProvider.CommitReading();
                return DownloadResult.NoSave;
            }
            // For example, with min 2 and max 4, a stored 1 gives VersionTooLow, 5 gives
            // VersionTooHigh and 3 loads.
            if (Version < minSaveVersion) {
                saveProvider.CommitReading();
                return DownloadResult.VersionTooLow;
            }
            if (Version > maxSaveVersion) {
                saveProvider.CommitReading();
                return DownloadResult.VersionTooHigh;
            }
            
            var keyString = saveProvider.ReadString("^", "^");
            // An empty list means no blobs. Splitting "" would instead produce one empty
            // identifier.
            if (keyString != "") {
                var keys = keyString.Split('&');
                foreach (var blobIdentifier in keys) {
                    // The blob version reads as 0 if it was never stored.
                    var blob = new SaveBlob(saveProvider.ReadInt(blobIdentifier, "!"));

                    // Ints
                    var keyList = saveProvider.ReadString(blobIdentifier, "^I");
                    if (keyList != "") {
                        var k = keyList.Split('&');
                        foreach (var key in k) {
                            blob.ints.Add(key, saveProvider.ReadInt(blobIdentifier, key));
                        }
                    }
                    
                    // Longs
                    keyList = saveProvider.ReadString(blobIdentifier, "^L");
                    if (keyList != "") {
                        var k = keyList.Split('&');
                        foreach (var key in k) {
                            blob.longs.Add(key, saveProvider.ReadLong(blobIdentifier, key));
                        }
                    }
                    
                    // Bools
                    keyList = saveProvider.ReadString(blobIdentifier, "^B");
                    if (keyList != "") {
                        var k = keyList.Split('&');
                        foreach (var key in k) {
                            // Only 1 maps to true; any other int, including 0 for a missing key,
                            // gives false.
                            blob.bools.Add(key, saveProvider.ReadInt(blobIdentifier, key) == 1);
                        }
                    }
                    
                    // Strings
                    keyList = saveProvider.ReadString(blobIdentifier, "^S");
                    if (keyList != "") {
                        var k = keyList.Split('&');
                        foreach (var key in k) {
                            blob.strings.Add(key, saveProvider.ReadString(blobIdentifier, key));
                        }
                    }
                    
                    _blobs.Add(blobIdentifier, blob);
                }
            }
            // Releases the provider's parsed values once every blob is built.
            saveProvider.CommitReading();
            return DownloadResult.Okay;
        }

        public enum DownloadResult
        {
            Okay, NoSave, VersionTooLow, VersionTooHigh
        }
    }
}
