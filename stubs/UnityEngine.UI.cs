// Stand-in for Unity's UI package (UnityEngine.UI): text, images and the name field. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class InputField : Behaviour
    {
        public class OnChangeEvent
        {
            readonly List<Action<string>> listeners = new List<Action<string>>();
            public void AddListener(Action<string> call) { listeners.Add(call); }
            internal void Invoke(string value) { foreach (Action<string> l in listeners.ToArray()) l(value); }
        }

        string m_text = "";
        public readonly OnChangeEvent onValueChanged = new OnChangeEvent();

        /// <summary>Setting a different text tells the listeners, as typing does.</summary>
        public string text
        {
            get { return m_text; }
            set
            {
                string v = value ?? "";
                if (v == m_text) return;
                m_text = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
