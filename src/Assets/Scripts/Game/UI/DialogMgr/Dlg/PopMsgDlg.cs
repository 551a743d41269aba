/*
 * Stack of bubble-message icons. Each new message spawns a copy of a template item at the panel's
 * top edge and slides it down to rest just above the items already stacked. It is then moved into
 * the container, and its hint bubble opens for five seconds. The container's height follows its
 * child count at 90 units per item. ItemList keeps the created items in creation order, so a
 * message object can be traced back to its item for removal, and Clear destroys them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopMsgDlg : MonoBehaviour
{
    public Transform transContainer;
    public GameObject OriginalMsgItem;
    private List<PopMsgItemDlg> ItemList = new List<PopMsgItemDlg>();
    public SpriteAtlas SpriteList;
    private const int ITEMHEIGHT = 90;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public PopMsgItemDlg CreateItem(IPopMsg popMsg)
    {
        GameObject go = Instantiate(OriginalMsgItem, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(transform);
        GameObjectUtil.Normalize(go.transform);
        // Local Y of half the panel height places the new item at the panel's top edge.
        go.transform.localPosition = new Vector3(0, GetComponent<RectTransform>().rect.height / 2, 0);
        go.SetActive(true);
        PopMsgItemDlg item = go.GetComponent<PopMsgItemDlg>();
        item.msgInfo = popMsg;
        item.SetIcon(GetMessageIcon(popMsg));
        ItemList.Add(item);
        StartSlide(item);
        return item;
    }

    /// <summary>
    /// 开始滑动
    /// </summary>
    /// <param name="item"></param>
    private void StartSlide(PopMsgItemDlg item)
    {
        if (item == null) return;
        Slipper slipper = item.GetComponent<Slipper>();
        if (slipper != null)
        {
            slipper.OnSlideEnd = OnSlideEnd;
            float panelHeight = GetComponent<RectTransform>().rect.height;  //黑色背景板的高度
            // Example: with a panel height of 600 and 2 items already in the container, the slide
            // is 600 - 180 - 45 = 375 units. The new item is not in the container yet, so it is
            // not counted.
            float distance = panelHeight - ITEMHEIGHT * transContainer.childCount - 45;
            slipper.Direction = SliderType.UpToDown;
            slipper.Distance = distance;
            slipper.StartSlide();
        }
    }

    private void OnSlideEnd(Transform trans, bool status)
    {
        if (trans == null) return;
        trans.SetParent(transContainer);
        // The newest arrival becomes the container's first child.
        trans.SetAsFirstSibling();
        AdjustContainerSize();
        PopMsgItemDlg item = trans.GetComponent<PopMsgItemDlg>();
        if (item != null)
        {
            item.ShowPop(5);
        }
    }

    /// <summary>
    /// 调整容器大小
    /// </summary>
    private void AdjustContainerSize()
    {
        Vector2 size = transContainer.GetComponent<RectTransform>().sizeDelta;
        // Example: 3 children give a height of 270.
        size.y = transContainer.childCount * ITEMHEIGHT;
        transContainer.GetComponent<RectTransform>().sizeDelta = size;
    }

    private Sprite GetMessageIcon(IPopMsg msg)
    {
        int typeId = (int)msg.GetMessageType();
        // The sprite is named by the type's integer value, so a type with value 2 uses the sprite
        // named "2".
        return SpriteList.GetSprite(typeId.ToString());
    }

    public void RemoveMsgIcon(IPopMsg msg)
    {
        // Matching is by reference, and only the first matching item is removed.
        for (int i = 0; i < ItemList.Count; i++)
        {
            if (ItemList[i].msgInfo == msg)
            {
                RemoveMsgIcon(i);
                return;
            }
        }
    }

    private void RemoveMsgIcon(int index)
    {
        // An out-of-range index is ignored.
        if (index > -1 && index < ItemList.Count)
        {
            Destroy(ItemList[index].gameObject);
            ItemList.RemoveAt(index);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < ItemList.Count; i++)
        {
            Destroy(ItemList[i].gameObject);
        }
        ItemList.Clear();
    }
}
