/// <summary>Kinds of links in chat text; the value is written into the link markup.</summary>
public enum ChatLinkType
{
    None = 0,
    Item = 1,
    Url = 2,
}
