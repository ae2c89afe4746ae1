/*
 * Provides one lazily created, shared table of localized strings. Init parses XML text and adds
 * the id and text of each label element, GetString looks ids up, and Dispose empties and drops the
 * table.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System;


public class LoadingLanguage
{
    private static LoadingLanguage m_instance;
    private Dictionary<string, string> m_dictLanguage = new Dictionary<string, string>();

    public static LoadingLanguage instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new LoadingLanguage();
            }
            return m_instance;
        }
    }


    public void Init(string content)
    {
        XMLParser parser = new XMLParser();
        XMLNode xmlNode = parser.Parse(content);
        XMLNode node = xmlNode.GetNode("labes", 0);
        XMLNodeList langList = node.GetNodeList("label");
        foreach (XMLNode lang in langList)
        {
            string sID = lang.GetValue("@id");
            string sValue = lang.text();
            // Duplicate ids keep their first value, including across repeated Init calls, which
            // merge into the same table.
            if (!m_dictLanguage.ContainsKey(sID))
            {
                m_dictLanguage.Add(sID, sValue);
            }
        }
    }

    public string GetString(string sID)
    {
        string sVal;
        if (m_dictLanguage.TryGetValue(sID, out sVal))
        {
            // A literal backslash-n in the stored text becomes a real newline, so "Line1\nLine2"
            // typed as text yields two lines; unknown ids return an empty string.
            sVal = sVal.Replace("\\n", "\n");
            return sVal;
        }
        return string.Empty;
    }

    public void Dispose()
    {
        if (m_dictLanguage != null)
        {
            m_dictLanguage.Clear();
            m_dictLanguage = null;
        }
    }
}
