/*
 * Turns a Button click into a call of onClick with the order id last given to SetData.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 指令控件
/// </summary>
public class OrderCtrlBhr : MonoBehaviour
{
	public Action<int> onClick;
	private int orderId;

	void Awake()
	{
		GetComponent<Button> ().onClick.AddListener (delegate {
			OnClickBtn();
		});
	}

	public void SetData(int orderId)
	{
		this.orderId = orderId;
	}

	private void OnClickBtn()
	{
		if (onClick != null) 
		{
			onClick (orderId);
		}
	}
}
