/// <summary>Text colour levels for LabelTool.Quality.</summary>
public enum TextColorType
{
    NWhite = 1,
    NGreen = 2,
}
