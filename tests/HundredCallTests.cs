// J24 the hundred-call mode: the title button, lives and progress, high scores and the chapters they open.
using System.Linq;
using Telephone.ChapterHistory.View;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HundredCallTests {
    /// <summary>
    /// A chapter counts as opened when its view component is enabled.
    /// </summary>
    static bool Open(string chapter) => GameObject.Find(chapter).GetComponent<HundredCallSelectableChapterView>().enabled;

    [Fact]
    public void ButtonOpensAfterEndingPlaysIntroFirstThenTheMode() {
        using var play = Play.ToTitle();
        // The button is expected closed with no ending, and still closed after only a C ending is
        // saved.
        Assert.False(GameObject.Find("HundredCallButton").GetComponent<Button>().IsInteractable());
        SaveInspector.model.endingRankList.Add(RankType.C);
        SaveInspector.Save();
        play.Start().Run("wait 5");
        Assert.False(GameObject.Find("HundredCallButton").GetComponent<Button>().IsInteractable());

        SaveInspector.model.endingRankList.Add(RankType.B);
        SaveInspector.Save();
        Play.WriteScenario(play.dataPath, "English", "hundred_intro", "[Message.CreateAndFocus(main, window, 0, -300)]Intro.[l]");
        play.Start().Run("wait 5");
        var labelSize = GameObject.Find("TestButton").GetComponentInChildren<Text>().fontSize;
        // The hundred-call label is expected at 1.2 times the test button's size, truncated: a
        // size of 14 gives 16.8, cast to 16.
        Assert.Equal((int)(labelSize * 1.2f), GameObject.Find("HundredCallButton").GetComponentInChildren<Text>().fontSize);
        // The first click runs hundred_intro in the Scenario scene and clears
        // firstHundredCallMode, so the next run goes straight to the drill.
        play.Run("click HundredCallButton", "wait 3");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("Intro.", Play.message);
        Assert.False(SaveInspector.model.firstHundredCallMode);

        play.Start().Run("wait 5", "click HundredCallButton", "wait 2");
        Assert.Equal("ThousandBallDrill", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MissesCostLivesUntilGameOverThenScoresOpenChapters() {
        using var play = Play.ToTitle();
        SaveInspector.model.endingRankList.Add(RankType.A);
        SaveInspector.model.firstHundredCallMode = false;
        Play.WriteScenario(play.dataPath, "English", "HundredCall/hc_1", "[Message.CreateAndFocus(main, window, 0, -300)]First hundred chapter.[l]");
        SaveInspector.Save();
        play.Start().Run("wait 5", "click HundredCallButton", "wait 2");
        var control = Object.FindObjectOfType<ThousandBallDrillGameControl>();
        var lives = Object.FindObjectOfType<LifeUIControl>();
        Assert.Equal(3, lives.currentLife);

        // This polls up to 100 times 0.25 s, 25 s of play, for the first open call.
        for (var guard = 0; WorkGameTests.OpenCalls().Length == 0 && guard < 100; guard++) play.Run("wait 0.25");
        var (bubble, answer) = WorkGameTests.OpenCalls().Single();
        // A wrong answer costs one life: 3 becomes 2, shown as two on images and then one off.
        play.Run($"click {bubble.name}/{WorkGameTests.ButtonFor(WorkGameTests.WrongFor(answer))}");
        Assert.Equal(2, lives.currentLife);
        Assert.Equal(new[] { "life_on", "life_on", "life_off" }, lives.GetComponentsInChildren<Image>().Select(i => i.sprite.name));

        // This waits up to 400 steps of 0.1 s, 40 s, for the remaining lives to be lost; lastMiss
        // 3 counts all three.
        for (var guard = 0; lives.currentLife > 0 && guard < 400; guard++) play.Run("wait 0.1");
        Assert.Equal(3, ScenarioHierarchy.lastMiss);
        play.Run("wait 10");
        Assert.DoesNotContain("exception", play.output.ToString(), System.StringComparison.OrdinalIgnoreCase);
        // The run's progress count is expected on screen and as the new high score. No call is
        // answered right, so the correct score stays 0.
        Assert.Equal(control.progressCount.ToString(), GameObject.Find("Progress").GetComponent<Text>().text);
        Assert.Equal(control.progressCount, SaveInspector.model.hundredCallModeHighProgressScore);
        Assert.Equal(0, SaveInspector.model.hundredCallModeHighCorrectScore);
        Assert.True(Open("hc_1"));
        // hc_2 opens only at progress 5 or more, so its expected state follows the run.
        Assert.Equal(control.progressCount >= 5, Open("hc_2"));
        Assert.False(Open("hc_3"));
        Assert.False(Open("carpe_1"));

        play.Run("click hc_1", "wait 3");
        Assert.Equal("HundredCall/hc_1", ScenarioHierarchy.nextScenario);
        Assert.Equal("First hundred chapter.", Play.message);
    }

    [Fact]
    public void HighScoresAreKeptUnlessBeatenAndOpenCarpeChapters() {
        using var play = Play.ToTitle();
        SaveInspector.model.endingRankList.Add(RankType.S);
        SaveInspector.model.firstHundredCallMode = false;
        SaveInspector.model.hundredCallModeHighProgressScore = 50;
        SaveInspector.model.hundredCallModeHighCorrectScore = 8;
        SaveInspector.Save();
        // With saved highs of 50 and 8 and no answers, 50 s of play is expected not to beat them;
        // those highs open hc_3 and carpe_1.
        play.Start().Run("wait 5", "click HundredCallButton", "wait 50");
        Assert.Equal(50, SaveInspector.model.hundredCallModeHighProgressScore);
        Assert.Equal(8, SaveInspector.model.hundredCallModeHighCorrectScore);
        Assert.True(Open("hc_3"));
        Assert.True(Open("carpe_1"));
    }
}
