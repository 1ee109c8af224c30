// J21 phone-connect work with the mouse, J22 with a gamepad, J23 the ArsWork variant, and the game's rules.
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorkGameTests {
    /// <summary>Starts a new game whose day0 sets up work day 0 and goes to that work scene.</summary>
    static Play Work(string scene = "Game", string difficulty = "0, 2, 10, 1, 1") {
        var play = new Play();
        Play.WriteScenario(play.dataPath, "English", "day0", $"[Work.SetDifficuly({difficulty})][TransitionScene({scene}, day0_end)]");
        // day0_end is the script the work scene returns to; its "Back." message is how tests
        // confirm the return.
        Play.WriteScenario(play.dataPath, "English", "day0_end", "[Message.CreateAndFocus(main, window, 0, -300)]Back.[l]");
        // Five seconds reach the title, and two more after Start bring the scenario into the work
        // scene.
        return play.Run("wait 5", "click StartButton", "wait 2");
    }

    internal static ConnectGameControl Control => Object.FindObjectOfType<ConnectGameControl>();

    /// <summary>The open bubbles whose text has started, with the answer their call needs.</summary>
    internal static (GhostTextArea bubble, CallSelectType answer)[] OpenCalls() => Control.activeGhostTextArea
        .Where(b => !b.disappearing && b.GetComponentInChildren<UnityEngine.UI.Text>().text.Length > 3)
        .Select(b => (b, Scenes.Calls.SelectMany(day => day).First(c => c.text[1].StartsWith(b.GetComponentInChildren<UnityEngine.UI.Text>().text.TrimEnd('\n').Split('\n')[0])).answer))
        .ToArray();

    /// <summary>
    /// Always a wrong answer: Guide_2 when the right one is Police_1, otherwise Police_1.
    /// </summary>
    internal static CallSelectType WrongFor(CallSelectType answer) => answer == CallSelectType.Police_1 ? CallSelectType.Guide_2 : CallSelectType.Police_1;

    /// <summary>
    /// The button name is looked up by the enum's integer value.
    /// </summary>
    internal static string ButtonFor(CallSelectType answer) => Scenes.AnswerButtons[(int)answer];

    [Fact]
    public void CallsAnsweredByClickCountMissesAndReturnToScenario() {
        using var play = Work();
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        var answered = 0;
        // 200 passes of a quarter second cap the loop at 50 game seconds.
        for (var guard = 0; answered < 3 && guard < 200; guard++) {
            play.Run("wait 0.25");
            foreach (var (bubble, answer) in OpenCalls()) {
                // Only the first call is answered wrongly, so exactly one miss is expected.
                var choice = answered == 0 ? WrongFor(answer) : answer;
                play.Run($"click {bubble.name}/{ButtonFor(choice)}");
                answered++;
            }
        }
        Assert.Equal(3, answered);
        Assert.Equal(1, ScenarioHierarchy.lastMiss);
        // Eight seconds let the game end and hand back to the scenario, and lastMiss still holds
        // the count there.
        play.Run("wait 8");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("Back.", Play.message);
        Assert.Equal(1, ScenarioHierarchy.lastMiss);
    }

    [Fact]
    public void UnansweredCallsTimeOutAsMisses() {
        // An overTime of 2 is short, so all three calls expire unanswered.
        using var play = Work(difficulty: "0, 3, 2, 0.5, 0.5");
        var closing = new List<bool>();
        // Records, at each bubble's time-over, whether it is already marked as disappearing; three
        // true entries mean every timed-out call was closing.
        foreach (var bubble in Object.FindObjectsOfType<GhostTextArea>()) bubble.onTimeOverAsObservable.Subscribe(_ => closing.Add(bubble.disappearing));
        play.Run("wait 25");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal(3, ScenarioHierarchy.lastMiss);
        Assert.Equal(new[] { true, true, true }, closing);
    }

    [Fact]
    public void GamepadAimsAtBubbleAndAnswersWithItsAction() {
        using var play = Work(difficulty: "0, 1, 10, 1, 1");
        // A gamepad button press turns mouse mode off and shows the aiming arrow.
        play.Run("press Police");
        Assert.False(UISelectManager.isMouseMode);
        Assert.True(GameObject.Find("Arrow").GetComponent<UnityEngine.UI.Image>().enabled);
        var answered = 0;
        for (var guard = 0; answered < 3 && guard < 200; guard++) {
            play.Run("wait 0.25");
            foreach (var (bubble, answer) in OpenCalls()) {
                // The stick is set to the unit vector from the arrow to the bubble, and a tenth of
                // a second lets the aim settle before the answer button is pressed.
                var direction = (bubble.rectTransform.position - GameObject.Find("Arrow").transform.position).normalized;
                play.Run($"axis SelectCallingStickX {direction.x}", $"axis SelectCallingStickY {direction.y}", "wait 0.1", $"press {ButtonFor(answer)}");
                answered++;
            }
        }
        Assert.Equal(3, answered);
        Assert.Equal(0, ScenarioHierarchy.lastMiss);
        play.Run("wait 8");
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        // With the stick back at zero, a mouse move switches input back to mouse mode.
        play.Run("axis SelectCallingStickX 0", "axis SelectCallingStickY 0", "mouse");
        Assert.True(UISelectManager.isMouseMode);
    }

    [Fact]
    public void ArsWorkRunsTheSameGame() {
        // The same short-timeout difficulty as the timeout test, so all three calls should time
        // out here too.
        using var play = Work("ArsWork", "0, 3, 2, 0.5, 0.5");
        Assert.NotNull(Object.FindObjectOfType<ArsWorkGameControl>());
        play.Run("wait 25");
        Assert.Equal(3, ScenarioHierarchy.lastMiss);
        Assert.Equal("Scenario", SceneManager.GetActiveScene().name);
        Assert.Equal("Back.", Play.message);
    }

    [Fact]
    public void NewCallsOpenOnlyBesideBusyBubbles() {
        // An overTime of 30 keeps calls open, so after six seconds three bubbles are busy at once.
        using var play = Work(difficulty: "1, 3, 30, 0.3, 0.3");
        play.Run("wait 6");
        var slots = Enumerable.Range(1, 5).Select(i => GameObject.Find("Bubble" + i).GetComponent<GhostTextArea>()).ToList();
        var busy = Control.activeGhostTextArea.Select(b => slots.IndexOf(b)).OrderBy(i => i).ToList();
        Assert.Equal(3, busy.Count);
        // The busy slot indices must be consecutive: for example 1, 2, 3 span 3 − 1 = 2, which is
        // the count minus one.
        Assert.Equal(busy.Count - 1, busy.Last() - busy.First());
    }
}
