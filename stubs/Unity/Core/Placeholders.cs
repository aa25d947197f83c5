// Stand-in for the art and prefabs that Unity scenes would hold: each empty public or [SerializeField] field of an
// engine-object type gets a blank object named after the field (arrays and lists a few), nesting bounded.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class Placeholders
    {
        private const int MaxDepth = 4;
        private const int ListSize = 3;
        private const int MaxObjects = 2000;
        private static int count;

        public static void Fill(Object obj)
        {
            count = 0;
            if (obj is GameObject go)
            {
                foreach (var component in go.components.ToArray()) Fill(component, 0);
            }
            else if (obj != null)
            {
                Fill(obj, 0);
            }
        }

        // A blank asset of the asked type, as Resources and asset bundles hand out: prefabs are inactive templates
        // outside every scene, to be instantiated.
        public static Object Asset(Type type, string name, int depth = 0)
        {
            if (depth == 0) count = 0;
            if (type.IsAbstract) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, type == typeof(RectTransform), true) { asset = true, placeholder = true, sceneData = null };
                if (type == typeof(GameObject)) return go;
                var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.AddComponent(type);
                Fill(component, 0);
                return component;
            }
            Object made;
            if (type == typeof(Sprite)) made = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D) || type == typeof(Texture)) made = new Texture2D(100, 100);
            else if (type == typeof(Material)) made = new Material(Shader.Find("Standard"));
            else if (type == typeof(TextAsset)) made = new TextAsset("");
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) made = ScriptableObject.CreateInstance(type);
            else if (!type.IsAbstract && type != typeof(Object) && type.GetConstructor(Type.EmptyTypes) != null) made = (Object)Activator.CreateInstance(type);
            else return null;
            made.name = name;
            if (made is ScriptableObject) Fill(made, depth);
            return made;
        }

        private static void Fill(Object obj, int depth)
        {
            if (depth >= MaxDepth) return;
            var parent = (obj as Component)?.transform;
            FillFields(obj, parent, depth);
        }

        private static void FillFields(object target, Transform parent, int depth)
        {
            foreach (var field in Cloner.SerializedFields(target.GetType()))
            {
                if (Cloner.IsEngineType(field.DeclaringType)) continue;
                var type = field.FieldType;
                var current = field.GetValue(target);
                if (type.IsArray && Fillable(type.GetElementType()))
                {
                    if (current != null && ((Array)current).Length > 0) continue;
                    var array = Array.CreateInstance(type.GetElementType(), ListSize);
                    for (var i = 0; i < ListSize; i++) array.SetValue(Make(type.GetElementType(), field.Name + i, parent, depth), i);
                    field.SetValue(target, array);
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Fillable(type.GetGenericArguments()[0]))
                {
                    if (current != null && ((IList)current).Count > 0) continue;
                    var list = (IList)Activator.CreateInstance(type);
                    for (var i = 0; i < ListSize; i++) list.Add(Make(type.GetGenericArguments()[0], field.Name + i, parent, depth));
                    field.SetValue(target, list);
                }
                else if (Fillable(type) && (current == null || (current is Object o && !o)))
                {
                    field.SetValue(target, Make(type, field.Name, parent, depth));
                }
            }
        }

        private static bool Fillable(Type type)
        {
            if (type.IsAbstract || type.ContainsGenericParameters) return false;
            if (typeof(Object).IsAssignableFrom(type)) return type != typeof(Object);
            // Unity deserializes an empty curve into a curve field.
            if (type == typeof(AnimationCurve)) return true;
            return type.IsClass && type.IsSerializable && !Cloner.IsEngineType(type) && !typeof(IEnumerable).IsAssignableFrom(type)
                   && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        private static object Make(Type type, string name, Transform parent, int depth)
        {
            if (++count > MaxObjects) return null;
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                // Built inactive so that the fields are filled before Awake, as a scene's objects are. A UI component's
                // object is laid out by a RectTransform.
                var rect = type == typeof(RectTransform) || parent is RectTransform || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type);
                var go = new GameObject(name, rect, false) { placeholder = true };
                if (parent != null) go.transform.SetParent(parent, false);
                object made = go;
                if (type != typeof(GameObject))
                {
                    var component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                    Fill(component, depth + 1);
                    // A scene's renderer (a particle system's too) comes with the material of its art: a blank one here.
                    foreach (var renderer in go.GetComponents<Renderer>())
                    {
                        if (renderer.sharedMaterial == null) renderer.sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
                    }
                    made = component;
                }
                go.SetActive(true);
                return made;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Asset(type, name, depth + 1);
            if (depth + 1 >= MaxDepth) return null;
            var plain = Activator.CreateInstance(type);
            FillFields(plain, parent, depth + 1);
            return plain;
        }
    }
}
