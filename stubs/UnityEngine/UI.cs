// Stand-in for the Unity engine (no engine runs here): the UI components and events the scripts use.
// Nothing is rendered; a Text's preferred height comes from its number of lines.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        internal List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        const float LineHeight = 16f;

        public string text { get; set; } = string.Empty;

        /// <summary>The height of the text's lines; a final newline starts no new line.</summary>
        public float preferredHeight
        {
            get
            {
                if (text.Length == 0) return 0;
                int lines = text.Split('\n').Length - (text.EndsWith("\n") ? 1 : 0);
                return lines * LineHeight;
            }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        internal override Component CopyTo(GameObject target)
        {
            Button copy = (Button)base.CopyTo(target);
            copy.onClick = new ButtonClickedEvent();
            copy.onClick.listeners.AddRange(onClick.listeners);
            return copy;
        }
    }

    public class Slider : MonoBehaviour
    {
        float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;

        /// <summary>Clamped to the slider's range.</summary>
        public float value
        {
            get => current;
            set => current = System.Math.Clamp(value, minValue, maxValue);
        }
    }

    public class Toggle : MonoBehaviour
    {
        public bool isOn { get; set; }
        public bool interactable { get; set; } = true;
    }
}
