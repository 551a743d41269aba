/*
 * One button opens a confirmation box through MessageBox. The other points PopMsgManager at the
 * CFCob pop-up dialog and creates a battle message with fixed arguments.
 */
using UnityEngine;
using UnityEngine.UI;

public class JustForTest : MonoBehaviour
{
    public Button btnTest1;

    public Button btnTest2;

    public InputField edtTest;

    private void Start()
    {
        btnTest1.onClick.AddListener(OnTest1);
        btnTest2.onClick.AddListener(OnTest2);
    }

    private void Update()
    {
    }

    void OnTest1()
    {
        MessageBox.Instance.Confirm("这只是测试", null, null, true);
    }

    void OnTest2()
    {
        PopMsgManager.Instance.PopMsgDlg = CombatManager.Instance.CFCob.PopMsgDlg;
        PopMsgManager.Instance.CreateMessage(ePopMsgType.epmtBattle, 112, 1, 2);
    }
}
