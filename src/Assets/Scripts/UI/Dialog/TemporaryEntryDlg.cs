/*
 * Shortcut buttons that reopen the event-selection, bidding and fight dialogs through
 * CombatManager.Instance.CFCob; SetEntryActive shows or hides one of them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 临时入口：重新打开正在进行的选择、竞价与战斗界面
/// </summary>
public class TemporaryEntryDlg : MonoBehaviour
{
    public Button btnSelecting;
    public Button btnBidding;
    public Button btnFighting;

    void Awake()
    {
        // CombatManager.Instance is read when a button is clicked, so it only has to exist by
        // then, not at Awake.
        btnSelecting.onClick.AddListener(() => CombatManager.Instance.CFCob.SelectEventDlg.gameObject.SetActive(true));
        btnBidding.onClick.AddListener(() => CombatManager.Instance.CFCob.OpenBiddingDlg());
        btnFighting.onClick.AddListener(() => CombatManager.Instance.CFCob.ShowHeroDlg(CombatManager.Instance.Cob.DataMgr.FightMgr.FightData));
    }

    public void SetEntryActive(eEntryType type, bool active)
    {
        // Any other entry type changes nothing.
        switch (type)
        {
            case eEntryType.eetSelecting:
                btnSelecting.gameObject.SetActive(active);
                break;
            case eEntryType.eetBidding:
                btnBidding.gameObject.SetActive(active);
                break;
            case eEntryType.eetFighting:
                btnFighting.gameObject.SetActive(active);
                break;
        }
    }
}
