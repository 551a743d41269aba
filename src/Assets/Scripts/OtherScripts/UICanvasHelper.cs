/*
 * Shifts a screen point so the screen centre is the origin: on a 1920×1080 screen, (960,540)
 * becomes (0,0).
 */
using UnityEngine;

/// <summary>
/// 屏幕坐标与界面坐标的换算（界面原点在屏幕中心）
/// </summary>
public class UICanvasHelper
{
    public static UICanvasHelper Instance = new UICanvasHelper();

    public void ScreenToUIPoint(ref Vector2 pos)
    {
        pos = new Vector2(pos.x - Screen.width / 2f, pos.y - Screen.height / 2f);
    }
}
