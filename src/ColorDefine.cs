/*
 * Holds shared UnityEngine.Color values as public static fields. Some are copied from Unity's
 * built-in colours, and others are built from 8-bit RGB channels scaled into Unity's 0–1 range.
 */
using UnityEngine;

public class ColorDefine
{
    /// <summary>
    /// These fields are static but not readonly, so assigning one changes the colour seen by every
    /// later reader.
    /// </summary>
    public static Color Black = Color.black;
    public static Color Blue = Color.blue;
    public static Color Red = Color.red;
    public static Color Cyan = Color.cyan;
    public static Color Grey = Color.gray;
    public static Color Green = Color.green;
    public static Color White = Color.white;
    public static Color Yellow = Color.yellow;

    /// <summary>
    /// Each channel is value/255, for example 249/255 ≈ 0.976. The three-argument constructor
    /// leaves alpha at 1.
    /// </summary>
    public static Color CopperTop = new Color(249.0f / 255.0f, 238.0f / 255.0f, 142.0f / 255.0f);
    public static Color CopperBottom = new Color(196.0f / 255.0f, 154.0f / 255.0f, 54.0f / 255.0f);
    public static Color silverTop = new Color(1, 251.0f / 255.0f, 220.0f / 255.0f);
    public static Color silverBottom = new Color(1.0f, 218.0f / 255.0f, 72.0f / 255.0f);
    public static Color ExpTop = new Color(149.0f / 255.0f, 249.0f / 255.0f, 142.0f / 255.0f);
    public static Color ExpBottom = new Color(64.0f / 255.0f, 196.0f / 255.0f, 54.0f / 255.0f);

    /// <summary>
    /// The channels are written as ready-made fractions: 0.90588236 is 231/255, 0.6823529667 is
    /// 174/255 and 0.02352941212 is 6/255.
    /// </summary>
    public static Color Orange = new Color(0.90588236f, 0.6823529667f, 0.02352941212f);

    /// <summary>
    /// 购买提示 棕
    /// </summary>
    public static Color Orange2 = new Color(234.0f / 255.0f, 204.0f / 255.0f, 167.0f / 255.0f);

    /// <summary>
    /// 购买提示 褐
    /// </summary>
    public static Color Orange3 = new Color(0.8862745f, 0.6509804f, 0.2470588f);

    /// <summary>
    /// 接受任务提示绿
    /// </summary>
    public static Color Green1 = new Color(0.4352941f, 0.827451f, 0.3019608f);
}
