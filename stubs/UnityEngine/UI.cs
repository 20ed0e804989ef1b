// Stand-in for UnityEngine.UI: values only (text, colour, sprite, slider value); a Button runs its onClick
// when the host clicks it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// This is a plain field, so it has no clamping to the slider's range and no onValueChanged
        /// call, both of which Unity's Slider.value setter performs.
        /// </summary>
        public float value;
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
        }
    }
}
