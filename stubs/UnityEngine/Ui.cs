// Stand-in for Unity: UnityEngine.UI (Image, Text, Button; nothing is drawn, they keep their state) and
// UnityEngine.Events (UnityAction, UnityEvent with runtime and serialised "persistent" listeners).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A serialised call: Instantiate copies it and remaps its target like any serialised reference.</summary>
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        /// <summary>
        /// Host-facing: a call kept in the serialised list, invoked by reflection (a public method with zero or one
        /// argument) before the runtime listeners. This is how scene buttons are wired.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                MethodInfo method = findPublic(call.target.GetType(), call.methodName, call.argument);
                if (method == null)
                {
                    Debug.LogError("UnityEvent: no public method " + call.methodName + " on " + call.target.GetType().Name);
                    continue;
                }
                try
                {
                    method.Invoke(call.target, method.GetParameters().Length == 0 ? null : new[] { call.argument });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
            }
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }

        private static MethodInfo findPublic(Type type, string name, object argument)
        {
            MethodInfo withoutArgument = null;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != name || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] parameters = m.GetParameters();
                if (parameters.Length == 1 && argument != null && parameters[0].ParameterType.IsInstanceOfType(argument)) return m;
                if (parameters.Length == 0) withoutArgument = m;
            }
            return withoutArgument;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Clamped to [0, 1].</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    /// <summary>
    /// Unity's Button derives from Selectable and raises onClick itself on a pointer click, but
    /// only while it is active and interactable. This stub has no interactable flag and handles no
    /// clicks, so onClick fires only when some caller invokes it directly.
    /// </summary>
    public class Button : Behaviour
    {
        [SerializeField] private UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get { return m_OnClick; } }
    }
}
