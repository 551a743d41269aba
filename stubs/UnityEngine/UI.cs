// Stand-in for Unity's UI, events and event-system modules (UnityEngine.UI, .Events, .EventSystems):
// called members only; the player drives clicks, toggles and typing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call stored in a prefab: a method of a component, by name.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] public Object target;
        [SerializeField] public string methodName;

        internal void Invoke(object[] args)
        {
            if (target == null) return;
            MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerEnter { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        /// <summary>
        /// Empty in this stub, unlike Unity, which resizes the image's RectTransform to the pixel
        /// size of its sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class GraphicRaycaster : Behaviour { }

    public class Selectable : MonoBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Any click counts here, since PointerEventData carries no button, unlike Unity, which
        /// reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }

        bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>At most one toggle of a group is on.</summary>
    public class ToggleGroup : Behaviour
    {
        [SerializeField] public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] public ToggleGroup group;
        [SerializeField] bool isOnValue;

        /// <summary>Setting a new value raises onValueChanged, as in Unity; turning one on turns its group's others off.</summary>
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                if (value && group != null)
                {
                    foreach (Toggle other in Members(group.transform))
                    {
                        if (other != this) other.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Group members are found by walking the group's own transform and its children, unlike
        /// Unity, where toggles register with their group wherever they sit, so a grouped toggle
        /// outside that subtree is not switched off here.
        /// </summary>
        IEnumerable<Toggle> Members(Transform t)
        {
            foreach (Toggle tg in t.GetComponents<Toggle>())
            {
                if (tg.group == group) yield return tg;
            }
            foreach (Transform child in t.children)
            {
                foreach (Toggle tg in Members(child)) yield return tg;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!enabled || !interactable) return;
            if (isOn && group != null && !group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [SerializeField] public OnChangeEvent onValueChanged = new OnChangeEvent();
        [SerializeField] string textValue = "";

        public string text
        {
            get { return textValue; }
            set
            {
                if (textValue == value) return;
                textValue = value ?? "";
                onValueChanged.Invoke(textValue);
            }
        }
    }
}
