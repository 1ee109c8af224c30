// J3 language, J4 continue, J5 title buttons, J6 staff roll, J7 scenario picker.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests {
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void LanguageButtonSetsEveryLocalisationAndIsSaved() {
        // Clicking the language button switches language, fonts, logo, animator and layout spacing
        // at once.
        using var play = Play.ToTitle().Run("click ChineseButton");
        Assert.Equal(LanguageType.SimplifiedChinese, ScenarioHierarchy.langageType);
        Assert.Equal(FontStyle.Bold, GameObject.Find("ChineseButton").GetComponentInChildren<Text>().fontStyle);
        Assert.Equal(FontStyle.Normal, GameObject.Find("EnglishButton").GetComponentInChildren<Text>().fontStyle);
        var label = GameObject.Find("StartButton").GetComponentInChildren<Text>();
        Assert.Equal("开始", label.text);
        Assert.Equal("font_zh", label.font.name);
        Assert.Equal(1.1f, label.lineSpacing);
        Assert.Equal("title_logo_zh", Find<Image>("Logo").sprite.name);
        Assert.Equal("title_logo_zh", Find<Animator>("Logo").runtimeAnimatorController.name);
        Assert.Equal(25f, Find<VerticalLayoutGroup>("Menu").spacing);

        // Dropdown index 0 is Japanese here; the same label object is updated in place rather than
        // replaced.
        play.Run("pick LanguageDropdown 0");
        Assert.Equal(LanguageType.Japanese, ScenarioHierarchy.langageType);
        Assert.Equal("はじめる", label.text);

        // After the restart the language is the one set by the button, not the later dropdown
        // pick.
        play.Start().Run("wait 1");
        Assert.Equal(LanguageType.SimplifiedChinese, ScenarioHierarchy.langageType);
    }

    [Fact]
    public void StartButtonContinuesFromLastOpenedScenarioOrDefault() {
        // With nothing opened in the save, Start falls back to day0.
        using var play = Play.ToTitle().Run("click StartButton", "wait 2");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("day0", ScenarioHierarchy.nextScenario);

        SaveInspector.model.openScenarioKeyList.AddRange(new[] { "day0", "day1" });
        SaveInspector.Save();
        // The restart needs the full five-second wait to reach the title again before Start is
        // clicked; the last opened key, day1, becomes the next scenario.
        play.Start().Run("wait 5", "click StartButton", "wait 2");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("day1", ScenarioHierarchy.nextScenario);
    }

    [Fact]
    public void TitleButtonsChangeSceneDeleteSaveShowVersionAndQuit() {
        using var play = Play.ToTitle();
        Assert.Contains("/Canvas/VersionText text=\"ver 1.0.0\"", play.Screen());

        SaveInspector.model.openScenarioKeyList.Add("day2");
        // Deleting the save empties the opened list and flags the next start as a first start
        // again.
        play.Run("click DeleteSaveButton");
        Assert.Empty(SaveInspector.model.openScenarioKeyList);
        Assert.True(SaveInspector.model.isFirstStartUp);

        play.Run("click TestButton", "wait 2");
        Assert.Equal("Test", SceneManager.GetActiveScene().name);

        // After a restart the list is still empty, so the delete reached disk and not only the
        // in-memory model.
        play.Start().Run("wait 5");
        Assert.Empty(SaveInspector.model.openScenarioKeyList);
        play.Run("click ExitButton");
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void StaffRollScrollsFasterWhileHeldAndFadesBack() {
        // The 1.5-second wait lets the roll begin moving before the baseline is taken.
        using var play = Play.ToTitle().Run("click StaffRollButton", "wait 1.5");
        var credits = GameObject.Find("Credits").transform;
        var y0 = credits.localPosition.y;
        play.Run("wait 1");
        var slow = credits.localPosition.y - y0;
        // At normal speed the credits rise 300 units in one second, compared to zero decimal
        // places.
        Assert.Equal(300f, slow, 0);
        play.Run("mouse down", "wait 1", "mouse up");
        // Traced: the total minus y0 is one slow second plus one held second, so the held second
        // alone must exceed 3 × 300 = 900 units.
        Assert.True(credits.localPosition.y - y0 - slow > 3 * slow);

        // Twelve more seconds carry the roll to its end; the credits are removed and the fader is
        // disabled again.
        play.Run("wait 12");
        Assert.Null(GameObject.Find("Credits"));
        Assert.False(Find<Image>("Fader").enabled);
    }

    [Fact]
    public void StaffRollSkipButtonCancelsIt() {
        // Skip is pressed two seconds into the roll, and 2.5 seconds later the credits are gone
        // with the title still active.
        using var play = Play.ToTitle().Run("click StaffRollButton", "wait 2", "click SkipButton", "wait 2.5");
        Assert.Null(GameObject.Find("Credits"));
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ScenarioDropdownListsLanguageFolderAndPickSetsNextScenario() {
        using var play = new Play();
        // The files are written before the five-second wait, so the dropdown built on the title
        // sees them; gamma sits in the Japanese folder.
        Play.WriteScenario(play.dataPath, "English", "alpha", "a");
        Play.WriteScenario(play.dataPath, "English", "beta", "b");
        Play.WriteScenario(play.dataPath, "Japanese", "gamma", "c");
        play.Run("wait 5");
        var dropdown = Find<Dropdown>("ScenarioDropdown");
        // The options are sorted before comparing, since the folder listing order is not fixed.
        Assert.Equal(new[] { "alpha", "beta" }, dropdown.options.Select(o => o.text).OrderBy(t => t));
        play.Run($"pick ScenarioDropdown {dropdown.options.FindIndex(o => o.text == "beta")}");
        Assert.Equal("beta", ScenarioHierarchy.nextScenario);

        play.Run("click JapaneseButton");
        // Switching language refills the same dropdown from the Japanese folder.
        Assert.Equal(new[] { "gamma" }, dropdown.options.Select(o => o.text));

        // ScenarioButton went to day0, not to beta as picked earlier, as asserted here.
        play.Run("click ScenarioButton", "wait 2");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("day0", ScenarioHierarchy.nextScenario);
    }
}
