/*
 * Passes uGUI clicks on this object to a single delegate field; with none set, the click is
 * ignored.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 区域的点击
/// </summary>
public class PolygonClick : MonoBehaviour, IPointerClickHandler
{
    public Action<PointerEventData> onPointerClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick != null)
        {
            onPointerClick(eventData);
        }
    }
}
