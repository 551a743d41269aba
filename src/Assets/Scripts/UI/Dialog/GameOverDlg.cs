/*
 * Game-over dialog. It names the winning lord and, when the CFCob view exists, shows that lord's
 * order-mask sprite. Its cancel button closes it, opens the lobby and main dialogs and then
 * destroys CombatManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverDlg : MonoBehaviour, IDialog
{
    public Text txtWinner;

    public Image imgLordIcon;

    public Button btnCancel;

    private int Winner = 0;

    private string WinnerHint = "{0}国占据大势，征服了天下！";

    private void Start()
    {
        btnCancel.onClick.AddListener(OnBtnCancelClick);
    }

    private void Update()
    {

    }

    public void CloseDlg()
    {
        this.gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public void OpenDlg()
    {
        this.gameObject.SetActive(true);
    }

    void OnBtnCancelClick()
    {
        CloseDlg();
        // Both dialogs are opened before CombatManager.Instance.Destroy runs.
        DialogManager.Instance.OpenDlg(System.IO.Path.Combine("LobbyUI", "LobbyDlg"));
        DialogManager.Instance.OpenDlg("MainDlg");
        CombatManager.Instance.Destroy();
    }

    /// <summary>
    /// Stores the winner and formats the victory line with the lord's name. The icon comes from the
    /// house config's Order_mask, looked up in the order atlas.
    /// </summary>
    public void SetInfo(int WinnerID)
    {
        Winner = WinnerID;
        txtWinner.text = string.Format(WinnerHint, Lord.GetLordNameByid(Winner));        
        HouseInfo info = ConfigMgr.Instance.GetHouse(WinnerID);
        if (CombatManager.Instance.CFCob != null)
        {
            imgLordIcon.sprite = CombatManager.Instance.CFCob.OrderCanvas.orderAtlas.GetSprite(info.Order_mask);
        }
    }
}
