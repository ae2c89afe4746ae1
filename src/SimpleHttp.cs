using UnityEngine;
using System.Collections.Generic;
using System.Text;

public enum HTTP_TYPE
{
    POST,
}

/// <summary>
/// Posts through WWW and polls it each frame; the callback gets the WWW when it is done, or null when
/// timeOut seconds pass first.
/// </summary>
public class SimpleHttp : MonoBehaviour
{
    public delegate void HttpCallback(WWW www);

    private HttpInfo m_info;
    private WWW m_www;
    private float m_startTime;

    public static void HttpPost(string url, Dictionary<string, string> formData, byte[] byteData, HttpCallback callback, float timeOut)
    {
        HttpInfo info = new HttpInfo();
        info.url = url;
        info.type = HTTP_TYPE.POST;
        info.formData = formData;
        info.byteData = byteData;
        info.callbackDel = callback;
        info.timeOut = timeOut;

        GameObject httpObj = new GameObject("SimpleHttp");
        GameObject.DontDestroyOnLoad(httpObj);
        httpObj.AddComponent<SimpleHttp>().Send(info);
    }

    private void Send(HttpInfo info)
    {
        m_info = info;
        byte[] data = info.byteData;
        if (data == null)
        {
            StringBuilder form = new StringBuilder();
            if (info.formData != null)
            {
                foreach (KeyValuePair<string, string> kv in info.formData)
                {
                    form.Append(form.Length > 0 ? "&" : "").Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
                }
            }
            data = Encoding.UTF8.GetBytes(form.ToString());
        }
        m_startTime = Time.time;
        m_www = new WWW(info.url, data);
    }

    void Update()
    {
        if (m_www == null)
        {
            return;
        }
        bool timeOut = Time.time - m_startTime > m_info.timeOut;
        if (!m_www.isDone && !timeOut)
        {
            return;
        }
        WWW www = m_www;
        m_www = null;
        GameObject.Destroy(gameObject);
        if (!www.isDone)
        {
            www.Dispose();
            www = null;
        }
        if (m_info.callbackDel != null)
        {
            m_info.callbackDel(www);
        }
    }
}
