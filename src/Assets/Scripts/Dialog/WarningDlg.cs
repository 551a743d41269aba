/*
 * A timed tip: OpenDlg or SetText restarts the countdown from ShowTime, and Update hides the
 * object when the time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 消息提示框：显示一段时间后自动隐藏
/// </summary>
public class WarningDlg : MonoBehaviour, IDialog
{
    public Text txtTip;
    public float ShowTime = 2f;

    private float leftTime;

    /// <summary>
    /// Unity calls Update only while the object is active, so a hidden tip does not count down;
    /// deltaTime is scaled time.
    /// </summary>
    void Update()
    {
        leftTime -= Time.deltaTime;
        if (leftTime <= 0)
        {
            CloseDlg();
        }
    }

    public void SetText(string tip)
    {
        txtTip.text = tip;
        leftTime = ShowTime;
        transform.SetAsLastSibling();
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
        leftTime = ShowTime;
    }

    public void CloseDlg()
    {
        gameObject.SetActive(false);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
