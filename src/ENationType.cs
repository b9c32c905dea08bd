/// <summary>Nations (camps); 0 is none.</summary>
public enum ENationType
{
    NationType_None = 0,
    NationType_1 = 1,
    NationType_2 = 2,
}
