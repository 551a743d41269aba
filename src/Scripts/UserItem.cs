/*
 * One row of the room's player list: it shows a number, a nickname and an optional owner label,
 * and forwards kick clicks to the OnKickPlayer callback with the row's lord id.
 */
using UnityEngine;
using UnityEngine.UI;


public class UserItem : MonoBehaviour
{
    public int lordid = -1;
    public Text txtNo;
    public Text txtNickName;
    public Text txtRoomOwner;
    public Button btnKick;
    /// <summary>
    /// RoomDlg assigns this only when it is the owner's view; while it is null, a kick click does
    /// nothing.
    /// </summary>
    public UnityEngine.Events.UnityAction<int> OnKickPlayer;
    void Start()
    {
        btnKick.onClick.AddListener(OnBtnKickPlayerClick);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public  void SetShowTxtRoomOwner(bool val)
    {
        txtRoomOwner.gameObject.SetActive(val);
    }
    public void SetBtnVisible(bool val)
    {
        btnKick.gameObject.SetActive(val);
    }
    public void SetData(int No,string NickName,int ilordid)
    {
            txtNo.text = No.ToString();
            txtNickName.text = NickName;
            lordid = ilordid;
            // Even numbers hide the background image, which gives alternating rows: rows 2 and 4
            // are plain.
            if (No % 2 == 0) { this.GetComponent<Image>().enabled = false; }
    }

    public void OnBtnKickPlayerClick()
    {
        if (OnKickPlayer!=null )
        {
            OnKickPlayer(lordid);
        }
    }

}
