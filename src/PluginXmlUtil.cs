/*
 * Converts between objects and XML text with XmlSerializer, taking either a string or a stream as
 * input and producing a string as output.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;


/// <summary>
/// 
/// XML工具类，可用于序列化，反序列化XML
/// 
/// </summary>
public class PluginXmlUtil
{
    /// <summary>
    /// 反序列化xml
    /// </summary>
    /// <returns></returns>
    public static object Deserialize(System.Type type,string xml)
    {
        using(StringReader sr = new StringReader(xml))
        {
            XmlSerializer xz = new XmlSerializer(type);
            XmlReaderSettings settings = new XmlReaderSettings();
            // A null XmlResolver stops the reader from fetching external DTDs or entities
            // referenced by the XML.
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(sr, settings))
            {
                return xz.Deserialize(reader);
            }
        }
    }

    public static object Deserialize(System.Type type, Stream stream)
    {
        XmlSerializer xz = new XmlSerializer(type);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        // The stream is not closed here, because CloseInput defaults to false, so the caller keeps
        // ownership of it.
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            return xz.Deserialize(reader);
        }
    }

    /// <summary>
    /// 序列化
    /// </summary>
    /// <returns></returns>
    public static string Serializer(System.Type type, object obj)
    {
        MemoryStream stream = new MemoryStream();
        XmlSerializer xz = new XmlSerializer(type);
        try
        {
            xz.Serialize(stream, obj);
        }
        catch (System.InvalidOperationException)//自定义类型没有defalut构造函数会引起报异常，调用xmlReflectionImporter就可避免
        {
            throw;
        }
        // Rewinding to the start is needed; otherwise ReadToEnd would begin at the end of the
        // written data and return an empty string.
        stream.Position = 0;
        StreamReader sr = new StreamReader(stream);
        string str = sr.ReadToEnd();

        sr.Dispose();
        stream.Dispose();

        return str;
    }
}
