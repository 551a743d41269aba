using UnityEngine;

/// <summary>
/// 对话框（由 DialogManager 加载、打开与关闭）
/// </summary>
public interface IDialog
{
    void OpenDlg();
    void CloseDlg();
    GameObject GetGameObject();
}
