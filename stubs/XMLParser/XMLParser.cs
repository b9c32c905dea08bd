// Stand-in for the small XMLParser script: XML text to XMLNode tables ("@attr" values, "_text", child lists by tag name).
using System.Collections;
using System.IO;
using System.Xml;

/// <summary>
/// Parse returns a document node whose keys are the top-level tag names, each holding an
/// XMLNodeList; several top-level elements are allowed.
/// </summary>
public class XMLParser
{
    public XMLNode Parse(string content)
    {
        var root = new XMLNode();
        root["_text"] = "";
        if (string.IsNullOrEmpty(content)) return root;

        var settings = new XmlReaderSettings
        {
            ConformanceLevel = ConformanceLevel.Fragment,
            IgnoreComments = true,
            IgnoreProcessingInstructions = true,
            DtdProcessing = DtdProcessing.Ignore,
        };
        var stack = new System.Collections.Generic.Stack<XMLNode>();
        stack.Push(root);
        using (var reader = XmlReader.Create(new StringReader(content), settings))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        var node = new XMLNode();
                        node["_text"] = "";
                        string name = reader.Name;
                        bool empty = reader.IsEmptyElement;
                        if (reader.MoveToFirstAttribute())
                        {
                            do { node["@" + reader.Name] = reader.Value; } while (reader.MoveToNextAttribute());
                            reader.MoveToElement();
                        }
                        XMLNode parent = stack.Peek();
                        var list = parent[name] as XMLNodeList;
                        if (list == null)
                        {
                            list = new XMLNodeList();
                            parent[name] = list;
                        }
                        list.Add(node);
                        if (!empty) stack.Push(node);
                        break;
                    case XmlNodeType.EndElement:
                        stack.Pop();
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        XMLNode owner = stack.Peek();
                        owner["_text"] = (string)owner["_text"] + reader.Value;
                        break;
                }
            }
        }
        return root;
    }
}

/// <summary>
/// A parsed element. Paths separate steps with '>': a tag name picks the child list, a number
/// picks an entry of that list, "@name" an attribute, "_text" the text.
/// Example: GetValue("Object>0>@Name").
/// </summary>
public class XMLNode : Hashtable
{
    public XMLNodeList GetNodeList(string path)
    {
        return GetObject(path) as XMLNodeList;
    }

    public string GetValue(string path)
    {
        return GetObject(path) as string;
    }

    object GetObject(string path)
    {
        object current = this;
        foreach (string step in path.Split('>'))
        {
            if (current is XMLNode node)
            {
                current = node[step];
            }
            else if (current is XMLNodeList list && int.TryParse(step, out int index))
            {
                current = index >= 0 && index < list.Count ? list[index] : null;
            }
            else
            {
                return null;
            }
            if (current == null) return null;
        }
        return current;
    }
}

public class XMLNodeList : ArrayList
{
}
