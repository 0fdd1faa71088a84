// Stand-in for Unity's engine (UnityEngine.Object), written from this game's calls.

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null, as in the
    /// engine; DestroyImmediate takes effect at once.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Gives each object an id from a shared counter, used as its hash code, and passes cloning
        /// and destruction to EngineLoop.
        /// </summary>
        private static int _nextInstanceId = 1;

        private string _name;
        internal int instanceId = _nextInstanceId++;
        internal bool destroyed;

        internal static int NewInstanceId() => _nextInstanceId++;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public static bool operator ==(Object x, Object y)
        {
            var xNull = (object)x == null || x.destroyed;
            var yNull = (object)y == null || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => exists != null;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineLoop.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)EngineLoop.Clone(original, parent, instantiateInWorldSpace);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            EngineLoop.DestroyNow(obj);
        }
    }
}
