// J1 start, J2 first-start language, J31 save data kept across runs.
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test builds its own Play, so each gets a fresh temp save folder. Calling Start again on
/// the same Play restarts the game on that folder, which is how these tests check what survives a
/// restart.
/// </summary>
public class StartTests {
    [Fact]
    public void StartShowsSplashWarningThenTitleWithMusic() {
        // One second in, the splash is still up, so this screen capture holds the warning text and
        // not the title.
        using var play = new Play().Run("wait 1");
        var splash = play.Screen();
        Assert.Contains("scene Initialize", splash);
        Assert.Contains("/Splash/WarningText text=\"This story is fiction.", splash);

        // Together with the first wait this makes five seconds, the same wait ToTitle uses to
        // reach a faded-in title.
        play.Run("wait 4");
        var title = play.Screen();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // The music line is searched in the whole output log rather than the screen, since the
        // sound start is logged once when it begins.
        Assert.Contains("* sound start: audio_12905 (loop)", play.output.ToString());
        Assert.Contains("/Canvas/Menu/StartButton image=button alpha=1.00 button [selected]", title);
        Assert.DoesNotContain("Splash", title);
        Assert.DoesNotContain("/FaderCanvas/Fader ", title);
    }

    [Fact]
    public void FirstStartTakesSteamLanguageAndLaterStartsKeepIt() {
        // On a first start the game takes its language from STEAM_UI_LANGUAGE and then clears
        // isFirstStartUp in the save.
        using var play = Play.ToTitle("japanese");
        Assert.Equal(LanguageType.Japanese, ScenarioHierarchy.langageType);
        Assert.False(SaveInspector.model.isFirstStartUp);

        // The restart passes "english", but isFirstStartUp is already false, so the saved Japanese
        // stays and the splash shows in Japanese.
        play.Start("english").Run("wait 1");
        Assert.Equal(LanguageType.Japanese, ScenarioHierarchy.langageType);
        Assert.Contains("この物語はフィクションです", play.Screen());
    }

    /// <summary>
    /// Both Chinese codes map to SimplifiedChinese, and a code the game has no language for, such
    /// as french, falls back to English.
    /// </summary>
    [Theory]
    [InlineData("schinese", LanguageType.SimplifiedChinese)]
    [InlineData("tchinese", LanguageType.SimplifiedChinese)]
    [InlineData("french", LanguageType.English)]
    public void SteamLanguageCodesMapToGameLanguages(string steamLanguage, LanguageType expected) {
        using var play = new Play(steamLanguage).Run("wait 1");
        Assert.Equal(expected, ScenarioHierarchy.langageType);
    }

    [Fact]
    public void SavedModelIsReadBackAfterRestart() {
        using var play = Play.ToTitle();
        // The model is edited in memory and written with SaveInspector.Save; only the restart
        // below proves it was read back from disk.
        SaveInspector.model.openScenarioKeyList.Add("day1");
        SaveInspector.model.resultList.Add(new TelephoneProjectResutSaveModel(RankType.A, 3));
        SaveInspector.Save();

        play.Start().Run("wait 1");
        Assert.Equal(new[] { "day1" }, SaveInspector.model.openScenarioKeyList);
        Assert.Equal(RankType.A, SaveInspector.model.resultList[0].rankType);
        Assert.Equal(3, SaveInspector.model.resultList[0].missCount);
    }
}
