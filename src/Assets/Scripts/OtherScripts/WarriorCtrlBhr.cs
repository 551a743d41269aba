/*
 * A hero button that reports its hero id when clicked and greys itself out when the owning lord
 * has already used that hero. Ids set by SetData are read by RefreshStatus and the click handler.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 武将控件
/// </summary>
public class WarriorCtrlBhr : MonoBehaviour
{
	public System.Action<int> onWarriorClick;
	private GameObject grayImg;
	private Button warriorBtn;
	private int lordId;
	private int heroId;

	void Awake()
	{
		UICtrlPair uiCtrlPair = GetComponent<UICtrlPair> ();
		grayImg = uiCtrlPair.GetCtrl ("GrayImg");
		warriorBtn = uiCtrlPair.GetCtrlComponent<Button> ("WarriorBtn");

		warriorBtn.onClick.AddListener (delegate {
			OnWarriorBtnClick();
		});
	}

	public void SetData(int lordId, int heroId)
	{
		this.lordId = lordId;
		this.heroId = heroId;
	}

	public void RefreshStatus()
	{
		// An unknown lord id leaves the gray overlay in whatever state it was before.
		Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById (lordId);
		if (lord != null) 
		{
			// The overlay is shown exactly when the hero is used, and hidden otherwise.
			bool used = lord.HeroManager.IsHeroUsed (heroId);
			grayImg.SetActive (used);
		}
	}

	private void OnWarriorBtnClick()
	{
		if (onWarriorClick != null) 
		{
			onWarriorClick (heroId);
		}
	}
}
