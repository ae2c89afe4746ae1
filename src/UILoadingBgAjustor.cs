using UnityEngine;

/// <summary>
/// 背景自适应屏幕大小: scales the loading background, keeping its aspect, so that it covers a screen
/// that is wider than the background.
/// </summary>
public class UILoadingBgAjustor : MonoBehaviour
{
    void Start()
    {
        UITexture bg = GetComponent<UITexture>();
        if (bg == null)
        {
            return;
        }
        float scale = ((float)Screen.width / Screen.height) / ((float)bg.width / bg.height);
        if (scale > 1f)
        {
            bg.width = Mathf.CeilToInt(bg.width * scale);
            bg.height = Mathf.CeilToInt(bg.height * scale);
        }
    }
}
