/*
 * Re-raises uGUI click, begin-drag and end-drag events as UnityEvents that other code can
 * subscribe to. Get returns the object's existing listener or adds one, so repeated calls share
 * the same events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 点击与拖动事件
/// </summary>
public class ClickTriggerListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// A non-generic subclass gives each event field one concrete type.
    /// </summary>
    public class PointerEvent : UnityEvent<PointerEventData> { }

    public PointerEvent onPointerClick = new PointerEvent();
    public PointerEvent onBeginDrag = new PointerEvent();
    public PointerEvent onEndDrag = new PointerEvent();

    public static ClickTriggerListener Get(GameObject go)
    {
        ClickTriggerListener listener = go.GetComponent<ClickTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<ClickTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onPointerClick.Invoke(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        onBeginDrag.Invoke(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        onEndDrag.Invoke(eventData);
    }
}
