using System.Collections;
using System.Text;

public class DataUtils
{
    public static byte[] StringToBytes(string str)
    {
        return Encoding.UTF8.GetBytes(str);
    }

    public static string BytesToString(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Parses "a=1&amp;b=2" into a Hashtable; never null. A value keeps any '=' after the first.
    /// </summary>
    public static Hashtable HttpGetInfo(string info)
    {
        Hashtable hash = new Hashtable();
        if (string.IsNullOrEmpty(info))
        {
            return hash;
        }
        foreach (string pair in info.Split('&'))
        {
            int index = pair.IndexOf('=');
            if (index > 0)
            {
                hash[pair.Substring(0, index)] = pair.Substring(index + 1);
            }
        }
        return hash;
    }
}
