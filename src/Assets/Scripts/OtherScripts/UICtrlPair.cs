/*
 * Finds a descendant of this object by name, searching breadth-first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 按名字查找界面上的子控件
/// </summary>
public class UICtrlPair : MonoBehaviour
{
    /// <summary>
    /// The root itself is never matched. A shallower child wins over a deeper one, and sibling
    /// order decides at the same depth; no match gives null.
    /// </summary>
    public GameObject GetCtrl(string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.name == name)
                {
                    return child.gameObject;
                }
                queue.Enqueue(child);
            }
        }
        return null;
    }

    public T GetCtrlComponent<T>(string name)
    {
        GameObject ctrl = GetCtrl(name);
        return ctrl == null ? default(T) : ctrl.GetComponent<T>();
    }
}
