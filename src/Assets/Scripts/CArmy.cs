/*
 * Army marker component. On Awake it hooks a click listener and forwards each pointer click to the
 * public onClick callback. It also holds the Army record passed to SetData.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class CArmy : CObject
{
    public Action<PointerEventData> onClick;


    public Army Data
    {
        get;
        private set;
    }

    void Awake()
    {
        ClickTriggerListener.Get(gameObject).onPointerClick.AddListener(delegate(PointerEventData eventData)
        {
            OnClick(eventData);
        });
    }

    public void SetData(Army data)
    {
        // A null argument is ignored, so any previously stored Data is kept.
        if (data == null)
        {
            return;
        }

        this.Data = data;

    }

    public override void Clean()
    {
        
    }


    private void OnClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(eventData);
        }
    }
}
