using UnityEngine;

/// <summary>
/// 粮草提示
/// </summary>
public class SupplyTipDlg : MonoBehaviour
{
}
