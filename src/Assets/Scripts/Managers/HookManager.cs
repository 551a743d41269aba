using UnityEngine;

public class HookManager : MonoBehaviour
{
    private bool matching = false;

    public Transform hookDlg;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Only the left Alt key counts. This runs every frame, so holding Alt+H reactivates
        // hookDlg on each frame.
        this.matching = Input.GetKey(KeyCode.LeftAlt);     //是否按下alt键

        if (this.matching && Input.GetKey(KeyCode.H))     //是否按下alt+H
        {
            if (null != this.hookDlg)
            {
                this.hookDlg.gameObject.SetActive(true);
                // As the last sibling it draws above its siblings.
                this.hookDlg.SetAsLastSibling();
            }
        }
    }
}
