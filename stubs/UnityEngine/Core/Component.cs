// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: what is attached to a GameObject, and the enabled switch.
using System;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        /// <summary>Awake has been called.</summary>
        internal bool m_Awoken;
        /// <summary>Start has been called.</summary>
        internal bool m_Started;
        /// <summary>OnEnable has been delivered and not yet followed by OnDisable (the component is live).</summary>
        internal bool m_EnabledCalled;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return (object)m_GameObject == null ? null : m_GameObject.transform; } }

        internal override string GetName() { return (object)m_GameObject == null ? base.GetName() : m_GameObject.name; }

        internal override void SetName(string value)
        {
            if ((object)m_GameObject == null) base.SetName(value);
            else m_GameObject.name = value;
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        /// <summary>True for components without an enabled switch, else the Behaviour's enabled flag.</summary>
        internal virtual bool IsEnabledSelf { get { return true; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName) { m_GameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { m_GameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        /// <summary>Enabling calls OnEnable (on an active object), disabling calls OnDisable; Update runs only while enabled.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || (object)m_GameObject == null) return;
                if (value)
                {
                    if (m_Awoken && !m_EnabledCalled && m_GameObject.activeInHierarchy) Engine.Enable(this);
                }
                else if (m_EnabledCalled)
                {
                    Engine.Disable(this, false);
                }
            }
        }

        internal override bool IsEnabledSelf { get { return m_Enabled; } }
    }
}
