/*
 * One bubble item. Clicking its icon runs the message's click action and reopens the hint text for
 * five seconds. Update accumulates frame time and hides the bubble once the lifetime is reached.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopMsgItemDlg : MonoBehaviour
{
    public Button btnIcon;
    public Text txtHint;
    public GameObject goPop;
    public IPopMsg msgInfo;
    /// <summary>
    /// Lifetime in whole seconds, where 0 means no countdown is running.
    /// </summary>
    private int PopLife = 0;
    private float PassTime = 0;

    // Use this for initialization
    void Start()
    {
        btnIcon.onClick.AddListener(IconClick);
    }

    // Update is called once per frame
    void Update()
    {
        if (PopLife > 0)
        {
            // Example: with PopLife 5, PassTime grows by each frame's delta until it reaches 5,
            // and the following frame hides the bubble.
            if (PopLife > PassTime)
            {
                PassTime += Time.deltaTime;
            }
            else
            {
                TimeIsUp();
            }
        }
    }

    public void SetIcon(Sprite sprite)
    {
        btnIcon.image.sprite = sprite;
    }

    private void IconClick()
    {
        if (msgInfo != null)
        {
            msgInfo.OnMessageClick();
        }
        ShowPop(5);
    }

    public void ShowPop(int seconds)
    {
        if (msgInfo != null)
        {
            txtHint.text = msgInfo.GetPopText();
        }
        goPop.SetActive(true);
        PopLife = seconds;
        // Zeroing PassTime makes a repeated click restart the full countdown.
        PassTime = 0;
    }

    private void TimeIsUp()
    {
        goPop.SetActive(false);
        PopLife = 0;
        PassTime = 0;
    }
}
