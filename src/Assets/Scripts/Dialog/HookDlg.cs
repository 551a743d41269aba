/*
 * Implements an in-game panel that dumps live combat state as indented text and can reassign which
 * lord occupies a region. Each read button calls a ReadAll method, which pulls data through
 * CombatManager.Instance.Cob.DataMgr and builds one string from BuildString lines and the
 * per-object Read helpers. That string replaces txtOut's text. A failure instead appends the
 * exception message. A separate modify panel, hidden in Start, takes a region id and a lord id and
 * writes the lord id into that Region when OK is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

public class HookDlg : MonoBehaviour
{
    public Button btnCancel;
    public Button btnReadLord;
    public Button btnReadRegion;
    public Button btnReadArmy;
    public Button btnReadPower;
    public Button btnReadMessage;
    public Button btnReadOrder;
    public Button btnReadFightInfo;
    public Text txtOut;
    public Button btnModifyOccupy;
    public InputField edtRegionid;
    public InputField edtLordid;
    public Button btnOK;
    /// <summary>
    /// Sub-panel holding edtRegionid, edtLordid and btnOK; shown by btnModifyOccupy and hidden
    /// again by OnBtnOKClick.
    /// </summary>
    public Transform transModifyPanel;

    // Use this for initialization
    void Start()
    {
        // Listeners are added once here, so every button maps to exactly one handler for the
        // lifetime of this component.
        this.btnCancel.onClick.AddListener(this.OnBtnCancelClick);
        this.btnReadLord.onClick.AddListener(this.OnBtnReadLordClick);
        this.btnReadRegion.onClick.AddListener(this.OnBtnReadRegionClick);
        this.btnReadArmy.onClick.AddListener(this.OnBtnReadArmyClick);
        this.btnReadPower.onClick.AddListener(this.OnBtnReadPowerClick);
        this.btnReadMessage.onClick.AddListener(this.OnBtnReadMessageClick);
        this.btnReadOrder.onClick.AddListener(this.OnBtnReadOrderClick);
        this.btnReadFightInfo.onClick.AddListener(this.OnBtnReadFightInfoClick);
        this.btnModifyOccupy.onClick.AddListener(this.OnBtnModifyOccupyClick);

        this.btnOK.onClick.AddListener(this.OnBtnOKClick);
        // The modify panel starts hidden; only btnModifyOccupy opens it.
        this.transModifyPanel.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnBtnCancelClick()
    {
        // Hides the whole dialog, not just the modify panel.
        this.gameObject.SetActive(false);
    }

    private void OnBtnReadLordClick()
    {
        // Each read handler follows the same pattern: the full dump replaces the output on
        // success, but on an exception the message is appended so earlier output stays visible and
        // any partly built string is discarded.
        try
        {
            this.txtOut.text = this.ReadAllLord();
        }
        catch(System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadRegionClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllRegion();
        }
        catch (System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadArmyClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllArmy();
        }
        catch(System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadPowerClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllPower();
        }
        catch (System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadMessageClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllMessage();
        }
        catch(System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadOrderClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllOrders();
        }
        catch(System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnReadFightInfoClick()
    {
        try
        {
            this.txtOut.text = this.ReadAllFightInfo();
        }
        catch(System.Exception e)
        {
            this.txtOut.text += "\n" + e.Message;
        }
    }

    private void OnBtnModifyOccupyClick()
    {
        // Only reveals the input panel; nothing changes until OnBtnOKClick runs.
        this.transModifyPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Formats one "key=value" line, adds one '+' per level, then indents with three spaces; value
    /// goes through string.Format, so a null value prints as empty. Example: BuildString("id", 7,
    /// 1) gives "   +id=7\n".
    /// </summary>
    private string BuildString(string key, object value,int level = 0,bool endwithreturn = true)
    {
        string buildstr = string.Empty;

        if(endwithreturn)
        {
            buildstr = string.Format("{0}={1}\n", key, value);
        }
        else
        {
            buildstr = string.Format("{0}={1}", key, value);
        }

        // The level parameter is counted down, so the loop adds exactly level plus signs in front
        // of the key.
        for (; level > 0; level--)
        {
            buildstr = "+" + buildstr;
        }

        return "   " + buildstr;
    }

    private string BuildListString(List<int> lst, int level = 0, bool endwithreturn = true)
    {
        string buildstr = string.Empty;

        for (int i = 0; i < lst.Count; i++)
        {
            if (endwithreturn)
            {
                buildstr += string.Format("{0}={1}\n", i, lst[i]);
            }
            else
            {
                buildstr += string.Format("{0}={1}", i, lst[i]);
            }

            for (; level > 0; level--)
            {
                buildstr = "+" + buildstr;
            }
        }

        return "   " + buildstr;
    }

    /// <summary>
    /// Region entries are written at level 0, with no plus signs, because each region is a
    /// top-level block in the dump.
    /// </summary>
    private string ReadRegion(Region r)
    {
        string strRet = string.Empty;

        // Id, OccupiedLordId and the recruitment counters come from the Region itself, while name,
        // base recruitment, supply and adjacency come from its Info.
        strRet += this.BuildString("id", r.Id);
        strRet += this.BuildString("name", r.Info.Name);
        strRet += this.BuildString("OccupiedLordId", r.OccupiedLordId);
        strRet += this.BuildString("RecruitmentLeft", r.RecruitmentLeft);
        strRet += this.BuildString("RecruitmentUsed", r.RecruitmentUsed);
        strRet += this.BuildString("Recruitment", r.Info.Recruitment);
        strRet += this.BuildString("Supply", r.Info.Supply);
        strRet += this.BuildString("Adjacent_land", r.Info.Adjacent_land);
        strRet += this.BuildString("Adjacent_Port", r.Info.Adjacent_Port);
        strRet += this.BuildString("Adjacent_sea", r.Info.Adjacent_sea);

        return strRet;
    }

    /// <summary>
    /// Armies are written at level 1 so they read as children of the lord or fight block that lists
    /// them.
    /// </summary>
    private string ReadArmy(Army a)
    {
        string strRet = string.Empty;

        strRet += this.BuildString("id", a.Id, 1);
        strRet += this.BuildString("Type", a.Type, 1);
        strRet += this.BuildString("Name", a.Info.Name, 1);
        strRet += this.BuildString("Position", a.Position, 1);
        strRet += this.BuildString("Status", a.Status, 1);

        return strRet;
    }

    private string ReadLord(Lord l)
    {
        string strRet = string.Empty;

        strRet += this.BuildString("id", l.LordID);
        strRet += this.BuildString("Name", l.LordName);
        strRet += this.BuildString("NickName", l.UserName);
        strRet += this.BuildString("LordType", l.LordType.ToString());
        strRet += this.BuildString("Money", l.MoneyManager.GetMoneyCount());
        strRet += this.BuildString("Supply", l.SupplyManager.GetSupplyCount());
        // The city count is fetched from the shared city manager by lord id, not from the Lord
        // object.
        strRet += this.BuildString("City", CombatManager.Instance.Cob.DataMgr.CityMgr.GetCityCountOfLord(l.LordID));

        return strRet;
    }

    /// <summary>
    /// Lists lord names in sequence order, numbered from 1. Example: seq [3, 1] gives "   1=" plus
    /// lord 3's name, then "   2=" plus lord 1's name.
    /// </summary>
    private string ReadPower(List<int> seq)
    {
        string strRet = string.Empty;

        for (int i = 0; i < seq.Count; i++)
        {
            strRet += this.BuildString((i + 1).ToString(), Lord.GetLordNameByid(seq[i]));
        }

        return strRet;
    }

    private string ReadOrder(Order order)
    {
        string strRet = string.Empty;

        // Orders with Position above 0 are wrapped in a Unity rich-text red colour tag; the same
        // test at the end closes the tag, so the open and close tags always come as a pair.
        if(order.Position > 0)
        {
            strRet += "<color=red>";
        }

        strRet += this.BuildString("id", order.Id, 1);
        strRet += this.BuildString("Name", order.Info.Name, 1);
        strRet += this.BuildString("Position", order.Position, 1);
        strRet += this.BuildString("Available", order.Available, 1);

        if (order.Position > 0)
        {
            strRet += "</color>";
        }

        return strRet;
    }

    private string ReadStepProgress(StepProgress step)
    {
        string strRet = string.Empty;

        strRet += this.BuildString("stepstyle", step.stepstyle, 1);
        strRet += this.BuildString("steptype", step.steptype, 1);
        strRet += this.BuildString("Parameters", step.Parameters, 1);
        // dicProgress is serialized to JSON so the whole dictionary appears on one line instead of
        // as its type name.
        strRet += this.BuildString("dicProgress", JsonConvert.SerializeObject(step.dicProgress), 1);

        return strRet;
    }

    private string ReadFightInfo(FightStrengthInfo info)
    {
        // A missing fight side produces a notice string instead of an exception, so
        // ReadAllFightInfo can still print the other side.
        if(null == info)
        {
            return "战斗信息未生成！";
        }

        string strRet = string.Empty;

        strRet += this.BuildString("战斗发起人", info.HouseName);
        strRet += this.BuildString("部队战力", info.ArmyStrength);
        strRet += this.BuildString("指令战力", info.OrderStrength);
        strRet += this.BuildString("陆域支援战力", info.LandSupportStrength);
        strRet += this.BuildString("海域支援战力", info.SeaSupportStrength);
        strRet += this.BuildString("第三方支援战力", info.OtherSupport);
        strRet += this.BuildString("是否进攻方", info.attack);
        strRet += this.BuildString("进攻出发地", info.AttackRegion.Info.Name);
        strRet += this.BuildString("防守地/战斗区域", info.DefendRegion.Info.Name);

        // The attack flag chooses the labels: attacker or defender order text, then the matching
        // unit header. A null OrderInfo prints the placeholder "无" instead of a name.
        if (info.attack)
        {
            if(null != info.OrderInfo)
            {
                strRet += this.BuildString("进攻部队的指令", info.OrderInfo.Name);
            }
            else
            {
                strRet += this.BuildString("进攻部队的指令", "无");
            }

            strRet += "~~~~~~进攻部队~~~~~~~\n";            
        }
        else
        {
            if (null != info.OrderInfo)
            {
                strRet += this.BuildString("防守部队的指令", info.OrderInfo.Name);
            }
            else
            {
                strRet += this.BuildString("防守部队的指令", ("无"));
            }

            strRet += "~~~~~~防守部队~~~~~~~\n";       
        }

        // Every army in this side's ArmyLst is appended after the header, each indented at level 1
        // by ReadArmy.
        for (int j = 0; j < info.ArmyLst.Count; j++)
        {
            strRet += this.ReadArmy(info.ArmyLst[j]);
        }

        return strRet;
    }

    private string ReadAllLord()
    {
        string strRet = string.Empty;

        // The current step progress is printed first, then one separator line and one block for
        // each lord in AllLords order.
        strRet += this.ReadStepProgress(CombatManager.Instance.Cob.DataMgr.StepProgressMgr.Step);

        for(int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            strRet += "=======================================================\n";

            Lord l = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];

            strRet += this.ReadLord(l);
        }

        return strRet;
    }

    private string ReadAllRegion()
    {
        string strRet = string.Empty;

        // Regions come from GetAllRegions, each preceded by a separator line.
        List<Region> lst = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetAllRegions();

        for(int i = 0; i < lst.Count; i++)
        {
            strRet += "=======================================================\n";

            Region r = lst[i];

            strRet += this.ReadRegion(r);
        }

        return strRet;
    }

    private string ReadAllArmy()
    {
        string strRet = string.Empty;
        // For each lord the dump has three delimited sections: the region ids returned by
        // GetAllRegions, the armies returned by GetLivingArmy(-1), and the GetArmyGroup dictionary
        // printed as RegionID and Count pairs.
        for (int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            strRet += "=======================================================\n";

            Lord l = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];

            strRet += this.BuildString("lord.id", l.LordID);
            strRet += this.BuildString("lord.name", l.LordName);

            strRet += "  ~~~~~GetAllRegions_Begin~~~~~~\n";
            List<int> regions = l.ArmyManager.GetAllRegions();
            for (int j = 0; j < regions.Count; j++)
            {
                // Region ids are labelled by their list index j, starting from 0.
                strRet += this.BuildString(j.ToString(), regions[j], 1);
            }
            strRet += "  ~~~~~GetAllRegions_End~~~~~~\n";

            strRet += "  ~~~~~GetLivingArmy_Begin~~~~~~\n";
            List<Army> arms = l.ArmyManager.GetLivingArmy(-1);
            for (int j = 0; j < arms.Count; j++)
            {
                Army a = arms[j];

                strRet += this.ReadArmy(a);
            }

            strRet += "  ~~~~~GetLivingArmy_End~~~~~~\n";

            strRet += "  ~~~~~GetArmyGroup_Begin~~~~~\n";
            Dictionary<int, int> dicGroup = l.ArmyManager.GetArmyGroup();
            // Dictionary order is not sorted, so the RegionID/Count pairs appear in whatever order
            // GetArmyGroup's dictionary enumerates.
            foreach (KeyValuePair<int, int> kv in dicGroup)
            {
                strRet += this.BuildString("RegionID", kv.Key, 1);
                strRet += this.BuildString("Count", kv.Value, 1);
            }
            strRet += "  ~~~~~lord.ArmyManager.GetArmyGroup_End~~~~~~\n";
        }

        return strRet;
    }

    private string ReadAllPower()
    {
        string strRet = string.Empty;
        List<int> lstIDs = null;
        // The three power tracks are printed in a fixed order, Crown, Military, then Strategy,
        // each under its enum name.
        strRet += ePowerType.eptCrown.ToString() + "\n";
        lstIDs = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptCrown);
        strRet += this.ReadPower(lstIDs);

        strRet += ePowerType.eptMilitary.ToString() + "\n";
        lstIDs = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptMilitary);
        strRet += this.ReadPower(lstIDs);

        strRet += ePowerType.eptStrategy.ToString() + "\n";
        lstIDs = CombatManager.Instance.Cob.DataMgr.PowerMgr.GetPowerSequence(ePowerType.eptStrategy);
        strRet += this.ReadPower(lstIDs);

        return strRet;
    }

    private string ReadAllMessage()
    {
        // Returns the network manager's accumulated message text as is, with no formatting.
        return Net_Client.NetManager.Instance.AllMessage;
    }

    private string ReadAllOrders()
    {
        string strRet = string.Empty;

        for(int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            strRet += "=======================================================\n";

            Lord l = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];

            strRet += this.BuildString("lord.id", l.LordID);
            strRet += this.BuildString("lord.name", l.LordName);

            // Each lord's orders are listed after its id and name, in LstOrders order.
            for(int j = 0; j < l.OrderManager.LstOrders.Count; j++)
            {
                strRet += this.ReadOrder(l.OrderManager.LstOrders[j]);
            }
        }

        return strRet;
    }

    private string ReadAllFightInfo()
    {
        string strRet = string.Empty;

        // Prints the attacker block, then the defender block, then for every lord a line naming
        // its supporters as a comma-joined list from OtherSupData.
        strRet += "=========================进攻方信息=========================\n";  
        strRet += this.ReadFightInfo(CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.AttackData);
        
        strRet += "=========================防守方信息=========================\n";
        strRet += this.ReadFightInfo(CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.DefendData);

        strRet += "=========================第三方增援信息=========================\n";

        for(int i = 0; i < CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords.Count; i++)
        {
            Lord l = CombatManager.Instance.Cob.DataMgr.LordMgr.AllLords[i];

            strRet += string.Format("{0}的支持者：{1}\n", l.LordName,
                string.Join(",", CombatManager.Instance.Cob.DataMgr.FightMgr.FightData.OtherSupData.GetSupport(l.LordID).ToArray()));
        }

        return strRet;
    }

    private void OnBtnOKClick()
    {
        // An empty region field skips the change and just closes the panel.
        if (this.edtRegionid.text != string.Empty)
        {
            // int.Parse throws on empty or non-numeric text, including an empty lord field. There
            // is no try block here, so the panel then stays open.
            int rid = int.Parse(this.edtRegionid.text);
            int lordid = int.Parse(this.edtLordid.text);

            Region r = CombatManager.Instance.Cob.DataMgr.RegionMgr.GetRegionByID(rid);

            if (null != r)
            {
                // Only the region's OccupiedLordId is overwritten; other data that depends on
                // ownership is not touched here.
                r.OccupiedLordId = lordid;
            }
            else
            {
                // An unknown region id raises a warning tip, and the panel still closes below.
                WarningManager.Instance.WarningTip("找不到地块id=" + rid);
            }           
        }

        this.transModifyPanel.gameObject.SetActive(false);
    }
}
