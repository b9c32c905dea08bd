/*
 * Wraps text in label markup. Color helpers put a <color=...> tag before the string and </color>
 * after it. Style helpers use bracket tags such as [b] and [u], and combined styles nest one
 * helper inside another. Quality and GetStringColorByType pick a color from a number, and
 * CustomString builds a bracket color code from red, green and blue components.
 */
using System.Globalization;

public class LabelTool
{
    /// <summary>
    /// Opening tags only; every color helper appends &lt;/color&gt; to close them.
    /// </summary>
    private static string black = "<color=#000000>";
    private static string white = "<color=#FFFFFF>";
    private static string green = "<color=#258838>";
    private static string blue = "<color=#0871FE>";
    private static string purple = "<color=#9B20D0>";
    private static string orange = "<color=#AD6E1D>";
    private static string red = "<color=#ff0000>";
    private static string yellow = "<color=#ffd400>";
    private static string grey = "<color=#777777>";
    private static string whiteGrey = "<color=#3F4747>";

    private static string battleBlue = "<color=#44B1ED>";
    private static string battleGreen = "<color=#6FD34D>";
    private static string battleRed = "<color=#DC2C10>";
    private static string battleYellow = "<color=#FEDF9E>";

    // equip label
    private static string equipWhite = "<color=#3f3747>";
    private static string equipWhiteGrey = "<color=#878888>";


    /// <summary>
    /// Uses bracket tags, unlike the color helpers, which use angle-bracket rich text.
    /// </summary>
    public static string Bold(string str)
    {
        return UtilTools.StringBuilder("[b]", str, "[/b]");
    }

    public static string WhiteGrey(string str)
    {
        return UtilTools.StringBuilder(whiteGrey, str, "</color>");
    }

    public static string Italic(string str)
    {
        return UtilTools.StringBuilder("[i]", str, "[/i]");
    }

    public static string HeadPickCopper(string str)
    {
        return UtilTools.StringBuilder("<color=#F9EE8E>", str, "</color>");
    }
    public static string HeadPickGold(string str)
    {
        return UtilTools.StringBuilder("<color=#FFFBDC>", str, "</color>");
    }
    public static string HeadPickExp(string str)
    {
        return UtilTools.StringBuilder("<color=#95F98E>", str, "</color>");
    }

    public static string Underline(string str)
    {
        return UtilTools.StringBuilder("[u]", str, "[/u]");
    }

    public static string Strikethrough(string str)
    {
        return UtilTools.StringBuilder("[s]", str, "[/s]");
    }
    /// <summary>
    /// Puts [url=target] around the underlined text, so links always appear underlined.
    /// </summary>
    public static string Url(string url, string str)
    {
        return UtilTools.StringBuilder("[url=", url, "]", Underline(str), "[/url]");
    }
    /// <summary>
    /// Bold is applied first, giving [i][b]text[/b][/i].
    /// </summary>
    public static string BoldItalic(string str)
    {
        return Italic(Bold(str));
    }

    public static string BoldUnderline(string str)
    {
        return Underline(Bold(str));
    }

    public static string BoldStrikethrough(string str)
    {
        return Strikethrough(Bold(str));
    }
    /// <summary>
    /// Types 1, 2 and 3 give blue, yellow and red; any other type returns null, which callers must
    /// handle.
    /// </summary>
    public static string GetStringColorByType(string str, int type)
    {
        if (type == 1)
        {
            return BlueString(str);
        }
        else if (type == 2)
        {
            return YellowString(str);
        }
        else if (type == 3)
        {
            return RedString(str);
        }
        return null;
    }
    public static string ItalicUnderline(string str)
    {
        return Italic(Underline(str));
    }

    public static string ItalicStrikethrough(string str)
    {
        return Italic(Strikethrough(str));
    }
    public static string BlackString(string str)
    {
        return UtilTools.StringBuilder(black, str, "</color>");
    }
    public static string WhiteString(string str)
    {
        return UtilTools.StringBuilder(white, str, "</color>");
    }
    public static string RedString(string str)
    {
        return UtilTools.StringBuilder(red, str, "</color>");
    }
    public static string YellowString(string str)
    {
        return UtilTools.StringBuilder(yellow, str, "</color>");
    }
    public static string GreyString(string str)
    {
        return UtilTools.StringBuilder(grey, str, "</color>");
    }
    public static string BlueString(string str)
    {
        return UtilTools.StringBuilder(blue, str, "</color>");
    }
    public static string PurpleString(string str)
    {
        return UtilTools.StringBuilder(purple, str, "</color>");
    }
    public static string GreenString(string str)
    {
        return UtilTools.StringBuilder(green, str, "</color>");
    }
    public static string OrangeString(string str)
    {
        return UtilTools.StringBuilder(orange, str, "</color>");
    }
    // equip label
    public static string EquipWhiteString(string str)
    {
        return UtilTools.StringBuilder(equipWhite, str, "</color>");
    }
    public static string EquipWhiteGreyString(string str)
    {
        return UtilTools.StringBuilder(equipWhiteGrey, str, "</color>");
    }
    public static string SkillDesString(string str)
    {
        return UtilTools.StringBuilder("<color=#CA2700>", str, "</color>");
    }
    /// <summary>
    /// Levels 1 to 5 map to green, blue, purple, orange and red; 0 and any other value, negatives
    /// included, fall back to white.
    /// </summary>
    public static string Quality(string str, int quality)
    {
        switch (quality)
        {
            case 0:
            default:
                return WhiteString(str);
            case 1:
                return GreenString(str);
            case 2:
                return BlueString(str);
            case 3:
                return PurpleString(str);
            case 4:
                return OrangeString(str);
            case 5:
                return RedString(str);
        }
    }

    /// <summary>
    /// Builds [RRGGBB]text[-]; for r 255, g 0 and b 10 the code is FF000A.
    /// </summary>
    public static string CustomString(string str, int r, int g, int b)
    {
        return UtilTools.StringBuilder("[", Decimal2Hexadecimal(r), Decimal2Hexadecimal(g), Decimal2Hexadecimal(b), "]", str, "[-]");
    }

    /// <summary>
    /// Formats the value as uppercase hex and pads a single digit to two: 5 gives 05 and 255 gives
    /// FF. Values above 255 give longer strings, for example 300 gives 12C, so components are meant
    /// to stay within 0 to 255.
    /// </summary>
    public static string Decimal2Hexadecimal(int count)
    {
        string strHexa = count.ToString("X");
        try
        {
            int.Parse(strHexa, NumberStyles.AllowHexSpecifier);
        }
        catch
        {
            strHexa = "00";
        }
        if (strHexa.Length < 2)
        {
            strHexa = UtilTools.StringBuilder("0" , strHexa);
        }
        return strHexa;
    }

    /// <summary>
    /// Battle text uses its own palette, separate from the general colors above.
    /// </summary>
    public static string BattleBlue(string str)
    {
        return UtilTools.StringBuilder(battleBlue, str, "</color>");
    }
    public static string BattleGreen(string str)
    {
        return UtilTools.StringBuilder(battleGreen, str, "</color>");
    }
    public static string BattleRed(string str)
    {
        return UtilTools.StringBuilder(battleRed, str, "</color>");
    }
    public static string BattleYellow(string str)
    {
        return UtilTools.StringBuilder(battleYellow, str, "</color>");
    }
}
