/*
 * Shows the names of the round's three world events and marks the one being executed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 本回合的三个世界事件，标出正在执行的一个
/// </summary>
public class WorldEventTipDlg : MonoBehaviour, IDialog
{
    public List<Text> EventNames;
    public List<GameObject> ExecutingMarks;

    public void SetEventInfo(int id1, int id2, int id3)
    {
        int[] ids = { id1, id2, id3 };
        // Stops at the shorter of the text list and the three ids; an unknown id shows an empty
        // name.
        for (int i = 0; i < EventNames.Count && i < ids.Length; i++)
        {
            WorldEventInfo info = ConfigMgr.Instance.GetEvent(ids[i]);
            EventNames[i].text = info == null ? string.Empty : info.Name;
        }
    }

    /// <summary>
    /// index 为 1~3，0 为没有
    /// </summary>
    public void SetEventItemActive(int index)
    {
        for (int i = 0; i < ExecutingMarks.Count; i++)
        {
            // Mark i is shown only when i + 1 equals index: index 2 shows just ExecutingMarks[1],
            // and 0 hides them all.
            ExecutingMarks[i].SetActive(i + 1 == index);
        }
    }

    public void OpenDlg()
    {
        gameObject.SetActive(true);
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
