using UnityEngine;

/// <summary>
/// 消息提示
/// </summary>
public class WarningTipCtrlBhr : MonoBehaviour
{
    public System.Action OnPlayEndEvt;

    /// <summary>
    /// 动画放置结束事件
    /// </summary>
    void OnPlayEnd()
    {
        if (OnPlayEndEvt != null)
        {
            OnPlayEndEvt();
        }
    }
}
