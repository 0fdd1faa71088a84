// Stand-in for Unity's engine (UnityEngine.KeyCode), written from this game's calls.
namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's keys, each with Unity's own value.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Tab = 9,
        Period = 46,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        BackQuote = 96,
        A = 97,
        C = 99,
        E = 101,
        H = 104,
        K = 107,
        M = 109,
        N = 110,
        R = 114,
        Delete = 127,
        Insert = 277,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        LeftShift = 304,
        LeftControl = 306,
        LeftAlt = 308,
        AltGr = 313
    }
}
