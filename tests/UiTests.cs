/*
 * Tests the two loading UI pieces without the loader. LoadingLanguage turns label XML into text by
 * id, and LoadingAlert, attached to the scene's alert object, shows the right buttons and labels
 * and runs the callback of the button clicked. Harness supplies streaming assets and the screen
 * helpers used here.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class UiTests : Harness
{
    [Fact]
    public void LanguageReadsIdsKeepsTheFirstValueAndBreaksLines()
    {
        LoadingLanguage language = new LoadingLanguage();
        language.Init(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "res/LoadingLanguage.xml")));
        Assert.Equal("OK", language.GetString("confirm"));
        // The stored text holds a real line break, which the test name calls breaking lines.
        Assert.Equal("A new version of the game is out.\nPlease download it.", language.GetString("needDownloadGame"));

        // A second Init adds new ids but keeps the text an id already has, so confirm stays OK; an
        // unknown id gives an empty string.
        language.Init("<labes><label id=\"confirm\">Yes</label><label id=\"extra\">More</label></labes>");
        Assert.Equal("OK", language.GetString("confirm"));
        Assert.Equal("More", language.GetString("extra"));
        Assert.Equal(string.Empty, language.GetString("unknown"));
    }

    [Fact]
    public void AlertShowsItsButtonsAndRunsTheirCallbacks()
    {
        LoadingLanguage.instance.Init(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "res/LoadingLanguage.xml")));
        UI = Program.BuildLoadingScene().transform;
        // The component is added by hand because no GameLoading runs in this test.
        LoadingAlert alert = UI.Find("alert").gameObject.AddComponent<LoadingAlert>();
        string clicked = null;

        // Confirm shows the confirm and cancel buttons with their default labels and hides
        // alertBtn; a click closes the alert and runs that button's callback.
        alert.Confirm("Go on?", () => clicked = "confirm", () => clicked = "cancel");
        Assert.Equal("[332f29]Go on?[-]", Alert);
        Assert.Equal("Notice", Label("alert/winPanel/confirmbg/tilteBg/titleLbl"));
        Assert.Equal("OK", Label("alert/winPanel/confirmBtn/confirmBtnLbl"));
        Assert.Equal("Cancel", Label("alert/winPanel/cancelBtn/cancelBtnLbl"));
        Assert.False(UI.Find("alert/winPanel/alertBtn").gameObject.activeSelf);
        Click("cancelBtn");
        Assert.Null(Alert);
        Assert.Equal("cancel", clicked);

        // The fourth argument replaces the confirm button's label.
        alert.Confirm("Again?", () => clicked = "confirm", null, "Yes");
        Assert.Equal("Yes", Label("alert/winPanel/confirmBtn/confirmBtnLbl"));
        Click("confirmBtn");
        Assert.Equal("confirm", clicked);

        alert.Alert("Done", () => clicked = "alert", "Fine");
        Assert.False(UI.Find("alert/winPanel/confirmBtn").gameObject.activeSelf);
        Assert.Equal("Fine", Label("alert/winPanel/alertBtn/alertBtnLbl"));
        Click("alertBtn");
        Assert.Equal("alert", clicked);

        clicked = null;
        // With no callback given, clicking only closes the alert.
        alert.Alert("No callback");
        Click("alertBtn");
        Assert.Null(Alert);
        Assert.Null(clicked);
    }
}
