/*
 * A tip dialog with a title and a body that closes when its own background is clicked, then runs a
 * caller-supplied callback. Close runs that callback, while CloseDlg only hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MiddleTipDlg : MonoBehaviour,IPointerClickHandler,IDialog
{
    public Text txtTitle;

    public Text txtContent;

    public Action OnTipClose;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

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

    public void SetInfo(string title,string content,Action OnClose)
    {
        txtTitle.text = title;
        txtContent.text = content;
        // Turns literal backslash-n sequences in the content into real line breaks.
        txtContent.text = txtContent.text.Replace("\\n", "\n");

        // Replaces any earlier callback; at most one close callback is held at a time.
        OnTipClose = OnClose;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Closes only when the object under the pointer is the dialog's root itself, so clicks
        // that land on a child element leave it open.
        if(eventData.pointerEnter == this.gameObject)
        {
            Close();
        }
    }
    
    public void Close()
    {
        gameObject.SetActive(false);

        // The dialog is already hidden when the callback runs, so the callback may reopen it.
        if(OnTipClose != null)
        {
            OnTipClose();
        }
    }
}
