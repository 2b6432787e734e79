// Stand-in for UnityEngine.UI's InputField and UnityEngine.Events' UnityEvent: the console's
// `type <object> <text>` ends an edit with that text; a listener's exception is logged as the
// player loop logs it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> m_Listeners = new List<Action<T0>>();
        public void AddListener(Action<T0> call) => m_Listeners.Add(call);
        public void Invoke(T0 arg)
        {
            foreach (Action<T0> a in m_Listeners.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.UI
{
    public class InputField : Behaviour
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();

        /// <summary>What the console's `type` does: the field takes the text and its edit ends.</summary>
        public void EndEdit(string value)
        {
            text = value;
            try { onEndEdit.Invoke(value); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
