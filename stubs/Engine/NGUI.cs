// Stand-in for NGUI, the UI library the loading screen is built with: only the members the loader
// uses. Nothing is drawn; labels and textures keep their values for the host to read.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}

public class UIWidget : MonoBehaviour
{
    public int width = 100;
    public int height = 100;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
    public UIFont bitmapFont;
}

public class UITexture : UIWidget
{
    public float fillAmount = 1f;
}

public class UICamera : MonoBehaviour
{
    public static Camera mainCamera;
}

/// <summary>NGUI's camera sends "OnClick" to the object under the touch; this turns it into onClick.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}
