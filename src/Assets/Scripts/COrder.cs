/*
 * A clickable order on the board: Awake hooks a pointer-click listener that calls the onClick
 * action if one is set, and SetData keeps the Order it shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class COrder : CObject
{
    public Action onClick;

    public Order Data
    {
        get;
        private set;
    }

    void Awake()
    {
        ClickTriggerListener.Get(gameObject).onPointerClick.AddListener(delegate (PointerEventData eventData)
        {
            OnClick();
        });
    }

    public void SetData(Order data)
    {
        // A null order is ignored, leaving Data as it was.
        if (data == null)
        {
            return;
        }
        this.Data = data;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
