/*
 * Wraps a unit control so pointer clicks are passed on, with their event data, to whatever onClick
 * handler is assigned; SetData only stores the army type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine.Events;

/// <summary>
/// 部队控件
/// </summary>
public class ArmyCtrlBhr : MonoBehaviour
{
	public Action<PointerEventData> onClick;
	private int armyType;
    
	void Awake()
	{
		// Clicks are caught through ClickTriggerListener on this GameObject, so no Button
		// component is needed.
		ClickTriggerListener.Get(gameObject).onPointerClick.AddListener (delegate(PointerEventData eventData) {
			OnClickBtn(eventData);
		});
	}

	public void SetData(int armyType)
	{
		this.armyType = armyType;
	}

	private void OnClickBtn(PointerEventData eventData)
	{
		if (onClick != null) 
		{
			onClick (eventData);
		}
	}
}
