// Stand-in for Unity's UnityEngine.GameObject: a named holder of components in a real hierarchy,
// activation that sends Awake/OnEnable/OnDisable as Unity does, lookups by name and type.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool placeholder;
        internal bool asset;
        private bool active = true;
        private Transform ownTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        internal GameObject(string name, bool rect, bool active = true)
        {
            this.name = name;
            this.active = active;
            ownTransform = rect ? new RectTransform() : new Transform();
            Attach(ownTransform);
            sceneData = SceneManager.TargetScene;
            Player.GameObjects.Add(this);
        }

        public Transform transform
        {
            get { return ownTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject.sceneData); }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = ownTransform; t != null; t = t.parent)
                {
                    if (!t.gameObject.active || t.gameObject.asset) return false;
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            var was = activeInHierarchy;
            active = value;
            var now = activeInHierarchy;
            if (!was && now) Player.Activate(this);
            else if (was && !now) Player.Deactivate(this);
        }

        public static GameObject Find(string name)
        {
            var path = name.Trim('/').Split('/');
            foreach (var go in Player.GameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                var t = go.transform;
                var i = path.Length - 1;
                while (i >= 0 && t != null && t.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>();
            return go;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(ownTransform is RectTransform)) UseRectTransform();
                return ownTransform;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (activeInHierarchy) Player.Wake(component);
            return component;
        }

        // UI components need a RectTransform: it takes the place of the plain Transform, as in Unity.
        private void UseRectTransform()
        {
            var old = ownTransform;
            var rect = new RectTransform { owner = this, parentTransform = old.parentTransform };
            if (old.parentTransform != null) old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = rect;
            foreach (var child in old.children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            rect.localPosition = old.localPosition;
            rect.localRotationValue = old.localRotationValue;
            rect.localScaleValue = old.localScaleValue;
            components[components.IndexOf(old)] = rect;
            old.destroyed = true;
            ownTransform = rect;
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour) Player.Behaviours.Add(behaviour);
        }

        public T GetComponent<T>()
        {
            var found = GetComponent(typeof(T));
            return found == null ? default(T) : (T)(object)found;
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component)) return component;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var component in components)
            {
                if (!component.destroyed && component is T match) results.Add(match);
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var component in go.components)
            {
                if (!component.destroyed && component is T match) result.Add(match);
            }
            foreach (var child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            var all = GetComponentsInParent<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                foreach (var component in t.gameObject.components)
                {
                    if (!component.destroyed && component is T match) result.Add(match);
                }
            }
            return result.ToArray();
        }
    }
}
