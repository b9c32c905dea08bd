namespace XmlData
{
    /// <summary>A message entry of the XML data; named by an alias in TowerPassAwardPanel, no member is used.</summary>
    public class Message
    {
    }
}
