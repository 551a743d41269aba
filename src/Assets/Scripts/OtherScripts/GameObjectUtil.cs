/*
 * Transform helpers: reset a local transform, destroy all children, and fetch a RectTransform.
 */
using UnityEngine;

/// <summary>
/// 物件工具
/// </summary>
public static class GameObjectUtil
{
    /// <summary>
    /// 挂到新父节点后复位位置、旋转与缩放
    /// </summary>
    public static void Normalize(Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localEulerAngles = Vector3.zero;
        trans.localScale = Vector3.one;
    }

    public static void Normalize(GameObject go)
    {
        Normalize(go.transform);
    }

    public static void ClearChildren(Transform trans)
    {
        // Object.Destroy waits until the end of the frame, so childCount stays the same during the
        // loop and every child is visited.
        for (int i = 0; i < trans.childCount; i++)
        {
            Object.Destroy(trans.GetChild(i).gameObject);
        }
    }

    public static RectTransform rectTransform(this Component com)
    {
        return com.GetComponent<RectTransform>();
    }
}
