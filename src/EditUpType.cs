/// <summary>Digit limits of the number input prompt.</summary>
public static class EditUpType
{
    /// <summary>No special limit: the prompt's default of 9 digits.</summary>
    public const int None = 9;
}
