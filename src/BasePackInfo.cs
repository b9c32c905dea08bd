/// <summary>
/// Holds a name and a value, both kept as strings.
/// </summary>
public class BasePackInfo
{
    public string ValueName;

    public string ValueNum;

}
