/*
 * Shows one game row in the lobby list. SetData stores the game's id, title, lord id and status.
 * It also fills the text fields, shows a lord icon only for move and wait rows, and picks the
 * button label and colour from the status. A click passes the whole item to whatever delegate the
 * owner put in OnBtnJoinGame, and the owner then reads gameid, title, mylordid and status back
 * from the item.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 游戏条目状态
/// </summary>
public enum GameItemStatus
{
    join = 0,   //加入
    full = 1,   //已满
    watch = 3,  //观战
    move = 4,   //行动
    wait = 5,   //等待
    enter = 2,  //进入
}

public class gameitem : MonoBehaviour
{
    public Image imgMyLord;
    public Text txtCreateTime;
    public Text txtGameTitle;
    public Text txtPlayers;
    public Text txtJoinGame;
    public Button btnJoinGame;
    public SpriteAtlas lordAtlas;
    //---------------------------
    public string gameid = string.Empty;
    public string title;
    public int mylordid = 0;
    public int gamestatus = 0;     //0：等待开始，1：游戏开始
    public int iamingame = 0;     //0:未玩，1：已玩
    /// <summary>
    /// Click handlers branch on this value, and each SetData call overwrites it.
    /// </summary>
    public GameItemStatus status = GameItemStatus.join;
    //事件
    public UnityEngine.Events.UnityAction<gameitem> OnBtnJoinGame;

    public void SetData(string gameId, string time, string title,
        string playerDesc, int round, int lordId, GameItemStatus status)
    {
        this.gameid = gameId;
        this.title = title;
        this.mylordid = lordId;
        this.status = status;

        this.txtCreateTime.text = time;
        this.txtGameTitle.text = title;

        // Only move and wait rows show the round number in the player field and a lord icon. Every
        // other status shows the playerDesc text, such as "2/4", and hides the icon.
        if (status == GameItemStatus.move || status == GameItemStatus.wait)        //行动，等待（我的游戏）
        {
            this.txtPlayers.text = round.ToString();
            imgMyLord.gameObject.SetActive(true);
            string myLord = Lord.GetLordNameByid(lordId);
            // Any lord name other than 魏 or 蜀 falls back to the icon-wu sprite.
            string imgName = myLord == "魏" ? "icon-wei" :
                myLord == "蜀" ? "icon-shu" :
                "icon-wu";
            imgMyLord.sprite = lordAtlas.GetSprite(imgName);
        }
        else        //加入，已满，观战，进入（可加入游戏）
        {
            this.txtPlayers.text = playerDesc;
            imgMyLord.gameObject.SetActive(false);
        }

        // Red labels mark statuses that lead somewhere (enter, join, move). Full, watch and wait
        // are black.
        switch (status)
        {
            case GameItemStatus.enter:  //进入
                this.txtJoinGame.text = "进入";
                this.txtJoinGame.color = Color.red;
                break;
            case GameItemStatus.join:   //加入
                this.txtJoinGame.text = "加入";
                this.txtJoinGame.color = Color.red;
                break;
            case GameItemStatus.full:   //已满
                this.txtJoinGame.text = "已满";
                this.txtJoinGame.color = Color.black;
                break;
            case GameItemStatus.watch:  //观战
                this.txtJoinGame.text = "观战";
                this.txtJoinGame.color = Color.black;
                break;
            case GameItemStatus.move:   //行动
                this.txtJoinGame.text = "行动";
                this.txtJoinGame.color = Color.red;
                break;
            case GameItemStatus.wait:   //等待
                this.txtJoinGame.text = "等待";
                this.txtJoinGame.color = Color.black;
                break;
        }
    }

    public void OnBtnJoinGameClick()
    {
        if(OnBtnJoinGame == null)
        {
            return;
        }

        // Passing this item lets one handler serve every row in the list.
        OnBtnJoinGame.Invoke(this);
    }

    //隐藏背景
    public void HideBackGround()
    {
        // Turns off only the Image on this item's own GameObject; the separately assigned image
        // and texts keep their state.
        this.GetComponent<Image>().enabled = false;
    }
}
