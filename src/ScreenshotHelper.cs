using UnityEngine;
using System.IO;

/// <summary>
/// Captures a rect of the screen on the next frame, once it is drawn, writes it as a PNG and calls back.
/// </summary>
public class ScreenshotHelper : MonoBehaviour
{
    private string m_path;
    private Rect m_rect;
    private System.Action m_callback;

    public void CaptureScreenshot(string path, Rect rect, System.Action callback)
    {
        m_path = path;
        m_rect = rect;
        m_callback = callback;
    }

    void Update()
    {
        if (m_callback == null)
        {
            return;
        }
        Texture2D texture = new Texture2D((int)m_rect.width, (int)m_rect.height);
        texture.ReadPixels(m_rect, 0, 0);
        texture.Apply();
        File.WriteAllBytes(m_path, texture.EncodeToPNG());
        Destroy(texture);

        System.Action callback = m_callback;
        m_callback = null;
        callback();
    }
}
