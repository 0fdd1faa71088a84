// Stand-in for Unity's engine (UnityEngine.Scripting.PreserveAttribute; this game imports the namespace and uses nothing from it).
using System;

namespace UnityEngine.Scripting
{
    public class PreserveAttribute : Attribute
    {
    }
}
