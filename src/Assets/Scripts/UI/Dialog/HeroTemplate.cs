/*
 * One hero card. SetData shows a HeroInfo's drawing, name, strength, sign icon and skill text, or
 * only the no-info object when the hero is null. A click raises OnSelect with the card's hero only
 * if SetData allowed selection. SetFightState, SetSelectState and HideHeroInfo switch the sent
 * mark, the raised position and the face-down back of the same card.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroTemplate : MonoBehaviour
{
    public RawImage Drawing;

    public Text Name;

    public Text Strength;

    public Text SKill;

    public Button SelectButton;

    public GameObject FightObj;

    public GameObject NoneInfoObj;

    public GameObject HideInfoObj;

    public Image HideInfoImg;

    public RawImage SwordImg;

    private bool canSelect;

    public event System.Action<HeroInfo> OnSelect;

    public HeroInfo info;
    
    /// <summary>
    /// The sent mark and back are reset first. A null info returns before the fields are stored, so
    /// the previous info and canSelect remain.
    /// </summary>
    public void SetData(HeroDlg dlg, HeroInfo info, bool canSelect=false)
    {
        if (null != FightObj)
        {
            FightObj.SetActive(false);
        }
        if (null != HideInfoObj)
        {
            HideInfoObj.SetActive(false);
        }
        NoneInfoObj.SetActive(info==null);
        if (info == null)
        {
            return;
        }
        
        Drawing.texture = dlg.GetHeroDrawing(info.Drawing);
        Name.text = info.Name;
        Strength.text = info.Combat_strength.ToString();
        SwordImg.texture = dlg.GetSwordIcon(info.Sign_icon);
        SKill.text = GetSkillDesc(info);

        this.canSelect = canSelect;
        this.info = info;

        if (SelectButton != null)
        {
            SelectButton.onClick.AddListener(OnSelectBtnClick);
        }
    }

    public void SetFightState(HeroInfo info)
    {
        // Reads this.info.ID, so SetData must already have stored a non-null hero on this card.
        bool fight = info!=null && this.info.ID == info.ID;
        if (null != FightObj)
        {
            FightObj.SetActive(fight);
        }       
    }

    public void HideHeroInfo()
    {
        if (null != HideInfoObj)
        {
            HideInfoObj.SetActive(true);
        }
        if (info != null)
        {
            // House 1 and house 3 map to their own heraldry sprites, and any other house uses the
            // third name.
            string heraldryName = info.House == 1 ? "heraldry_daojin" : (info.House == 3 ? "heraldry_dayou" : "heraldry_longzaosi");
            if (null != HideInfoImg)
            {
                SpriteAtlas atlas = this.GetComponent<SpriteAtlas>();
                if (null != atlas)
                {
                    HideInfoImg.sprite = atlas.GetSprite(heraldryName);
                }
            }
        }
    }

    /// <summary>
    /// 设置出将选择状态
    /// </summary>
    public void SetSelectState(HeroInfo info)
    {
        bool select = info != null && this.info.ID == info.ID;
        // The selected card's button is raised 50 units; every other card sits at its origin.
        Vector3 newPos = select ? new Vector3(0, 50, 0) : Vector3.zero;
        SelectButton.transform.localPosition = newPos;
    }

    /// <summary>
    /// When the skill has a Parameter, it is parsed as a hero id and that hero's name fills {0} in
    /// the description. An unknown hero gives an empty name, and a non-numeric Parameter makes
    /// int.Parse throw FormatException.
    /// </summary>
    string GetSkillDesc(HeroInfo info)
    {
        string desc = string.Empty;
        SkillInfo skillInfo = ConfigMgr.Instance.GetSkill(info.Skill_id);
        if (skillInfo != null)
        {
            desc = skillInfo.Desc;
            if (!string.IsNullOrEmpty(skillInfo.Parameter))
            {
                int id = int.Parse(skillInfo.Parameter);
                HeroInfo other = ConfigMgr.Instance.GetHero(id);
                string name = other != null ? other.Name : string.Empty;
                desc = string.Format(desc, name);
            }
        }
        return desc;
    }

    void OnSelectBtnClick()
    {
        if (canSelect)
        {
            if (OnSelect != null)
            {
                OnSelect(info);
            }
        }
    }
}
