// Stand-in for Unity's UnityEngine.GameObject: name, tag, layer, active state, components and messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        private static int s_FillDepth;
        private static readonly List<Component> s_WaitingForAwake = new List<Component>();

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
            Engine.Register(m_Transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>
        /// A blank object stands for a scene object whose content was not written out: GetComponent&lt;T&gt;() adds T
        /// when the object lacks it. Objects made to fill serialized fields are blank; the host may set it on its own.
        /// </summary>
        public bool IsBlank { get; set; }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform parent = m_Transform.m_Parent;
                return (object)parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, false);
        }

        /// <summary>Adds a component; while cloning no required components, field filling or callbacks happen.</summary>
        internal Component AddComponentInternal(Type type, bool cloning)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.FullName));
                return null;
            }
            if (m_Destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(m_Transform) ? m_Transform : ReplaceTransform(type);

            if (!cloning)
            {
                foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
                {
                    foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    {
                        if (r != null && FindComponent(r) == null && !r.IsAbstract) AddComponentInternal(r, false);
                    }
                }
            }

            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.Register(c);
            if (!cloning)
            {
                // Objects made while filling the fields wake up after the outermost added component, so that each
                // Awake sees its own fields filled, as after loading a scene.
                s_FillDepth++;
                try
                {
                    SerializedFields.Fill(c);
                }
                finally
                {
                    s_FillDepth--;
                }
                if (s_FillDepth > 0)
                {
                    s_WaitingForAwake.Add(c);
                    return c;
                }
                if (activeInHierarchy) Engine.AwakeAndEnable(c);
                while (s_WaitingForAwake.Count > 0)
                {
                    Component next = s_WaitingForAwake[0];
                    s_WaitingForAwake.RemoveAt(0);
                    if (!next.m_Destroyed && next.gameObject.activeInHierarchy) Engine.AwakeAndEnable(next);
                }
            }
            return c;
        }

        /// <summary>A RectTransform (or other Transform subclass) takes the place of the transform, keeping the hierarchy.</summary>
        private Transform ReplaceTransform(Type type)
        {
            Transform old = m_Transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if ((object)t.m_Parent != null)
                t.m_Parent.m_Children[t.m_Parent.m_Children.FindIndex(x => ReferenceEquals(x, old))] = t;
            t.m_Children.AddRange(old.m_Children);
            foreach (Transform child in t.m_Children) child.m_Parent = t;
            old.m_Children.Clear();
            m_Components[m_Components.FindIndex(x => ReferenceEquals(x, old))] = t;
            m_Transform = t;
            old.m_Destroyed = true;
            Engine.Register(t);
            t.m_Awoken = old.m_Awoken;
            t.m_Started = old.m_Started;
            t.m_EnabledCalled = old.m_EnabledCalled;
            return t;
        }

        /// <summary>The first live component of the type, without the blank-object rule.</summary>
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            if (c == null && IsBlank && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                && type != typeof(Component))
                c = AddComponent(type);
            return c;
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object (not on inactive objects).</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = Engine.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        /// <summary>Sends the message to this object and all its active descendants.</summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = Broadcast(this, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool received = Engine.Send(go, methodName, parameter);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                received |= Broadcast(child.gameObject, methodName, parameter);
            return received;
        }

        #endregion

        #region Find

        /// <summary>The first active object with the name; a name with '/' is a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject go in Engine.LiveGameObjects())
                {
                    if ((object)go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform found = go.m_Transform.Find(trimmed.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        #endregion
    }
}
