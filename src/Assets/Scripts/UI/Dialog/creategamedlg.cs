/*
 * Create-game dialog. The name field is cleared each time it is enabled. Create passes the typed
 * name to Callback and hides the dialog, but refuses an empty name with a warning. Cancel only
 * hides it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class creategamedlg : MonoBehaviour
{
    public Button btnCreate;

    public Button btnCancel;

    public InputField edtGameName;

    public UnityAction<string> Callback;

    private void Start()
    {
        btnCancel.onClick.AddListener(OnbtnCancelClick);
        btnCreate.onClick.AddListener(OnbtnCreateClick);
        edtGameName.text = string.Empty;
    }

    private void OnEnable()
    {
        edtGameName.text = string.Empty;
    }

    private void Update()
    {
    }

    public string GetGameTitle()
    {
        return edtGameName.text;
    }

    public void OnbtnCancelClick()
    {
        this.gameObject.SetActive(false);
    }

    public void OnbtnCreateClick()
    {
        // Only an exactly empty string is rejected, so a name made of spaces passes.
        if (GetGameTitle() == string.Empty)
        {
            WarningManager.Instance.WarningTip("请先输入游戏名称！");
            return;
        }            
        // Callback may be null; the dialog still closes.
        if (Callback != null)
        {
            Callback(GetGameTitle());
        }
        this.gameObject.SetActive(false);
    }
}
