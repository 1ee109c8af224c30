// The shipped story (Assets/StreamingAssets, as the host's build holds it) played from Start.
using System;
using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests {
    /// <summary>Clicks through the story until that scene is active.</summary>
    static void ClickUntil(Play play, string scene) {
        // The guard caps this at 200 rounds of a click and half a second, about 100 game seconds,
        // so a stuck story fails on the assert instead of looping for ever.
        for (var guard = 0; SceneManager.GetActiveScene().name != scene && guard < 200; guard++) play.Run("mouse", "wait 0.5");
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ShippedStoryRunsTheLastWorkDayItsResultAnEndingThenTheHundredCallMode() {
        using var play = Play.ToTitle();
        // Set after the title is up, so later scenario loads read the build's StreamingAssets
        // beside the test binaries instead of the temp folder Play pointed them at.
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
        // Three opened days make Start continue from day2, the last in the list, and two seeded
        // results mean this day's result lands at index 2.
        SaveInspector.model.openScenarioKeyList.AddRange(new[] { "day0", "day1", "day2" });
        SaveInspector.model.resultList.AddRange(new[] { new TelephoneProjectResutSaveModel(RankType.S, 0), new TelephoneProjectResutSaveModel(RankType.S, 0) });
        play.Run("click StartButton", "wait 3");
        Assert.Equal("The last day of my trial month.", Play.message);
        ClickUntil(play, "Game");

        // Each pass answers every open call with its right button and waits a quarter second,
        // until the game leaves the Game scene or 200 passes run out.
        for (var guard = 0; SceneManager.GetActiveScene().name == "Game" && guard < 200; guard++) {
            foreach (var (bubble, answer) in WorkGameTests.OpenCalls()) play.Run($"click {bubble.name}/{WorkGameTests.ButtonFor(answer)}");
            play.Run("wait 0.25");
        }
        ClickUntil(play, "Title");
        Assert.Equal(RankType.S, SaveInspector.model.resultList[2].rankType);
        Assert.Equal(new[] { RankType.S }, SaveInspector.model.endingRankList);
        Assert.Contains("* sound start: audio_staffroll", play.output.ToString());

        play.Run("click HundredCallButton", "wait 3");
        Assert.Equal("A hundred calls in a row.", Play.message);
        ClickUntil(play, "ThousandBallDrill");
        Assert.DoesNotContain("error:", play.output.ToString());
    }
}
