// Stand-in for what Unity's scene serialization gives a component: filled inspector references, and Instantiate's copy of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Hosting;

namespace UnityEngine
{
    /// <summary>
    /// Fills a newly added game component's null serialized fields (public or [SerializeField]) the way a scene would:
    /// a field of one of the game's component types gets the existing object of that type if there is one; any other
    /// component type or GameObject gets a new blank child object (holding that component); other engine objects get
    /// a blank instance; arrays and lists become empty, strings "", [Serializable] classes a new instance.
    /// Stand-in (stubs assembly) components are not filled.
    /// </summary>
    internal static class SerializedFields
    {
        private static readonly Assembly s_Stubs = typeof(Object).Assembly;

        /// <summary>The serialized instance fields of the game's own classes in the type's hierarchy.</summary>
        internal static IEnumerable<FieldInfo> Of(Type type)
        {
            for (Type t = type; t != null && t.Assembly != s_Stubs && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        internal static void Fill(Component c)
        {
            if (c.GetType().Assembly == s_Stubs) return;
            foreach (FieldInfo f in Of(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                object value = ValueFor(f.FieldType, f.Name, c.gameObject);
                if (value != null) f.SetValue(c, value);
            }
        }

        private static object ValueFor(Type type, string name, GameObject owner)
        {
            if (typeof(Object).IsAssignableFrom(type)) return BlankObject(type, name, owner);
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (IsSerializableClass(type)) return Activator.CreateInstance(type, true);
            return null;
        }

        /// <summary>A plain [Serializable] class of the game or a stand-in (not a system or generic type).</summary>
        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly
                && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>
        /// A field left unassigned in a Unity scene stays null, with no object behind it. Here a
        /// GameObject or component field instead gets a blank child object, or the first live
        /// component of a game type. A ScriptableObject field gets a new instance, and another
        /// engine object gets a blank one.
        /// </summary>
        private static Object BlankObject(Type type, string name, GameObject owner)
        {
            if (type == typeof(GameObject)) return NewBlank(name, owner);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
                    return null;
                if (type.Assembly != s_Stubs)
                {
                    foreach (Component existing in Engine.LiveComponents())
                    {
                        if (type.IsInstanceOfType(existing)) return existing;
                    }
                }
                GameObject go = NewBlank(name, owner);
                return type == typeof(Transform) ? go.transform : go.AddComponent(type);
            }
            if (type.IsAbstract || type == typeof(Object)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            try
            {
                Object blank = Resources.Blank(type, 0, 0);
                if (blank != null) blank.name = name;
                return blank;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static GameObject NewBlank(string name, GameObject owner)
        {
            var go = new GameObject(name) { IsBlank = true };
            go.transform.SetParent(owner.transform, false);
            return go;
        }
    }

    /// <summary>Instantiate: copies a GameObject hierarchy with its components; references into the copied hierarchy point to the copies.</summary>
    internal static class Cloner
    {
        private static readonly Assembly s_Stubs = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)sourceGo == null)
            {
                Object copy = original.CloneShallow();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<GameObject, GameObject>>();
            GameObject root = CreateStructure(sourceGo, null, map, pairs);
            root.name = sourceGo.name + "(Clone)";

            foreach (var pair in pairs)
            {
                for (int i = 0; i < pair.Key.m_Components.Count; i++)
                {
                    Component src = pair.Key.m_Components[i];
                    if (src.m_Destroyed) continue;
                    CopyFields(src, (Component)map[src], map);
                }
            }

            if (Object.IsNull(parent)) parent = null;
            if (parent != null) root.transform.SetParent(parent, worldSpace);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;

            foreach (var pair in pairs) pair.Value.m_ActiveSelf = pair.Key.m_ActiveSelf;
            if (root.activeInHierarchy) Engine.Activate(root);

            return original is GameObject ? root : (Object)map[original];
        }

        private static GameObject CreateStructure(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<GameObject, GameObject>> pairs)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = false;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.IsBlank = src.IsBlank;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            pairs.Add(new KeyValuePair<GameObject, GameObject>(src, dst));

            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component copy = dst.AddComponentInternal(c.GetType(), true);
                map[c] = copy;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
            }
            Transform t = dst.transform;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if ((object)parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            foreach (Transform child in src.transform.m_Children) CreateStructure(child.gameObject, t, map, pairs);
            return dst;
        }

        /// <summary>
        /// Copies the serialized fields of the game's classes, and every field a stand-in class declares, except
        /// delegates and non-serializable objects (the copy keeps its own fresh ones, as runtime listeners are not copied).
        /// </summary>
        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(Transform) || t == typeof(ScriptableObject))
                    break;
                IEnumerable<FieldInfo> fields = t.Assembly == s_Stubs
                    ? t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    : SerializedFields.Of(t);
                foreach (FieldInfo f in fields)
                {
                    if (f.DeclaringType != t) continue;
                    if (TryCopy(f.GetValue(src), map, 0, out object value)) f.SetValue(dst, value);
                }
            }
        }

        private static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType) return true;
            if (value is Delegate) return false;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out object mapped)) copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (depth > 8) return false;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), map, depth + 1, out object item)) result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    if (TryCopy(element, map, depth + 1, out object item)) result.Add(item);
                }
                copy = result;
                return true;
            }
            if (SerializedFields.IsSerializableClass(type))
            {
                // Unity's Instantiate copies only the fields its serializer keeps in a
                // [Serializable] class: public or [SerializeField] ones that are not readonly.
                // This copies every instance field not marked [NonSerialized], private and
                // readonly ones included.
                object result = Activator.CreateInstance(type, true);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (TryCopy(f.GetValue(value), map, depth + 1, out object item)) f.SetValue(result, item);
                    }
                }
                copy = result;
                return true;
            }
            return false;
        }
    }
}
