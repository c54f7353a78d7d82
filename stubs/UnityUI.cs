// Plain stand-in for Unity's UI, events, TextMesh Pro and DOTween (not served here): only the
// members that the project's code and the start program call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action calls;

        public void AddListener(Action call)
        {
            calls += call;
        }

        public void RemoveAllListeners()
        {
            calls = null;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }

    public class UnityEvent<T>
    {
        private Action<T> calls;

        public void AddListener(Action<T> call)
        {
            calls += call;
        }

        public void RemoveAllListeners()
        {
            calls = null;
        }

        public void Invoke(T value)
        {
            calls?.Invoke(value);
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    /// <summary>
    /// Turning a toggle on turns the others of its group off; the group's last toggle on can't
    /// be turned off unless the group allows switching off.
    /// </summary>
    public class Toggle : Component
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool on;
        private ToggleGroup toggleGroup;

        public ToggleGroup group
        {
            get { return toggleGroup; }
            // Unlike Unity's Toggle, setting the group here does not take the toggle out of its
            // previous group's list, and a null group throws; Unity unregisters from the old group
            // and accepts null.
            set
            {
                toggleGroup = value;
                value.toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return on; }
            set
            {
                if (value == on || (!value && group != null && !group.allowSwitchOff))
                    return;
                Set(value, true);
                if (value && group != null)
                {
                    foreach (Toggle other in group.toggles.FindAll(t => t != this && t.on))
                        other.Set(false, true);
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            on = value;
            if (sendCallback)
                onValueChanged.Invoke(value);
        }
    }

    public class ToggleGroup : Component
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            foreach (Toggle toggle in toggles.FindAll(t => t.isOn))
                toggle.Set(false, sendCallback);
        }
    }

    public class Slider : Component
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float current;

        public float value
        {
            get { return current; }
            // Unlike Unity's Slider, which clamps the value to its minValue..maxValue range, this
            // stub stores any value as given.
            set
            {
                if (value == current)
                    return;
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Image : Component
    {
        public Sprite sprite;

        public RectTransform rectTransform => gameObject.GetComponent<RectTransform>() ?? gameObject.AddComponent<RectTransform>();
    }
}

namespace TMPro
{
    using UnityEngine.Events;

    public class TMP_Text : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Component
    {
        public string text = string.Empty;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }
}

namespace DG.Tweening
{
    public class Tween
    {
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves at once: there are no frames to animate over here.</summary>
        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            target.anchoredPosition = endValue;
            return new Tween();
        }
    }
}
