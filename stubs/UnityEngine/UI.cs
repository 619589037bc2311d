// Stand-in for Unity UI (UnityEngine.UI) and UnityEvent: the components hold state only and
// nothing renders. A Button runs its onClick listeners when the start clicks it, as a tap would,
// if it can be clicked there.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            foreach (var l in listeners.ToArray())
            {
                l();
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
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
        }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>Whether a tap reaches it: shown, enabled, interactable, and no canvas group
        /// above it hides it or blocks taps.</summary>
        public bool IsClickable()
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && (!group.interactable || !group.blocksRaycasts || group.alpha <= 0))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1f;
    }

    public class GridLayoutGroup : Behaviour
    {
    }
}
