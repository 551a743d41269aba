/*
 * Shows a troop count on a supply-limit marker and colours it by whether it is available.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 粮草限制
/// </summary>
public class SupplyLimitCtrlBhr : MonoBehaviour 
{
	public int Corps { get; set; }	// 兵力

	private Image backImg;
	private Text corpTxt;

	void Awake()
	{
		// Both child parts are found by name through UICtrlPair in Awake, before SetData or
		// RefreshStatus can use them.
		UICtrlPair uiCtrlPair = GetComponent<UICtrlPair> ();
		backImg = uiCtrlPair.GetCtrlComponent<Image> ("Back");
		corpTxt = uiCtrlPair.GetCtrlComponent<Text> ("Corp");
	}

	public void SetData(int corps)
	{
		Corps = corps;
		corpTxt.text = corps + "";
	}

	public void RefreshStatus(bool available)
	{
		// Available shows white text on the simple gray colour; unavailable shows black text on
		// the highlight colour.
		corpTxt.color = available ? Color.white : Color.black;
		backImg.color = available ? ColorDefine.SimpleGrayColor : ColorDefine.HighLightColor;
	}
}
