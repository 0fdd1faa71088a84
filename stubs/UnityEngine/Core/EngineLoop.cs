// Stand-in for Unity's engine (its player loop, which the engine runs itself), written from this game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The engine's frame loop, which a host calls once per frame in place of the engine: scene
    /// loads advance, Start reaches new scripts, then Update and LateUpdate.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        // Set while a scene is built: its scripts wake together once all its objects exist.
        internal static bool holdAwake;

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            Time.BeginFrame(deltaTime);
            SceneManager.AdvanceLoads();
            RunStarts();
            Send(m => m.Update);
            Send(m => m.LateUpdate);
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// <summary>The application gains or loses focus: OnApplicationFocus reaches every live script.</summary>
        public static void SetFocus(bool hasFocus)
        {
            foreach (var behaviour in behaviours.ToArray())
                if (behaviour.live && !behaviour.destroyed) Send(behaviour, MessagesOf(behaviour).OnApplicationFocus, hasFocus);
        }

        /// <summary>
        /// Destroys every object (OnDisable / OnDestroy are sent), drops pending scene loads
        /// and sets the time back to zero. Registered scenes stay registered.
        /// </summary>
        public static void Reset()
        {
            foreach (var gameObject in gameObjects.ToArray())
                if (!gameObject.destroyed && gameObject.transform.parent == null) DestroyNow(gameObject);
            gameObjects.Clear();
            behaviours.Clear();
            SceneManager.ResetLoads();
            Time.Reset();
            holdAwake = false;
        }

        // ---- messages ----

        private sealed class Messages
        {
            /// <summary>
            /// Only these eight messages are ever looked up and sent, so scripts here never receive
            /// FixedUpdate, OnApplicationPause, OnApplicationQuit or the other messages Unity also
            /// sends.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationFocus;
        }

        private static readonly Dictionary<Type, Messages> MessageCache = new Dictionary<Type, Messages>();

        private static Messages MessagesOf(MonoBehaviour behaviour)
        {
            var type = behaviour.GetType();
            if (MessageCache.TryGetValue(type, out var messages)) return messages;
            messages = new Messages
            {
                Awake = FindMessage(type, "Awake"),
                OnEnable = FindMessage(type, "OnEnable"),
                Start = FindMessage(type, "Start"),
                Update = FindMessage(type, "Update"),
                LateUpdate = FindMessage(type, "LateUpdate"),
                OnDisable = FindMessage(type, "OnDisable"),
                OnDestroy = FindMessage(type, "OnDestroy"),
                OnApplicationFocus = FindMessage(type, "OnApplicationFocus", typeof(bool)),
            };
            MessageCache[type] = messages;
            return messages;
        }

        private static MethodInfo FindMessage(Type type, string name, params Type[] parameters)
        {
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, flags, null, parameters, null);
                if (method != null && !method.IsAbstract && !method.ContainsGenericParameters) return method;
            }
            return null;
        }

        // Sends a message; an exception is logged and the loop goes on, as the engine does.
        private static void Send(MonoBehaviour behaviour, MethodInfo method, params object[] arguments)
        {
            if (method == null) return;
            try
            {
                // The return value is dropped, so a Start declared to return IEnumerator never
                // runs its body here, whereas Unity runs such a Start as a coroutine.
                method.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static void Send(Func<Messages, MethodInfo> message)
        {
            foreach (var behaviour in behaviours.ToArray())
            {
                if (!behaviour.live || !behaviour.started || behaviour.destroyed) continue;
                Send(behaviour, message(MessagesOf(behaviour)));
            }
        }

        private static void RunStarts()
        {
            bool any;
            do
            {
                any = false;
                foreach (var behaviour in behaviours.ToArray())
                {
                    if (!behaviour.live || behaviour.started || behaviour.destroyed) continue;
                    behaviour.started = true;
                    any = true;
                    Send(behaviour, MessagesOf(behaviour).Start);
                }
            } while (any);
        }

        // Awake, then OnEnable if the script is enabled: the script comes alive on an active object.
        internal static void Awaken(MonoBehaviour behaviour)
        {
            if (behaviour.awoken || holdAwake) return;
            behaviour.awoken = true;
            Send(behaviour, MessagesOf(behaviour).Awake);
            if (!behaviour.destroyed && !behaviour.live && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.live = true;
                Send(behaviour, MessagesOf(behaviour).OnEnable);
            }
        }

        // The object has just become active in the hierarchy.
        internal static void Activate(GameObject gameObject)
        {
            if (gameObject.destroyed || !gameObject.activeInHierarchy) return;
            foreach (var component in gameObject.components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour) || behaviour.destroyed) continue;
                if (!behaviour.awoken) Awaken(behaviour);
                else if (behaviour.enabled && !behaviour.live && gameObject.activeInHierarchy)
                {
                    behaviour.live = true;
                    Send(behaviour, MessagesOf(behaviour).OnEnable);
                }
            }
            foreach (var child in gameObject.transform.children.ToArray()) Activate(child.gameObject);
        }

        // The object has just become inactive in the hierarchy.
        internal static void Deactivate(GameObject gameObject)
        {
            foreach (var component in gameObject.components.ToArray())
            {
                if (!(component is MonoBehaviour behaviour) || !behaviour.live) continue;
                behaviour.live = false;
                Send(behaviour, MessagesOf(behaviour).OnDisable);
            }
            foreach (var child in gameObject.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour behaviour)
        {
            if (!behaviour.gameObject.activeInHierarchy) return;
            if (behaviour.enabled && !behaviour.live)
            {
                if (!behaviour.awoken) Awaken(behaviour);
                else
                {
                    behaviour.live = true;
                    Send(behaviour, MessagesOf(behaviour).OnEnable);
                }
            }
            else if (!behaviour.enabled && behaviour.live)
            {
                behaviour.live = false;
                Send(behaviour, MessagesOf(behaviour).OnDisable);
            }
        }

        // ---- destruction ----

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject gameObject:
                    var all = new List<GameObject>();
                    Collect(gameObject, all);
                    if (gameObject.activeInHierarchy) Deactivate(gameObject);
                    foreach (var g in all)
                        foreach (var component in g.components.ToArray())
                            if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed)
                                Send(behaviour, MessagesOf(behaviour).OnDestroy);
                    gameObject.transform.SetParentQuietly(null);
                    foreach (var g in all)
                    {
                        foreach (var component in g.components) component.destroyed = true;
                        g.destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                    break;
                case Component component:
                    if (component is MonoBehaviour mono)
                    {
                        if (mono.live)
                        {
                            mono.live = false;
                            Send(mono, MessagesOf(mono).OnDisable);
                        }
                        if (mono.awoken) Send(mono, MessagesOf(mono).OnDestroy);
                    }
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        private static void Collect(GameObject gameObject, List<GameObject> all)
        {
            all.Add(gameObject);
            foreach (var child in gameObject.transform.children) Collect(child.gameObject, all);
        }

        // ---- transform replacement ----

        // AddComponent<RectTransform> on an object with a plain Transform replaces it, keeping its
        // place in the hierarchy and its children.
        internal static Component ReplaceTransform(GameObject gameObject, Type transformType)
        {
            var old = gameObject.transformComponent;
            if (transformType.IsInstanceOfType(old)) return old;
            var replacement = (Transform)Activator.CreateInstance(transformType, true);
            replacement.Attach(gameObject);
            var oldParent = old.parent;
            var index = oldParent != null ? oldParent.children.IndexOf(old) : -1;
            replacement.SetParentQuietly(oldParent, index);
            old.SetParentQuietly(null);
            old.CopyLocalValuesTo(replacement);
            foreach (var child in old.children.ToArray()) child.SetParentQuietly(replacement);
            gameObject.components[gameObject.components.IndexOf(old)] = replacement;
            gameObject.transformComponent = replacement;
            old.destroyed = true;
            return replacement;
        }

        // ---- Instantiate ----

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object x, Object y) => ReferenceEquals(x, y);
            public int GetHashCode(Object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source;
            switch (original)
            {
                case GameObject g: source = g; break;
                case Component c: source = c.gameObject; break;
                default:
                    // This makes a plain copy of every field, private and unserialized ones
                    // included, with lists and other references shared with the original; Unity
                    // copies such an object through serialization instead.
                    var copy = (Object)MemberwiseCloneMethod.Invoke(original, null);
                    copy.instanceId = Object.NewInstanceId();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }

            var map = new Dictionary<Object, Object>(new ReferenceComparer());
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CreateClones(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);

            var rootTransform = root.transform;
            var sourceTransform = source.transform;
            if (parent != null) rootTransform.SetParentQuietly(parent);
            if (parent == null ? sourceTransform.parent != null : worldPositionStays)
                rootTransform.SetWorld(sourceTransform.position, sourceTransform.rotation, sourceTransform.lossyScale);
            if (root.activeInHierarchy) Activate(root);
            return map[original];
        }

        private static GameObject CreateClones(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var clone = new GameObject(source.name, source.activeSelf);
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            transform.Attach(clone);
            clone.transformComponent = transform;
            clone.components.Add(transform);
            source.transform.CopyLocalValuesTo(transform);
            map[source] = clone;
            map[source.transform] = transform;
            foreach (var component in source.components)
            {
                if (component is Transform) continue;
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                clone.components.Add(copy);
                if (component is Behaviour behaviour) ((Behaviour)copy).SetEnabledQuietly(behaviour.enabled);
                if (copy is MonoBehaviour mono) behaviours.Add(mono);
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (var child in source.transform.children)
            {
                var childClone = CreateClones(child.gameObject, map, pairs);
                childClone.transform.SetParentQuietly(transform);
            }
            return clone;
        }

        // The fields the engine would serialize are copied: public or [SerializeField] ones (every
        // field for the engine's own stand-in types), with references to objects inside the cloned
        // hierarchy pointed at their clones and lists, arrays and [Serializable] classes copied.
        // The others keep the values the constructor gave them.
        private static readonly Type[] CoreTypes =
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform),
            typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject), typeof(object)
        };

        private static readonly Dictionary<Type, List<FieldInfo>> FieldCache = new Dictionary<Type, List<FieldInfo>>();
        private static readonly object Skip = new object();

        private static List<FieldInfo> CopiedFields(Type type)
        {
            if (FieldCache.TryGetValue(type, out var fields)) return fields;
            fields = new List<FieldInfo>();
            for (var t = type; t != null && Array.IndexOf(CoreTypes, t) < 0; t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (field.IsInitOnly || field.IsNotSerialized) continue;
                    if (!engineType && !field.IsPublic && !HasSerializeAttribute(field)) continue;
                    fields.Add(field);
                }
            }
            FieldCache[type] = fields;
            return fields;
        }

        private static bool HasSerializeAttribute(FieldInfo field)
        {
            foreach (var attribute in field.CustomAttributes)
            {
                var name = attribute.AttributeType.Name;
                if (name == "SerializeField" || name == "SerializeFieldAttribute" || name == "OdinSerializeAttribute" || name == "SerializeReference")
                    return true;
            }
            return false;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var field in CopiedFields(source.GetType()))
            {
                var value = CopyValue(field.GetValue(source), map, depth);
                if (value != Skip) field.SetValue(target, value);
            }
        }

        // Values the engine can't serialize (delegates, dictionaries, other classes) are skipped,
        // so that a clone never shares them with its original.
        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null reference stays null in the clone; Unity's serializer instead gives null
            // fields of [Serializable] classes, lists and arrays a new empty instance.
            if (value == null) return null;
            if (value is Object unityObject) return map.TryGetValue(unityObject, out var mapped) ? mapped : unityObject;
            if (value is Delegate || depth > 8) return Skip;
            var type = value.GetType();
            // Decimal values are copied here, though Unity's serializer does not store decimal
            // fields.
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
            if (value is Array array && array.Rank == 1)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    var item = CopyValue(array.GetValue(i), map, depth + 1);
                    if (item == Skip) return Skip;
                    copy.SetValue(item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    var item = CopyValue(element, map, depth + 1);
                    if (item == Skip) return Skip;
                    copy.Add(item);
                }
                return copy;
            }
            var assemblyName = type.Assembly.GetName().Name;
            var systemType = type.Assembly == typeof(object).Assembly || assemblyName.StartsWith("System") || assemblyName == "netstandard";
            if (type.IsValueType && (type.IsSerializable || type.Assembly == typeof(Object).Assembly) && !systemType)
            {
                CopyFields(value, value, map, depth + 1); // value is already a boxed copy
                return value;
            }
            // Any other struct is copied whole, private fields included, whether or not it is
            // [Serializable] and system structs such as DateTime too; Unity's serializer leaves
            // such fields out, so there the clone keeps the value its constructor gave.
            if (type.IsValueType) return value;
            if (!type.IsSerializable || systemType) return Skip;
            var clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : FormatterServices.GetUninitializedObject(type);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
