/*
 * Caches UI dialogs by resource path. OpenDlg reuses a cached IDialog, or loads the prefab from
 * Resources, instantiates it under Canvas, stretches it over the canvas and caches it under the
 * same name. CloseDlg and CloseAllDlg only call CloseDlg on cached dialogs and leave them in the
 * cache, so a later open reuses the same instance. Canvas must be set before the first load.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DialogManager
{
    public DialogManager()
    {

    }
    public static DialogManager Instance = new DialogManager();
    public Transform Canvas { get; set; }

    private Dictionary<string, IDialog> dlgDic = new Dictionary<string, IDialog>();
    public void Init()
    {

    }
    public void Dispose()
    {

    }
    public void CloseAllDlg()
    {
        // The loop runs over a copy of the keys, so it does not depend on the dictionary staying
        // unchanged while each dialog closes.
        List<string> dlgsName = dlgDic.Keys.ToList();
        if (dlgsName != null && dlgsName.Count > 0)
        {
            for (int i = 0; i < dlgsName.Count; i++)
            {
                this.CloseDlg(dlgsName[i]);
            }
        }
    }
    public IDialog FindDlg(string name)
    {
        if (dlgDic.ContainsKey(name))
        {
            return dlgDic[name];
        }
        else
        {
            return null;
        }
    }
    public IDialog OpenDlg(string name)
    {
        IDialog dlg = null;
        dlgDic.TryGetValue(name, out dlg);
        if (dlg != null)
        {
            dlg.OpenDlg();
        }
        else
        {
            // When loading gives no dialog, nothing is cached, so the next OpenDlg with that name
            // tries to load again.
            dlg = LoadDlg(name);
            if (dlg != null)
            {
                dlgDic.Add(name, dlg);
                dlg.OpenDlg();
            }
        }
        return dlg;
    }
    public void CloseDlg(string name)
    {
        IDialog dlg = null;
        dlgDic.TryGetValue(name, out dlg);
        if (dlg != null)
        {
            dlg.CloseDlg();
        }
    }
    private IDialog LoadDlg(string name)
    {
        // name is a path relative to a Resources folder, such as "LobbyUI/LoginDlg", and also
        // becomes the GameObject's name.
        Object dlg = Resources.Load(name, typeof(GameObject));
        if (null == dlg)
        {
            return null;
        }
        GameObject goDlg = (Object.Instantiate(dlg)) as GameObject;
        goDlg.SetActive(true);
        goDlg.name = name;
        Transform tfDlg = goDlg.transform;
        tfDlg.SetParent(Canvas);
        GameObjectUtil.Normalize(tfDlg);
        RectTransform rtDlg = goDlg.GetComponent<RectTransform>();
        // With a zero size delta the rect is exactly the size its anchors span, so a prefab with
        // stretch anchors fills the parent with no offset.
        rtDlg.anchoredPosition = Vector2.zero;
        rtDlg.sizeDelta = Vector2.zero;
        return goDlg.GetComponent<IDialog>();

    }
}
