/*
 * Holds one HTTP request's settings: target, timeout, request type, payload and completion
 * callback.
 */
using System.Collections.Generic;

/// <summary>
/// Http info.
/// </summary>
public class HttpInfo 
{
    public string url;
    public float timeOut = 10.0f;
    public HTTP_TYPE type;
    public Dictionary<string,string> formData;
    public byte[] byteData;
    public SimpleHttp.HttpCallback callbackDel;
}
