// J27 menu navigation, J28 gamepad connection, J29 window, J30 UI effects, J31 save slots.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MenuTests {
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static GameObject Selected => EventSystem.current.currentSelectedGameObject;

    [Fact]
    public void GamepadMovesSelectionAnimatesButtonsAndDrivesOptionList() {
        // From the title, UIDown is expected to select ScenarioButton. It shows its HighLight, a
        // minWidth of 20 and an x scale of 1.1 with z left at 1, while StartButton's HighLight
        // fades out.
        using var play = Play.ToTitle().Run("press UIDown", "wait 0.5");
        Assert.Equal("ScenarioButton", Selected.name);
        var scenario = GameObject.Find("ScenarioButton");
        Assert.Equal(1f, scenario.GetComponentsInChildren<Image>().Single(i => i.name == "HighLight").color.a, 2);
        Assert.Equal(20f, scenario.GetComponent<LayoutElement>().minWidth, 1);
        Assert.Equal(1.1f, scenario.transform.localScale.x, 2);
        Assert.Equal(1f, scenario.transform.localScale.z);
        Assert.Equal(0f, GameObject.Find("StartButton").GetComponentsInChildren<Image>().Single(i => i.name == "HighLight").color.a, 2);

        // select sets the selection directly. Submitting on OptionButton plays se_decide and opens
        // the option list with its marker on Japanese.
        play.Run("select OptionButton", "press UISubmit", "wait 0.5");
        Assert.Contains("* sound start: se_decide", play.output.ToString());
        Assert.True(GameObject.Find("OptionJapanese").GetComponentInChildren<Image>().enabled);
        // UIDown moves the marker to English.
        play.Run("press UIDown");
        Assert.True(GameObject.Find("OptionEnglish").GetComponentInChildren<Image>().enabled);
        // Submitting Japanese applies it and moves the selection to OptionHold.
        play.Run("press UIUp", "press UISubmit", "wait 0.2");
        Assert.Equal(LanguageType.Japanese, ScenarioHierarchy.langageType);
        Assert.False(GameObject.Find("OptionEnglish").GetComponentInChildren<Image>().enabled);
        Assert.Equal("OptionHold", Selected.name);
        Assert.False(Application.isQuitting);
        // One step down from OptionHold, submit picks English.
        play.Run("press UIDown", "press UISubmit", "wait 0.2");
        Assert.Equal(LanguageType.English, ScenarioHierarchy.langageType);
        // Cancel closes the list, returns the selection to OptionButton and greys the indicator
        // again.
        play.Run("press UICancel", "wait 0.5");
        Assert.Null(GameObject.Find("OptionList"));
        Assert.Equal("OptionButton", Selected.name);
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Find<Image>("OptionIndicator").color);

        // On LanguageGroup, UIUp and submit leave English set, and cancel returns the selection to
        // StartButton.
        play.Run("select LanguageGroup", "press UIUp", "press UISubmit", "wait 0.2");
        Assert.Equal(LanguageType.English, ScenarioHierarchy.langageType);
        play.Run("select LanguageGroup", "press UICancel");
        Assert.Equal("StartButton", Selected.name);
    }

    [Fact]
    public void ClickPunchesTheButtonScaleAndReturns() {
        // 0.1 s after a click the scale is away from 1; one second later it rests between 1 and
        // 1.1.
        using var play = Play.ToTitle().Run("click OptionButton", "wait 0.1");
        var option = GameObject.Find("OptionButton").transform;
        Assert.NotEqual(1f, option.localScale.x, 3);
        play.Run("wait 1");
        Assert.InRange(option.localScale.x, 1f, 1.1f);
        var rest = option.localScale;
        // Two clicks 0.1 s apart must end on the same rest scale, so punches are not expected to
        // build up.
        play.Run("click OptionButton", "wait 0.1", "click OptionButton", "wait 1");
        Assert.Equal(rest.x, option.localScale.x, 3);
    }

    [Fact]
    public void GamepadConnectionIsReportedAndInputFollowsConnectionAndLock() {
        // Connection and disconnection are logged. After mouse, UIDown with no pad keeps mouse
        // mode, and a connected pad leaves it.
        using var play = Play.ToTitle().Run("mouse", "connect Pad", "disconnect");
        var output = play.output.ToString();
        Assert.Contains("log: A controller was connected! Name : Pad Id : 0 Type : Joystick", output);
        Assert.Contains("log: A controller is being disconnected! Name = Pad", output);
        Assert.Contains("log: A controller was disconnected! Name = Pad", output);

        play.Run("press UIDown");
        Assert.True(UISelectManager.isMouseMode);
        play.Run("connect Pad", "press UIDown");
        Assert.False(UISelectManager.isMouseMode);

        play.Run("mouse");
        // isLock is static, so it is set back to false before the test ends.
        RewiredControllerConectionManager.isLock = true;
        play.Run("press UIDown");
        Assert.True(UISelectManager.isMouseMode);
        RewiredControllerConectionManager.isLock = false;
        play.Run("press UIDown");
        Assert.False(UISelectManager.isMouseMode);
    }

    [Fact]
    public void WindowKeepsAspectAndCameraAndPanelFollow() {
        // A 1280x1000 window is expected to end at 1280x720, keeping the width and the 16:9 shape.
        // A wider 1600x720 is expected to report 1280x720 too.
        using var play = Play.ToTitle().Run("resize 1280 1000", "wait 0.2");
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        play.Run("resize 1600 720", "wait 0.2");
        Assert.Contains("window 1280x720", play.Screen());
        Assert.Equal(4.8f, Find<Camera>("Main Camera").orthographicSize, 2);
        Assert.Equal(0.316f, Find<Camera>("Main Camera").rect.width, 3);

        // OptionWindow opens at unit scale; Close disables it within half a second and removes
        // OptionFrame.
        play.Run("click OptionButton", "wait 0.5");
        var window = Find<WindowUtility>("OptionWindow");
        Assert.True(window.enabled);
        Assert.Equal(Vector3.one, window.transform.localScale);
        window.Close();
        play.Run("wait 0.5");
        Assert.False(window.enabled);
        Assert.Null(GameObject.Find("OptionFrame"));
    }

    [Fact]
    public void EffectsColourTextFollowEnablingSizeEdgesAndScaleTime() {
        using var play = Play.ToTitle();
        // The Graphic stub adds corners top-left, top-right, bottom-right, bottom-left. So vertex
        // 0 is the top-left, tinted (1, 0.9, 0.5), and vertex 3 is the bottom-left, left white.
        var mesh = Find<Text>("TitleText").mesh;
        Assert.Equal(new Color(1, 0.9f, 0.5f), mesh[0].color);
        Assert.Equal(Color.white, mesh[3].color);
        // The indicator is grey while OptionWindow is closed and gold while open. The edge
        // gradients are expected 20 wide down the left and 20 high along the top.
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Find<Image>("OptionIndicator").color);
        play.Run("click OptionButton", "wait 0.5");
        Assert.Equal(new Color(1, 0.8f, 0.2f), Find<Image>("OptionIndicator").color);
        Assert.Equal(new Vector2(20, 600), ((RectTransform)GameObject.Find("LeftGradient").transform).sizeDelta);
        Assert.Equal(new Vector2(800, 20), ((RectTransform)GameObject.Find("TopGradient").transform).sizeDelta);
        Find<WindowUtility>("OptionWindow").Close();
        play.Run("wait 0.5");
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Find<Image>("OptionIndicator").color);

        // A minute-long Wait keeps the scenario running while the Test scene's time scale is
        // checked at 2.
        Play.WriteScenario(play.dataPath, "English", "check", "[Wait(60000)]");
        play.Start().Run("wait 5", "pick ScenarioDropdown 0", "click TestButton", "wait 2");
        Assert.Equal(2f, Time.timeScale);
    }

    [Fact]
    public void SaveWindowCollectsItsSlots() {
        using var play = Play.ToTitle().Run("click OptionButton", "wait 0.5");
        // _saveSlotList is private, so it is read by reflection. If the field is renamed, GetField
        // returns null and the test fails with an exception.
        var slots = (System.Collections.IList)typeof(SaveWindow).GetField("_saveSlotList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(Object.FindObjectOfType<SaveWindow>());
        Assert.Equal(3, slots.Count);
        Assert.DoesNotContain("error:", play.output.ToString());
    }
}
