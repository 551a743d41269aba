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
	private int armyId;
    
	void Awake()
	{
		ClickTriggerListener.Get(gameObject).onPointerClick.AddListener (delegate(PointerEventData eventData) {
			OnClickBtn(eventData);
		});
	}

	public void SetData(int armyId)
	{
		this.armyId = armyId;
	}

	private void OnClickBtn(PointerEventData eventData)
	{
		if (onClick != null) 
		{
			onClick (eventData);
		}
	}
}
