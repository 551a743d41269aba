/*
 * Lets a lord be picked by icon. ShowIcons shows those children, named by lord ID, that are in
 * lordIds, and a click passes that ID and the item field to OnSelectLord.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 排位时选择领主：子节点是以领主ID命名的 SelectItem
/// </summary>
public class SelectDlg : MonoBehaviour
{
    public PowerItemDlg item;
    public Action<int, PowerItemDlg> OnSelectLord;

    public void ShowIcons(List<int> lordIds)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            SelectItem selectItem = child.GetComponent<SelectItem>();
            int lordId;
            // Children without a SelectItem or without an integer name keep their visibility.
            if (selectItem != null && int.TryParse(child.name, out lordId))
            {
                selectItem.OnClick = OnItemClick;
                child.gameObject.SetActive(lordIds.Contains(lordId));
            }
        }
    }

    void OnItemClick(Transform t)
    {
        if (OnSelectLord != null)
        {
            OnSelectLord(int.Parse(t.name), item);
        }
    }
}
