// Stand-in for Unity's Object.Instantiate: deep-copies a GameObject hierarchy with its components, copying the fields
// Unity would serialize (all fields of engine types) and remapping references that point inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();

        public static T Clone<T>(T original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose) where T : Object
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)New(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }

            var clone = CopyTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component component && !(component is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
            }
            clone.name = source.name + "(Clone)";
            if (parent != null)
            {
                var worldPosition = source.transform.position;
                var worldRotation = source.transform.rotation;
                clone.transform.SetParent(parent, false);
                if (worldSpace)
                {
                    clone.transform.position = worldPosition;
                    clone.transform.rotation = worldRotation;
                }
            }
            if (pose != null)
            {
                clone.transform.position = pose.Item1;
                clone.transform.rotation = pose.Item2;
            }
            if (source.placeholder)
            {
                clone.placeholder = true;
                foreach (var component in clone.components.ToArray()) Placeholders.Fill(component);
            }
            if (source.activeSelf) clone.SetActive(true);
            return (T)map[original];
        }

        // The copy of the root starts inactive so that no message is sent before the fields are copied.
        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform, map.Count == 0 ? false : source.activeSelf)
            {
                layer = source.layer,
                tag = source.tag
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            CopyTransform(source.transform, copy.transform);
            foreach (var component in source.components)
            {
                if (component is Transform || component.destroyed) continue;
                var target = (Component)New(component.GetType());
                if (component is Behaviour behaviour) ((Behaviour)target).enabledSelf = behaviour.enabledSelf;
                copy.Attach(target);
                map[component] = target;
            }
            foreach (var child in source.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                var childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyTransform(Transform source, Transform target)
        {
            target.localRotationValue = source.localRotationValue;
            target.localScaleValue = source.localScaleValue;
            target.localPositionValue = source.localPositionValue;
            if (source is RectTransform from && target is RectTransform to)
            {
                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;
                to.pivot = from.pivot;
                to.sizeDelta = from.sizeDelta;
                to.anchoredPosition = from.anchoredPosition;
            }
        }

        private static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        // The fields Unity serializes: every field of an engine type; public or [SerializeField] fields of game types.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                var engine = IsEngineType(t);
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsInitOnly && !engine) || field.IsNotSerialized) continue;
                    if (engine || field.IsPublic || field.IsDefined(typeof(SerializeField), true)) yield return field;
                }
            }
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                var value = CopyValue(field.GetValue(source), map, depth);
                if (value != Skip) field.SetValue(target, value);
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            var type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is Delegate || value is UnityEventBase || depth > 10) return Skip;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++)
                {
                    var element = CopyValue(array.GetValue(i), map, depth + 1);
                    copy.SetValue(element == Skip ? array.GetValue(i) : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    var element = CopyValue(item, map, depth + 1);
                    copy.Add(element == Skip ? item : element);
                }
                return copy;
            }
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    var element = CopyValue(entry.Value, map, depth + 1);
                    copy[entry.Key] = element == Skip ? entry.Value : element;
                }
                return copy;
            }
            if (type.IsSerializable && !(value is IEnumerable))
            {
                var copy = New(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
