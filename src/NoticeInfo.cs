/*
 * Holds one notice or agreement entry: index, title, text and icons.
 */
using GameDataEditor;
using UnityEngine;

public class NoticeInfo
{
    public int index;
    public string strName = string.Empty;
    public string strText = string.Empty;
    public EnumNoticeIcon[] sIcon;
}
