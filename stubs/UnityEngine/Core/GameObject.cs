// Stand-in for Unity's engine (UnityEngine.GameObject), written from this game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object in the scene: a name, an active state and its components, the first of which is
    /// always its Transform (or RectTransform).
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineLoop.gameObjects.Add(this);
            transformComponent = new Transform();
            transformComponent.Attach(this);
            this.components.Add(transformComponent);
            foreach (var type in components) AddComponent(type);
        }

        // Used by Instantiate: no components yet, the clone's transform is added by the caller.
        internal GameObject(string name, bool activeSelf)
        {
            this.name = name;
            _activeSelf = activeSelf;
            EngineLoop.gameObjects.Add(this);
        }

        public Transform transform => transformComponent;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive in this stub, where reading
                // activeInHierarchy from a destroyed GameObject in Unity throws
                // MissingReferenceException.
                if (destroyed || !_activeSelf) return false;
                var parent = transformComponent.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this stub quietly does nothing, where Unity throws
            // MissingReferenceException.
            if (destroyed || _activeSelf == value) return;
            var wasActive = activeInHierarchy;
            _activeSelf = value;
            var isActive = activeInHierarchy;
            if (wasActive == isActive) return;
            if (isActive) EngineLoop.Activate(this);
            else EngineLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            // Unity throws MissingReferenceException here instead of InvalidOperationException.
            if (destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent asks for a type that can't be added: " + componentType);
            if (typeof(Transform).IsAssignableFrom(componentType))
                return EngineLoop.ReplaceTransform(this, componentType);
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineLoop.behaviours.Add(behaviour);
                if (activeInHierarchy) EngineLoop.Awaken(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
                if (component is T found) return found;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (var component in components)
                if (component is T found) result.Add(found);
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject gameObject, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            foreach (var component in gameObject.components)
                if (component is T found) result.Add(found);
            foreach (var child in gameObject.transformComponent.children)
                CollectInChildren(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (var current = transformComponent; current != null; current = current.parent)
            {
                if (!current.gameObject.activeInHierarchy) continue;
                var found = current.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }
}
