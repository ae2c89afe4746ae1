/*
 * Drives a modal dialog built from child objects found by fixed paths under this transform, shown
 * either as a two-button confirm or a one-button alert. Awake caches the labels and buttons,
 * applies the font given to SetFont, and routes all three button clicks to one handler. Confirm
 * and Alert show the dialog, choose which buttons are visible, fill in text with localized
 * defaults from LoadingLanguage, and store the callbacks. A click hides the dialog and then
 * invokes the matching stored callback.
 */
using UnityEngine;

/// <summary>
/// Loading alert.
/// </summary>
public class LoadingAlert : MonoBehaviour
{
    UIFont m_font;
    UILabel contentLabel;
    UILabel confirmLabel;
    UILabel cancelLabel;
    UILabel alertLabel;
    UILabel titleLbl;

    GameObject confirmBtn;
    GameObject cancelBtn;
    GameObject alertBtn;

    AlertDelegate confirmDelFun;
    AlertDelegate cancelDelFun;
    AlertDelegate alertDelFun;

    void Awake()
    {
        // Labels get whatever m_font holds at this moment, which is null if SetFont has not run
        // yet; a later SetFont call does not change labels already set here.
        foreach (UILabel mLabel in GetComponentsInChildren<UILabel>())
        {
            mLabel.bitmapFont = m_font;
        }

        // Each Find path must exist in the dialog hierarchy, because Find returns null for a
        // missing child and the GetComponent call then throws.
        contentLabel = transform.Find("winPanel/messageLbl").GetComponent<UILabel>();
        confirmLabel = transform.Find("winPanel/confirmBtn/confirmBtnLbl").GetComponent<UILabel>();
        cancelLabel = transform.Find("winPanel/cancelBtn/cancelBtnLbl").GetComponent<UILabel>();
        alertLabel = transform.Find("winPanel/alertBtn/alertBtnLbl").GetComponent<UILabel>();
        titleLbl = transform.Find("winPanel/confirmbg/tilteBg/titleLbl").GetComponent<UILabel>();

        // LoadingLanguage.Init must have run first, otherwise the lookup returns an empty title.
        titleLbl.text = LoadingLanguage.instance.GetString("Notice");

        confirmBtn = transform.Find("winPanel/confirmBtn").gameObject;
        cancelBtn = transform.Find("winPanel/cancelBtn").gameObject;
        alertBtn = transform.Find("winPanel/alertBtn").gameObject;

        // Assigning onClick replaces any earlier listener, and all three buttons share
        // ClickHandler, which tells them apart by object name.
        UIEventListener.Get(confirmBtn).onClick  = ClickHandler;
        UIEventListener.Get(cancelBtn).onClick   = ClickHandler;
        UIEventListener.Get(alertBtn).onClick    = ClickHandler;
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Confirm the specified content,confirmDelFun, cancelDelFun, confirmContent and cancelContent.
    /// </summary>
    /// <param name="content">Content.</param>
    /// <param name="confirmDelFun">Confirm del fun.</param>
    /// <param name="cancelDelFun">Cancel del fun.</param>
    /// <param name="confirmContent">Confirm content.</param>
    /// <param name="cancelContent">Cancel content.</param>
    public void Confirm(string content, AlertDelegate confirmDelFun, AlertDelegate cancelDelFun = null, string confirmContent = "", string cancelContent = "")
    {
        // On the first show this activation also runs Awake, so the cached references exist before
        // they are used below.
        gameObject.SetActive(true);

        // Null or empty button texts fall back to localized strings; for example, Confirm("Quit?",
        // onYes) labels the buttons with the lookups for "confirm" and "cancel".
        if (string.IsNullOrEmpty(confirmContent))
        {
            confirmContent = LoadingLanguage.instance.GetString("confirm");
        }
        if (string.IsNullOrEmpty(cancelContent))
        {
            cancelContent = LoadingLanguage.instance.GetString("cancel");
        }

        confirmBtn.SetActive(true);
        cancelBtn.SetActive(true);
        alertBtn.SetActive(false);

        // The message is wrapped in NGUI color markup and closed with [-].
        contentLabel.text = string.Format("[332f29]{0}[-]", content);
        confirmLabel.text = confirmContent;
        cancelLabel.text = cancelContent;

        // Both callbacks are replaced on every call, so passing a null cancelDelFun clears a
        // cancel callback left from an earlier dialog.
        this.confirmDelFun = confirmDelFun;
        this.cancelDelFun = cancelDelFun;
    }

    /// <summary>
    /// Alert the specified content, alertDelFun and alertContent.
    /// </summary>
    /// <param name="content">Content.</param>
    /// <param name="alertDelFun">Alert del fun.</param>
    /// <param name="alertContent">Alert content.</param>
    public void Alert(string content, AlertDelegate alertDelFun = null, string alertContent = "")
    {
        gameObject.SetActive(true);

        if (string.IsNullOrEmpty(alertContent))
        {
            // Alert reuses the "confirm" string as its default button text.
            alertContent = LoadingLanguage.instance.GetString("confirm");
        }

        confirmBtn.SetActive(false);
        cancelBtn.SetActive(false);
        alertBtn.SetActive(true);

        contentLabel.text = string.Format("[332f29]{0}[-]", content);
        alertLabel.text = alertContent;

        // Only alertDelFun is set here; any stored confirm and cancel callbacks remain, but their
        // buttons are hidden.
        this.alertDelFun = alertDelFun;
    }

    /// <summary>
    /// Raises the click event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void ClickHandler(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Matching is done on GameObject names, so renaming a button in the hierarchy stops its
        // callback from running; unknown names are ignored.
        switch (go.name)
        {
            case "confirmBtn":
                ConfirmHandler();
                break;

            case "cancelBtn":
                CancelHandler();
                break;

            case "alertBtn":
                AlertHandler();
                break;
        }
    }

    /// <summary>
    /// Confirms the handler.
    /// </summary>
    private void ConfirmHandler()
    {
        // Hiding the dialog before invoking the callback lets that callback open another dialog
        // through Confirm or Alert without it being hidden again afterwards.
        gameObject.SetActive(false);

        if (confirmDelFun != null)
        {
            confirmDelFun();
        }
    }
    /// <summary>
    /// Cancels the handler.
    /// </summary>
    private void CancelHandler()
    {
        gameObject.SetActive(false);

        if (cancelDelFun != null)
        {
            cancelDelFun();
        }
    }

    /// <summary>
    /// Alerts the handler.
    /// </summary>
    private void AlertHandler()
    {
        gameObject.SetActive(false);

        if (alertDelFun != null)
        {
            alertDelFun();
        }
    }

    /// <summary>
    /// Sets the font.
    /// </summary>
    /// <param name="uiFont">User interface font.</param>
    public void SetFont(UIFont uiFont)
    {
        m_font = uiFont;
    }
        
    public delegate void AlertDelegate();
}
