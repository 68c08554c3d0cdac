// Stand-in for Unity's UI, events and video (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.Video): the widgets hold their state; the start delivers taps, drags and pointer-ups.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in calls.ToArray())
            {
                call();
            }
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }

    public enum EventTriggerType
    {
        PointerUp
    }

    public class EventTrigger : MonoBehaviour
    {
        public List<Entry> triggers = new List<Entry>();

        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
            {
                if (entry.eventID == EventTriggerType.PointerUp)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public bool resizeTextForBestFit;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>
        /// Null in this stub until something assigns it, unlike Unity, which creates the event with
        /// the button.
        /// </summary>
        public ButtonClickedEvent onClick;
        public bool interactable = true;

        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        /// <summary>
        /// Null in this stub until assigned, unlike Unity, which creates it, so setting a changed
        /// value before then throws here.
        /// </summary>
        public SliderEvent onValueChanged;
        public float minValue = 0;
        public float maxValue = 1;
        float current;

        /// <summary>
        /// Kept within minValue..maxValue; onValueChanged is fired when it changes.
        /// </summary>
        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != current)
                {
                    current = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    /// <summary>
    /// No picture: its time runs on with the frames while it plays.
    /// </summary>
    public class VideoPlayer : MonoBehaviour
    {
        public double time;
        public bool isPlaying { get; private set; }

        public void Prepare()
        {
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        void Update()
        {
            if (isPlaying)
            {
                time += Time.deltaTime;
            }
        }
    }
}
