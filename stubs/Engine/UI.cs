// Stand-in for the game engine's (Unity's) UI, events, pointer interfaces, video player and
// analytics service. UI is kept as state (texts, sprites, textures, colours, alphas); nothing is
// drawn. Analytics prints each event and keeps it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI, event and analytics types as plain fields; UnityEvent.Invoke loops over
    /// a snapshot of its listeners, so one added during a call first runs on the next Invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }

        internal override UnityEventBase Copy()
        {
            UnityEvent copy = new UnityEvent();
            copy.listeners.AddRange(listeners);
            return copy;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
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

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct SpriteState
    {
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Button : Behaviour
    {
        public Image image;
        public SpriteState spriteState;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event ErrorEventHandler errorReceived;

        /// <summary>The host's hook: the player reports an error.</summary>
        public void RaiseError(string message)
        {
            if (errorReceived != null) errorReceived(this, message);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Every event sent, as printed after "analytics: ".</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void CustomEvent(string customEventName) { CustomEvent(customEventName, null); }

        /// <summary>
        /// Unity's version returns an AnalyticsResult and sends to the service; this one returns
        /// nothing, only printing the event and keeping it in Sent.
        /// </summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + " {" + (eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + ": " + p.Value))) + "}";
            lock (Sent) Sent.Add(line);
            Console.WriteLine("analytics: " + line);
        }
    }
}
