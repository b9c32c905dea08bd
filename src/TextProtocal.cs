/*
 * Turns a VarList into one line of text and back. EncodeMessage writes each value as its VarType
 * number, a colon and the value, and joins the fields with tabs. DeocdeMessage splits that text on
 * tabs and appends each parsed value to the caller's list. Escape and Unescape keep raw tabs and
 * line breaks out of string values, so the split and the trimming of trailing line breaks never
 * cut a string apart.
 */
using System.Globalization;
using System.Text;
using Galletro.Client.Core.Util;

/// <summary>
/// Text form of a VarList for the web requests (GlobalRankQuery): one field per value, fields
/// separated by tabs, each field the VarType number, a colon and the value. Backslash, tab and
/// line breaks inside strings are escaped. Objects, pointers and user data have no text form.
/// </summary>
public static class TextProtocal
{
    public static bool EncodeMessage(VarList args, ref string buf)
    {
        if (args == null)
            return false;
        // The invariant culture is used on both sides, so a locale that writes decimal commas
        // cannot produce text that the decoder reads differently.
        CultureInfo ci = CultureInfo.InvariantCulture;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < args.GetCount(); i++)
        {
            VarType type = args.GetType(i);
            if (i > 0)
                sb.Append('\t');
            sb.Append((int)type).Append(':');
            switch (type)
            {
                case VarType.VT_BOOL: sb.Append(args.GetBool(i) ? 1 : 0); break;
                case VarType.VT_INT32: sb.Append(args.GetInt32(i).ToString(ci)); break;
                case VarType.VT_INT64: sb.Append(args.GetInt64(i).ToString(ci)); break;
                // The "R" format writes enough digits that parsing the text gives back the same
                // float or double value.
                case VarType.VT_F32: sb.Append(args.GetFloat(i).ToString("R", ci)); break;
                case VarType.VT_F64: sb.Append(args.GetDouble(i).ToString("R", ci)); break;
                case VarType.VT_STRING: Escape(sb, args.GetString(i)); break;
                case VarType.VT_WIDESTR: Escape(sb, args.GetWideStr(i)); break;
                // Any other type stops the whole encoding, and buf keeps its old value because it
                // is only assigned once every field has been written.
                default: return false;
            }
        }
        buf = sb.ToString();
        return true;
    }

    /// <summary>Appends the fields of info to args; false at the first field that does not read.</summary>
    public static bool DeocdeMessage(string info, ref VarList args)
    {
        // Trailing NUL, CR and LF characters are dropped so that a terminated reply still parses;
        // a null or empty info adds nothing and counts as success.
        string text = info == null ? string.Empty : info.TrimEnd('\0', '\r', '\n');
        if (text.Length == 0)
            return true;
        CultureInfo ci = CultureInfo.InvariantCulture;
        foreach (string field in text.Split('\t'))
        {
            // Only the first colon separates the type from the value, so a string value such as
            // "a:b" stays whole.
            int colon = field.IndexOf(':');
            int type;
            // When a field fails, args keeps the values already appended before it.
            if (colon < 0 || !int.TryParse(field.Substring(0, colon), NumberStyles.Integer, ci, out type))
                return false;
            string value = field.Substring(colon + 1);
            int n; long l; float f; double d;
            switch ((VarType)type)
            {
                // Any text other than "1" reads as false.
                case VarType.VT_BOOL: args.AddBool(value == "1"); break;
                case VarType.VT_INT32: if (!int.TryParse(value, NumberStyles.Integer, ci, out n)) return false; args.AddInt(n); break;
                case VarType.VT_INT64: if (!long.TryParse(value, NumberStyles.Integer, ci, out l)) return false; args.AddInt64(l); break;
                case VarType.VT_F32: if (!float.TryParse(value, NumberStyles.Float, ci, out f)) return false; args.AddFloat(f); break;
                case VarType.VT_F64: if (!double.TryParse(value, NumberStyles.Float, ci, out d)) return false; args.AddDouble(d); break;
                case VarType.VT_STRING: args.AddString(Unescape(value)); break;
                case VarType.VT_WIDESTR: args.AddWideStr(Unescape(value)); break;
                default: return false;
            }
        }
        return true;
    }

    private static void Escape(StringBuilder sb, string s)
    {
        // A null string is written as an empty value.
        foreach (char c in s ?? string.Empty)
        {
            switch (c)
            {
                case '\\': sb.Append("\\\\"); break;
                case '\t': sb.Append("\\t"); break;
                case '\r': sb.Append("\\r"); break;
                case '\n': sb.Append("\\n"); break;
                default: sb.Append(c); break;
            }
        }
    }

    private static string Unescape(string s)
    {
        StringBuilder sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                char e = s[++i];
                // A backslash before t, r or n gives back that control character, and before any
                // other character gives that character. For example, the text a\\b becomes a\b and
                // a\tb becomes a, a tab, then b. A lone trailing backslash is kept as it is.
                c = e == 't' ? '\t' : e == 'r' ? '\r' : e == 'n' ? '\n' : e;
            }
            sb.Append(c);
        }
        return sb.ToString();
    }
}
