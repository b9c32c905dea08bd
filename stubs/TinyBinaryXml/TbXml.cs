// Stand-in for TinyBinaryXml (TbXml, TbXmlNode): reads the document from XML text bytes (UTF-8) instead of the binary form.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace TinyBinaryXml
{
    public class TbXml
    {
        /// <summary>Unnamed root; its children are the document's top-level elements.</summary>
        public TbXmlNode docNode;

        public static TbXml Load(byte[] xmlBytes)
        {
            var xml = new TbXml { docNode = new TbXmlNode(string.Empty) };
            if (xmlBytes == null || xmlBytes.Length == 0) return xml;

            var settings = new XmlReaderSettings
            {
                ConformanceLevel = ConformanceLevel.Fragment,
                IgnoreComments = true,
                IgnoreWhitespace = true,
                DtdProcessing = DtdProcessing.Ignore,
            };
            var stack = new Stack<TbXmlNode>();
            stack.Push(xml.docNode);
            string text = Encoding.UTF8.GetString(xmlBytes).TrimStart('\uFEFF');
            using (var reader = XmlReader.Create(new StringReader(text), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        var node = new TbXmlNode(reader.Name);
                        bool empty = reader.IsEmptyElement;
                        if (reader.MoveToFirstAttribute())
                        {
                            do { node.AddAttribute(reader.Name, reader.Value); } while (reader.MoveToNextAttribute());
                            reader.MoveToElement();
                        }
                        stack.Peek().children.Add(node);
                        if (!empty) stack.Push(node);
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        stack.Pop();
                    }
                }
            }
            return xml;
        }
    }

    public class TbXmlNode
    {
        public readonly string name;
        internal readonly List<TbXmlNode> children = new List<TbXmlNode>();
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal TbXmlNode(string name)
        {
            this.name = name;
        }

        internal void AddAttribute(string key, string value)
        {
            values[key] = value;
        }

        /// <summary>
        /// Nodes reached by a '/' separated path of element names, e.g. "Object/Property" gives every
        /// Property under every Object child. Null when none match.
        /// </summary>
        public List<TbXmlNode> GetNodes(string path)
        {
            var current = new List<TbXmlNode> { this };
            foreach (string step in path.Split('/'))
            {
                var next = new List<TbXmlNode>();
                foreach (TbXmlNode n in current)
                    foreach (TbXmlNode c in n.children)
                        if (c.name == step) next.Add(c);
                current = next;
                if (current.Count == 0) return null;
            }
            return current;
        }

        /// <summary>The attribute's text; null when the attribute is missing.</summary>
        public string GetStringValue(string name)
        {
            return values.TryGetValue(name, out string v) ? v : null;
        }
    }
}
