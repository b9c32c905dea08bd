/// <summary>Whether the awake properties are added to a partner property package.</summary>
public enum PartnerAwakePropAdd
{
    None = 0,
    Add = 1,
}
