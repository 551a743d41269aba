/*
 * A single-button message dialog: SetInfo stores the text and a callback, and pressing OK hides
 * the dialog before invoking that callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class OKDlg : MonoBehaviour,IDialog
{
    public Text txtMsg;
    public Button btnOK;
    private System.Action BtnOKEvent;

    void Start()
    {
        btnOK.onClick.AddListener(OnBtnOKClick);
    }

    void Update()
    {

    }

    private void OnBtnOKClick()
    {
        // The dialog hides first, so a callback that opens this dialog again is not undone
        // afterward.
        this.CloseDlg();
        if (BtnOKEvent != null)
        {
            BtnOKEvent();
        }
    }

    public void SetInfo(string msg, System.Action call)
    {
        this.txtMsg.text = msg;
        // Overwrites any earlier callback; passing null makes OK only close the dialog.
        this.BtnOKEvent = call;
    }

    public void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
    }
}
