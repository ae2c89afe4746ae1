/*
 * HttpPost puts a SimpleHttp on its own object that survives scene loads; Send starts the request
 * and Update checks it each frame until it is done or timed out, then destroys the object and
 * calls the callback once.
 */
using UnityEngine;
using System.Collections.Generic;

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
        m_startTime = Time.time;
        // A byte body makes WWW send a POST; an empty array takes the place of null so the request
        // stays a POST.
        m_www = new WWW(info.url, info.byteData != null ? info.byteData : new byte[0]);
    }

    void Update()
    {
        if (m_www == null)
        {
            return;
        }
        // Time.time is scaled game time, so the time-out stretches when timeScale is below 1.
        bool timeOut = Time.time - m_startTime > m_info.timeOut;
        if (!m_www.isDone && !timeOut)
        {
            return;
        }
        WWW www = m_www;
        m_www = null;
        GameObject.Destroy(gameObject);
        // A timed-out request is disposed and the callback gets null, so callbacks must test for
        // null.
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
