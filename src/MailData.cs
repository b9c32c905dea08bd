/*
 * Holds one mail's text, timestamps and attachment strings, its status flags kept as ints, and the
 * GameObject that displays it.
 */
using UnityEngine;

public class MailData
{
    public string index = string.Empty;
    public long existTime;
    public string sender = string.Empty;
    public long sendTime;
    public string title = string.Empty;
    public string text = string.Empty;
    public string capital = string.Empty;
    public string items = string.Empty;
    public int type;
    public int isRead;
    public int hasAttachment;
    public int isReceived;
    public int isSelect;
    public GameObject mailGameObject;
}
