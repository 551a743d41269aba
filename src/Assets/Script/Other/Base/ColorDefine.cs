/*
 * Named RGB colors kept as static read-only values, each component in Unity's 0–1 range; the
 * three-argument Color constructor leaves alpha at 1, so all of them are opaque.
 */
using UnityEngine;

/// <summary>
/// 颜色定义
/// </summary>
public static class ColorDefine
{
    public static readonly Color HouseYellowColor = new Color(0.95f, 0.75f, 0.1f);
    public static readonly Color HouseGreenColor = new Color(0.2f, 0.7f, 0.2f);
    public static readonly Color HouseRedColor = new Color(0.85f, 0.15f, 0.1f);
    public static readonly Color DepthGrayColor = new Color(0.3f, 0.3f, 0.3f);
    public static readonly Color SimpleGrayColor = new Color(0.6f, 0.6f, 0.6f);
    public static readonly Color HighLightColor = new Color(1f, 0.9f, 0.4f);
}
