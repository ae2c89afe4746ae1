// Stand-in for the XMLParser script the game ships with (XMLParser, XMLNode, XMLNodeList): only the
// calls LoadingLanguage makes. Hands on to System.Xml.
using System.Collections;
using System.Xml;

public class XMLParser
{
    public XMLNode Parse(string content)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(content);
        return new XMLNode(document);
    }
}

public class XMLNodeList : ArrayList
{
}

public class XMLNode
{
    private readonly XmlNode m_node;

    public XMLNode(XmlNode node)
    {
        m_node = node;
    }

    public XMLNode GetNode(string name, int index)
    {
        XMLNodeList list = GetNodeList(name);
        return index < list.Count ? (XMLNode)list[index] : null;
    }

    public XMLNodeList GetNodeList(string name)
    {
        XMLNodeList list = new XMLNodeList();
        foreach (XmlNode child in m_node.ChildNodes)
        {
            if (child.Name == name)
            {
                list.Add(new XMLNode(child));
            }
        }
        return list;
    }

    // "@id" reads the attribute id; null when the node lacks it.
    public string GetValue(string path)
    {
        XmlAttribute attribute = m_node.Attributes == null ? null : m_node.Attributes[path.TrimStart('@')];
        return attribute == null ? null : attribute.Value;
    }

    public string text()
    {
        return m_node.InnerText;
    }
}
