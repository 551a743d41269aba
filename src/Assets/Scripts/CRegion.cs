/*
 * Map region component. On Awake it subscribes to the PolygonClick on the same GameObject and
 * forwards each click to onClick. It also keeps the Region record given to SetData, ignoring null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class CRegion : CObject
{
    public Action<PointerEventData> onClick;




    public Region Data
    {
        get;
        private set;
    }

    void Awake()
    {
        // A PolygonClick must be present on this GameObject when Awake runs.
        PolygonClick polygon = transform.GetComponent<PolygonClick>();
        polygon.onPointerClick += (PointerEventData data) =>
        {
            OnClick(data);
        };
    }

    public void SetData(Region data)
    {
        if (data == null)
        {
            return;
        }
        this.Data = data;
    }

    private void OnClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(eventData);
        }
    }

    
}
