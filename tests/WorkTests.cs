// J17 work setup and saving, J18 day result, J19 ending, J20 chapter history, J26 achievements.
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WorkTests {
    /// <summary>
    /// Creates and focuses a message window, so that text after it shows up in Play.message.
    /// </summary>
    const string Window = "[Message.CreateAndFocus(main, window, 0, -300)]";

    /// <summary>
    /// True only when the stats call succeeds and reports the achievement as achieved.
    /// </summary>
    static bool Unlocked(string key) => SteamUserStats.GetAchievement(key, out var achieved) && achieved;

    [Fact]
    public void WorkSetupAndSaveCommandsWriteTheSave() {
        // Two keys are opened, a side key is added and the current scenario is stored. The asserts
        // show lastViewScenarioName becomes day1, the last opened key, though the running script
        // is day0.
        using var play = Play.Scenario(Window + "[Work.SetDifficuly(2, 4, 30, 1.5, 2.5)][Save.Scenario(day0, day1)][Save.SideScenario(day0_side)]" +
            "[Save.CurrentScenario]saved[l]");
        var difficulty = ScenarioHierarchy.nextWorkDifficulty;
        // The tuple order matches the SetDifficuly argument order.
        Assert.Equal((2, 4, 30f, 1.5f, 2.5f), (difficulty.dayIndex, difficulty.maxCallCount, difficulty.overTime, difficulty.viewWaitRange.min, difficulty.viewWaitRange.max));
        // The restart shows the save commands wrote the file, not just the model.
        play.Start().Run("wait 1");
        Assert.Equal(new[] { "day0", "day1" }, SaveInspector.model.openScenarioKeyList);
        Assert.Equal(new[] { "day0_side" }, SaveInspector.model.sideScenarioKeyList);
        Assert.Equal("day1", SaveInspector.model.lastViewScenarioName);
    }

    [Theory]
    [InlineData(0, RankType.S)]
    [InlineData(2, RankType.A)]
    [InlineData(3, RankType.B)]
    [InlineData(5, RankType.C)]
    public void ResultRankFollowsMissThresholds(int misses, RankType rank) {
        using var play = new Play();
        // Wait(3000) leaves time to set lastMiss before Save.Result reads it. With arguments 1, 0,
        // 2, 4, the cases put 0 misses at S, 2 at A, 3 at B and 5 at C; the result lands at index
        // 1, while index 0 is filled as S.
        Play.WriteScenario(play.dataPath, "English", "day0", "[Wait(3000)][Save.Result(1, 0, 2, 4)][Wait(5000)]");
        play.Run("wait 5", "click StartButton");
        // Set between the click and the wait, so it is in place before the three-second Wait ends.
        ScenarioHierarchy.lastMiss = misses;
        play.Run("wait 5");
        Assert.Equal(rank, SaveInspector.model.resultList[1].rankType);
        Assert.Equal(misses, SaveInspector.model.resultList[1].missCount);
        Assert.Equal(RankType.S, SaveInspector.model.resultList[0].rankType);
    }

    [Fact]
    public void ResultShowsStampUnlocksDayAchievementAndBranches() {
        using var play = new Play();
        // With lastMiss set to 2, Result.Show gives an A stamp, so IfRankJump for S takes the rest
        // branch.
        Play.WriteScenario(play.dataPath, "English", "day0", Window + "[Work.SetDifficuly(1)][Wait(3000)][Result.Show(r, 0, 2, 4)]" +
            "[Result.IfRankJump(r, S, top, rest)][Define.BookMark(top)]top[l][Define.BookMark(rest)]rest[l]");
        play.Run("wait 5", "click StartButton");
        ScenarioHierarchy.lastMiss = 2;
        play.Run("wait 6");
        Assert.Equal("stamp_a", GameObject.Find("Stamp").GetComponent<Image>().sprite.name);
        Assert.Equal("2", GameObject.Find("MissCount").GetComponent<Text>().text);
        Assert.True(Unlocked("Day1_Work_A"));
        Assert.Equal("rest", Play.message);
    }

    [Theory]
    [InlineData(new[] { RankType.S, RankType.S, RankType.A }, "ending_s")]
    [InlineData(new[] { RankType.A, RankType.A, RankType.B }, "ending_a")]
    [InlineData(new[] { RankType.B, RankType.B, RankType.C }, "ending_b")]
    [InlineData(new[] { RankType.C, RankType.C, RankType.B }, "ending_c")]
    public void EndingIsChosenFromSavedResultPoints(RankType[] ranks, string ending) {
        using var play = Play.ToTitle();
        // The ranks are appended straight to the model; each ending file shows its own name, so
        // the message reveals which one was chosen.
        foreach (var rank in ranks) SaveInspector.model.resultList.Add(new TelephoneProjectResutSaveModel(rank, 0));
        foreach (var name in new[] { "ending_s", "ending_a", "ending_b", "ending_c" })
            Play.WriteScenario(play.dataPath, "English", name, Window + name + "[l]");
        // day0 goes straight to the ending choice, which reads the seeded results.
        Play.WriteScenario(play.dataPath, "English", "day0", "[TransitionEnding]");
        play.Run("click StartButton", "wait 3");
        Assert.Equal(ending, ScenarioHierarchy.nextScenario);
        Assert.Equal(ending, Play.message);
    }

    [Fact]
    public void EndingPlaysStaffRollReturnsToTitleAndUnlocksEndingAchievements() {
        using var play = Play.ToTitle();
        // Saving all four ending ranks also unlocks Ending_Complete, as asserted below.
        Play.WriteScenario(play.dataPath, "English", "day0", "[Save.Ending(S)][Save.Ending(A)][Save.Ending(B)][Save.Ending(C)][FadeOut(0.2, Wait)][ShowEnding]");
        play.Run("click StartButton", "wait 3");
        Assert.NotNull(GameObject.Find("EndingCredits"));
        Assert.Contains("* sound start: audio_staffroll", play.output.ToString());
        Assert.Equal(new[] { RankType.S, RankType.A, RankType.B, RankType.C }, SaveInspector.model.endingRankList);
        Assert.True(new[] { "Ending_S", "Ending_A", "Ending_B", "Ending_C", "Ending_Complete" }.All(Unlocked));
        // Six more seconds let the staff roll finish and return to the title.
        play.Run("wait 6");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OpenNextScenarioUnlocksNextDayAndSideChapterThenPlaysIt() {
        using var play = Play.ToTitle();
        Play.WriteScenario(play.dataPath, "English", "day1", Window + "Day two.[l]");
        // After day0 is saved, OpenNextScenario opens day1 and day0_side and shows the chapter
        // history, where day1 is selectable and day2 is not.
        Play.WriteScenario(play.dataPath, "English", "day0", "[Save.Scenario(day0)][OpenNextScenario]");
        play.Run("click StartButton", "wait 8");
        Assert.Equal(new[] { "day0", "day1" }, SaveInspector.model.openScenarioKeyList);
        Assert.Equal(new[] { "day0_side" }, SaveInspector.model.sideScenarioKeyList);
        Assert.True(GameObject.Find("day1").GetComponent<Telephone.ChapterHistory.View.SelectableChapterView>().enabled);
        Assert.False(GameObject.Find("day2").GetComponent<Telephone.ChapterHistory.View.SelectableChapterView>().enabled);

        play.Run("click day1", "wait 3");
        Assert.Equal("day1", ScenarioHierarchy.nextScenario);
        Assert.Equal("Day two.", Play.message);
    }

    [Fact]
    public void ChapterHistoryShowsStoryReturnsToTitleAndReplayingEarlierDayCutsTheSaveBack() {
        using var play = Play.ToTitle();
        // Start goes to day2, the last opened key, whose script opens the chapter history;
        // lastViewScenarioName is set to day1 but does not decide that.
        SaveInspector.model.openScenarioKeyList.AddRange(new[] { "day0", "day1", "day2" });
        SaveInspector.model.resultList.AddRange(new[] { new TelephoneProjectResutSaveModel(RankType.B, 3), new TelephoneProjectResutSaveModel(RankType.S, 0) });
        SaveInspector.model.endingRankList.Add(RankType.A);
        SaveInspector.model.lastViewScenarioName = "day1";
        Play.WriteScenario(play.dataPath, "English", "day2", "[OpenChapterHistory]");
        Play.WriteScenario(play.dataPath, "English", "day0", Window + "Day one again.[l]");
        play.Run("click StartButton", "wait 4");
        Assert.Null(GameObject.Find("hc_1"));
        // The first seeded result, rank B, enables only the B result chapter of day0; the saved A
        // ending enables ending_a.
        Assert.True(GameObject.Find("day0_work_end_B").GetComponent<Telephone.ChapterHistory.View.SelectableResultChapterView>().enabled);
        Assert.False(GameObject.Find("day0_work_end_S").GetComponent<Telephone.ChapterHistory.View.SelectableResultChapterView>().enabled);
        Assert.True(GameObject.Find("ending_a").GetComponent<Telephone.ChapterHistory.View.SelectableChapterView>().enabled);

        // Picking an earlier day asks first; No closes the dialog and leaves all three opened days
        // in place.
        play.Run("click day0", "wait 1", "click NoButton", "wait 1");
        Assert.Null(GameObject.Find("YesNoDialog(Clone)"));
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal(3, SaveInspector.model.openScenarioKeyList.Count);
        play.Run("click ChapterReturnButton", "wait 3");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);

        // Yes plays day0 again; the restart then shows the save cut back to day0 alone, with every
        // result removed.
        play.Run("click StartButton", "wait 4", "click day0", "wait 1", "click YesButton", "wait 4");
        Assert.Equal("Day one again.", Play.message);
        play.Start().Run("wait 1");
        Assert.Equal(new[] { "day0" }, SaveInspector.model.openScenarioKeyList);
        Assert.Empty(SaveInspector.model.resultList);
    }

    [Fact]
    public void AchievementTesterUnlocksClearsAndClearsAll() {
        using var play = new Play();
        Play.WriteScenario(play.dataPath, "English", "check", "[Wait(60000)]");
        play.Run("wait 5", "click TestButton", "wait 3", "pick AchievementDropdown 5", "click UnlockAchievementButton");
        var dropdown = GameObject.Find("AchievementDropdown").GetComponent<Dropdown>();
        // ● marks an unlocked achievement in the list, ○ a locked one; index 5 is Day1_Work_A.
        Assert.Equal("● Day1_Work_A", dropdown.options[5].text);
        Assert.True(Unlocked("Day1_Work_A"));
        // The same entry is unlocked and then cleared, so it ends locked.
        play.Run("pick AchievementDropdown 6", "click UnlockAchievementButton", "click ClearAchievementButton");
        Assert.Equal("○ Day1_Work_B", dropdown.options[6].text);
        Assert.False(Unlocked("Day1_Work_B"));
        play.Run("click ClearAllAchievementsButton");
        // Clear all resets every option and the stats, including the achievement unlocked first.
        Assert.All(dropdown.options, option => Assert.StartsWith("○", option.text));
        Assert.False(Unlocked("Day1_Work_A"));
    }
}
