// Stand-in for UnityEngine.UI and UnityEngine.Events: the widgets hold their values only. A
// Button's onClick is invoked by the host's "click" command as a pointer click would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
    }

    /// <summary>
    /// Persistent calls come from the prefab and are copied with it; listeners are added at run
    /// time.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (PersistentCall call in persistentCalls)
            {
                MethodInfo method = Engine.FindMethod(call.target.GetType(), call.methodName, 0);
                Engine.Call(call.target, method);
            }
            foreach (UnityAction listener in listeners.ToArray())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        internal float alpha = 1f;

        /// <summary>
        /// Sets the alpha at once and ignores duration and ignoreTimeScale, unlike Unity, which
        /// fades the canvas renderer's alpha over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { this.alpha = alpha; }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public struct Navigation
    {
        public Mode mode { get; set; }

        public enum Mode
        {
            None,
            Horizontal,
            Vertical,
            Automatic,
            Explicit
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public Navigation navigation;

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which makes this the event system's selected
        /// object.
        /// </summary>
        public void Select() { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }
}
