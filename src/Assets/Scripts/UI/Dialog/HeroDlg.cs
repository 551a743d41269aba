/*
 * Hero selection dialog for one fight. RefreshDlg takes a FightData, and ShowInfo lays out both
 * sides' cards and the HeroFightInfo comparison. When the fight state is 2, it shows the damage
 * result with an OK button instead. Cards are created once in Awake and reparented between active
 * and used containers on every refresh. Clicking a card either selects it or opens a larger
 * ViewHero preview beside it. The fight button commits SelectHero into FightData.MyData and
 * reports its id to CombatManager.FinishSelectWarrior; hasFight then blocks reselection until
 * Clear resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 出将UI
/// </summary>
public class HeroDlg : MonoBehaviour
{
    /// <summary>
    /// Set only through RefreshDlg; ShowInfo and HeroFightInfo read both sides' FightStrengthInfo
    /// from it.
    /// </summary>
    public FightData FightData { get; private set; }

    public Button BackBtn;

    public HeroFightInfo FightInfo;

    public GameObject MyHeroOb;

    public GameObject EnemyHeroOb;

    public GameObject MyActiveHeroParent;

    public GameObject MyUsedHeroParent;

    public GameObject EnemyActiveHeroParent;

    public GameObject EnemyUsedHeroParent;

    public GameObject HeroTemplateObj;

    public HeroTemplate ViewHero;

    public Button FightButton;

    public Button CloseButton;
    public Button OkButton;

    /// <summary>
    /// Looked up by texture name, which must equal the hero's Drawing id as a decimal string.
    /// </summary>
    public List<Texture> HeroTextures;

    public List<Texture> SwordTextures;

    /// <summary>
    /// The hero the local player has picked or sent; it is kept across refreshes while the player
    /// is a fighter.
    /// </summary>
    private HeroInfo SelectHero;

    /// <summary>
    /// True once the local player has sent a hero; after that OnHeroSelect only previews and
    /// OnFightBtnClick returns early.
    /// </summary>
    private bool hasFight = false;

    private List<HeroTemplate> myHeroTemplates = new List<HeroTemplate>();

    private List<HeroTemplate> enemyHeroTemplates = new List<HeroTemplate>();

    /// <summary>
    /// Added to a card's position when placing the preview: enemy cards use upPosOffset (y -250)
    /// and own cards use downPosOffset (y +250).
    /// </summary>
    private Vector3 upPosOffset = new Vector3(54, -250, 0);

    private Vector3 downPosOffset = new Vector3(54, 250, 0);

    /// <summary>
    /// Linear search that returns null when nothing matches; drawing id 12, for example, needs a
    /// texture named "12".
    /// </summary>
    public Texture GetHeroDrawing(int drawingId)
    {
        foreach (Texture tex in HeroTextures)
        {
            if (tex.name == drawingId.ToString())
            {
                return tex;
            }
        }

        return null;
    }

    public Texture GetSwordIcon(string icon)
    {
        foreach (Texture tex in SwordTextures)
        {
            if (tex.name == icon)
            {
                return tex;
            }
        }

        return null;
    }

    /// <summary>
    /// Resets selection state so the next fight starts with no hero picked or sent.
    /// </summary>
    public void Clear()
    {
        hasFight = false;
        SelectHero = null;
    }

    public void RefreshDlg(FightData data)
    {
        // A null FightData is ignored and the dialog keeps its previous content.
        if (data == null)
        {
            return;
        }
        this.FightData = data;
        ShowInfo();
    }

    private void ShowInfo()
    {
        FightStrengthInfo myInfo = FightData.MyData;
        FightStrengthInfo enemyInfo = FightData.EnemyData;
        // 是否显示伤害结果
        bool showResult = FightData.GetState() == 2;
        MyHeroOb.SetActive(!showResult);
        EnemyHeroOb.SetActive(!showResult);
        OkButton.gameObject.SetActive(showResult);

        // The fight button appears only while the local lord takes part and no result is shown; it
        // is greyed once MyData already holds a hero.
        bool myFight = FightData.IamTheFighter(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid);
        FightButton.gameObject.SetActive(!showResult && myFight);
        GrayFightBtn(!showResult && myFight && null != myInfo.Hero);
        HeroInfo myHero = myInfo.Hero != null ? myInfo.Hero.Info : null;
        HeroInfo enemyHero = enemyInfo.Hero != null ? enemyInfo.Hero.Info : null;
        FightInfo.ShowHeroInfo(myHero, true);
        FightInfo.ShowHeroInfo(enemyHero, false);
        // Only a participating player keeps a selection, while a spectator's is cleared. If MyData
        // has no hero yet, the previous SelectHero survives, so an earlier pick stays highlighted.
        if (myFight)
        {
            hasFight = myHero != null;
            SelectHero = myHero != null ? myHero : SelectHero;            
        }
        else
        {
            hasFight = false;
            SelectHero = null;
        }

        FightInfo.SetStrengthDesc(myInfo, enemyInfo, showResult);

        if (!showResult)
        {
            //出将表
            SetHeroData(myInfo.LordId, enemyInfo.LordId);

            // SetHeroData has just reset every card's select state, so the sent and selected marks
            // are reapplied here.
            foreach (HeroTemplate hero in myHeroTemplates)
            {
                if (hasFight)
                {
                    hero.SetFightState(SelectHero);
                }
                
                if (SelectHero != null)
                {
                    hero.SetSelectState(SelectHero);
                    FightInfo.ShowHeroInfo(SelectHero, true);
                }
            }

            // The own hero is shown face-down only to a non-fighter. The enemy hero is face-down
            // whenever one has been sent, so its details stay hidden on the selection screen.
            bool showMyBack = !myFight && null != myInfo.Hero;
            if (showMyBack)
            {
                FightInfo.ShowHeroBack(true);
            }

            bool showEnemyBack = null != enemyInfo.Hero;
            if (showEnemyBack)
            {
                FightInfo.ShowHeroBack(false);
            }            
        }
    }

    public void ShowTipInfo(string tip)
    {
        FightInfo.ShowTipInfo(tip);
    }

    private void SetHeroData(int myHouse, int enemyHouse)
    {
        RefreshHero(myHouse, true);
        RefreshHero(enemyHouse, false);
    }

    void Awake()
    {
        // The back button and a selection made inside the preview both close the preview.
        BackBtn.onClick.AddListener(HideViewHero);

        ViewHero.OnSelect += (HeroInfo info) =>
        {
            HideViewHero();
        };

        Init();
    }

    /// <summary>
    /// Global EasyTouch input is off for as long as this dialog is enabled and is turned back on in
    /// OnDisable.
    /// </summary>
    void OnEnable()
    {
        EasyTouch.SetEnabled(false);        
    }

    void OnDisable()
    {
        EasyTouch.SetEnabled(true);
    }

    void Init()
    {
        // Each loop pass makes one own card and one enemy card, so both lists get as many cards as
        // the local lord's house has heroes in config.
        int heroCount = ConfigMgr.Instance.GetHeroInfoByHouse(CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid).Count();
        for (int i = 0; i < heroCount; i++)
        {
            HeroTemplate temp = CreateHeroTemplate();
            myHeroTemplates.Add(temp);

            temp.OnSelect += OnHeroSelect;

            HeroTemplate t = CreateHeroTemplate();
            enemyHeroTemplates.Add(t);

            t.OnSelect += OnHeroSelect;
        }

        // Clearing earlier listeners first leaves each button with a single handler.
        FightButton.onClick.RemoveAllListeners();
        FightButton.onClick.AddListener(OnFightBtnClick);

        CloseButton.onClick.RemoveAllListeners();
        CloseButton.onClick.AddListener(OnCloseBtnClick);

        OkButton.onClick.RemoveAllListeners();
        OkButton.onClick.AddListener(OnCloseBtnClick);
    }

    /// <summary>
    /// Instantiates the card prefab under this dialog and normalizes its transform through
    /// GameObjectUtil; RefreshHero later moves the card under an active or used parent.
    /// </summary>
    HeroTemplate CreateHeroTemplate()
    {
        GameObject tempObject = Instantiate(HeroTemplateObj);
        tempObject.transform.parent = this.transform;
        GameObjectUtil.Normalize(tempObject.transform);

        return tempObject.GetComponent<HeroTemplate>();
    }

    /// <summary>
    /// 刷新武将信息
    /// </summary>
    void RefreshHero(int lordId, bool isMe)
    {
        Lord lord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(lordId);
        if (lord == null)
        {
            return;
        }

        List<Hero> activeHeros = lord.HeroManager.GetHeros(1);
        List<Hero> usedHeros = lord.HeroManager.GetHeros(2);
        List<HeroTemplate> list = isMe ? myHeroTemplates : enemyHeroTemplates;
        GameObject activeParent = isMe ? MyActiveHeroParent : EnemyActiveHeroParent;
        GameObject usedParent = isMe ? MyUsedHeroParent : EnemyUsedHeroParent;
        for (int i = 0; i < list.Count; i++)
        {
            if (i < activeHeros.Count)
            {
                list[i].SetData(this, activeHeros[i].Info, true);
                list[i].transform.parent = activeParent.transform;
            }
            else
            {
                list[i].SetData(this, usedHeros[i-activeHeros.Count].Info, true);
                list[i].transform.parent = usedParent.transform;
            }

            list[i].SetSelectState(null);
            list[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A card of the local house becomes the selection only when that hero is unused and nothing
    /// has been sent yet. Otherwise, and for any other house's card, the large preview opens. A
    /// selection moves the highlight on all own cards and shows the hero in the own slot.
    /// </summary>
    void OnHeroSelect(HeroInfo info)
    {
        Lord myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(FightData.MyData.LordId);
        Lord enemyLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(FightData.EnemyData.LordId);
        bool myHero = info.House == CombatManager.Instance.Cob.DataMgr.LordMgr.MyLordid;
        if (myHero)
        {
            if (myLord.HeroManager.IsHeroUsed(info.ID) || hasFight)
            {
                ShowBigHero(info);
            }
            else
            {
                SelectHero = info;
                foreach (HeroTemplate hero in myHeroTemplates)
                {
                    hero.SetSelectState(info);
                    FightInfo.ShowHeroInfo(SelectHero, true);
                }
            }
        }
        else
        {
            ShowBigHero(info);
        }
    }

    /// <summary>
    /// Places the preview at the card's local position plus its parent's, then adds the side's
    /// offset. Cards are matched by HeroInfo reference; if both lists hold the same info, the enemy
    /// pass runs last and its position wins.
    /// </summary>
    void ShowBigHero(HeroInfo heroInfo)
    {
        ViewHero.gameObject.SetActive(true);
        ViewHero.SetData(this, heroInfo);
        for (int i = 0; i < myHeroTemplates.Count; i++)
        {
            if (myHeroTemplates[i].info == heroInfo)
            {
                Vector3 pos = myHeroTemplates[i].transform.parent.localPosition + myHeroTemplates[i].rectTransform().localPosition;
                ViewHero.transform.localPosition = pos + downPosOffset;
            }
        }

        for (int i = 0; i < enemyHeroTemplates.Count; i++)
        {
            if (enemyHeroTemplates[i].info == heroInfo)
            {
                Vector3 pos = enemyHeroTemplates[i].transform.parent.localPosition + enemyHeroTemplates[i].rectTransform().localPosition;
                ViewHero.transform.localPosition = pos + upPosOffset;
            }
        }
    }

    /// <summary>
    /// 出将按钮事件
    /// </summary>
    void OnFightBtnClick()
    {
        if (hasFight)
        {
            return;
        }
        if (SelectHero == null)
        {
            WarningManager.Instance.WarningTip("请选择出战武将！");
            return;
        }

        HideViewHero();
        MyUsedHeroParent.SetActive(false);
        EnemyUsedHeroParent.SetActive(false);
        // Set before CombatManager is notified, so any later click returns at the first check.
        hasFight = true;
        GrayFightBtn(true);
        Lord myLord = CombatManager.Instance.Cob.DataMgr.LordMgr.GetLordById(FightData.MyData.LordId);        
        Hero myFightHero = myLord.HeroManager.GetHeroById(SelectHero.ID);
        FightData.MyData.AddHero(myFightHero);
        foreach (HeroTemplate hero in myHeroTemplates)
        {
            hero.SetFightState(SelectHero);
        }
        CombatManager.Instance.FinishSelectWarrior(SelectHero.ID);
    }

    /// <summary>
    /// Greying also turns off raycastTarget so the image stops receiving clicks; a button without
    /// an Image is left alone.
    /// </summary>
    void GrayFightBtn(bool gray)
    {
        Image img = FightButton.GetComponent<Image>();
        if (null != img)
        {
            img.color = gray ? ColorDefine.SimpleGrayColor : Color.white;
            img.raycastTarget = !gray;
        }
    }

    void HideViewHero()
    {
        if (ViewHero.gameObject.activeInHierarchy)
        {
            ViewHero.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both the close and OK buttons route here; hiding the dialog fires OnDisable, which
    /// re-enables EasyTouch.
    /// </summary>
    void OnCloseBtnClick()
    {
        MyUsedHeroParent.SetActive(false);
        EnemyUsedHeroParent.SetActive(false);
        HideViewHero();
        this.gameObject.SetActive(false);
    }

    public void CloseDlg()
    {
        OnCloseBtnClick();
    }

}
