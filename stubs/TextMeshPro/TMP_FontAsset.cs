// Stand-in for TextMeshPro (TMPro.TMP_FontAsset), written from this game's calls: a plain font asset.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
