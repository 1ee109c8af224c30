// The ADV engine: J8 text and message windows, J9 variables and flow, J14 skip, J15 backlog, J16 Test scene,
// and the TextData parser rules they rest on.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class AdvTests {
    /// <summary>
    /// This is prefixed to most scenarios so text has a focused window named main; the tests that
    /// read Play.message rely on it.
    /// </summary>
    const string Window = "[Message.CreateAndFocus(main, window, 0, -300)]\n";

    [Fact]
    public void TextIsTypedAndClicksAdvanceThroughWaitsAndPages() {
        // With a write time of 0.1 s per character, the first text is expected complete at the
        // start; [l] then [r] put the second line on a new line.
        using var play = Play.Scenario(Window + "[Message.SetWriteTime(main, 0.1)]Hello there.[l][r]Second line.[p]Next page.[l][cm]Cleared.[p]");
        Assert.Equal("Hello there.", Play.message);
        // After the click, 0.35 s at 0.1 s per character types about three characters, giving Sec
        // but not the whole line.
        play.Run("mouse", "wait 0.35");
        Assert.StartsWith("Hello there.\nSec", Play.message);
        Assert.NotEqual("Hello there.\nSecond line.", Play.message);
        // A click during typing finishes the line. The next click passes [p] and gives a fresh
        // page, and the one after passes [l] and [cm], leaving only Cleared.
        play.Run("mouse", "wait 0.1");
        Assert.Equal("Hello there.\nSecond line.", Play.message);
        play.Run("mouse", "wait 2");
        Assert.Equal("Next page.", Play.message);
        play.Run("mouse", "wait 2");
        Assert.Equal("Cleared.", Play.message);
        // Passing the final [p] with nothing after it is expected to leave no message at all.
        play.Run("mouse", "wait 1");
        Assert.Null(Play.message);
    }

    [Fact]
    public void MessageCommandsShapeTheWindows() {
        // main gets a red back, position 10,20 and layer 5; side is scaled to 2 and hidden; Red.
        // then waits at [l].
        using var play = Play.Scenario(Window +
            "[Message.Create(side, monologue, 100, 50)][Message.SetColor(main, 1, 0, 0, 1)][Message.TweenScale(side, 2, 0.5)]" +
            "[Message.SetPosition(main, 10, 20)][Message.Visible(side, false)][Message.Layer(main, 5)]Red.[l]" +
            "[Message.ChangeTextArea(main, monologue)][Message.Focus(side)][l][Message.Destroy(main)][l][Message.DestroyAll]");
        var main = Object.FindObjectsOfType<TextAreaExecuter>().Single(t => t.name == "window(Clone)");
        var side = Object.FindObjectsOfType<TextAreaExecuter>().Single(t => t.name == "monologue(Clone)");
        Assert.Equal(new Color(1, 0, 0, 1), main.backImage.color);
        Assert.Equal(new Vector3(10, 20, 0), main.transform.localPosition);
        Assert.Equal(2f, side.transform.localScale.x, 3);
        Assert.False(side.visible);
        Assert.Equal(1, main.transform.GetSiblingIndex());

        // ChangeTextArea(main, monologue) is expected to replace main with a second monologue
        // window that keeps Red. on a half grey back. Focus(side) is expected to turn side's back
        // white.
        play.Run("mouse", "wait 1");
        var changed = Object.FindObjectsOfType<TextAreaExecuter>().Where(t => t.name == "monologue(Clone)").ToList();
        Assert.Equal(2, changed.Count);
        Assert.Contains(changed, t => t.advText.textUI.text == "Red." && t.backImage.color == new Color(0.5f, 0.5f, 0.5f));
        Assert.Equal(Color.white, side.backImage.color);

        // Destroy(main) removes the replaced window, and DestroyAll removes the rest.
        play.Run("mouse", "wait 1");
        Assert.Single(Object.FindObjectsOfType<TextAreaExecuter>());
        play.Run("mouse", "wait 1");
        Assert.Empty(Object.FindObjectsOfType<TextAreaExecuter>());
    }

    [Fact]
    public void VariablesDriveNumberAndStringJumpsAndScenarioTransition() {
        // score 3 passes >= 3 and jumps to high, and the script's line breaks add no text. At end,
        // ann is not bob, so -notbob follows, giving high-notbob.
        using var play = Play.Scenario(Window +
            "[Define.Number(score, 3)][Define.String(name, \"ann\")]" +
            "[IfNumberJump(score, >=, 3, high, low)]\n[Define.BookMark(low)]low[Jump(end)]\n[Define.BookMark(high)]high\n" +
            "[Define.BookMark(end)][IfStringJump(name, ==, \"bob\", bob, notbob)]\n[Define.BookMark(bob)]bob[l]\n[Define.BookMark(notbob)]-notbob[l]\n" +
            "[Define.ClearAll][IfNumberJump(score, =, 0, zero)]-kept[Define.BookMark(zero)]-cleared[l][TransitionScenario(day1)]",
            ("day1", Window + "Day two.[l]"));
        Assert.Equal("high-notbob", Play.message);
        // ClearAll is expected to reset score to 0, so = 0 jumps to zero and skips -kept.
        play.Run("mouse", "wait 0.5");
        Assert.Equal("high-notbob-cleared", Play.message);
        // TransitionScenario(day1) loads the second scenario given to Play.Scenario.
        play.Run("mouse", "wait 1");
        Assert.Equal("day1", ScenarioHierarchy.nextScenario);
        Assert.Equal("Day two.", Play.message);
    }

    [Fact]
    public void WaitFadesAndSceneTransitionRunInOrder() {
        // FadeOut with Wait is expected to hold the script with the fader nearly opaque. Within
        // three more seconds the Wait, the FadeIn and the scene change have run.
        using var play = Play.Scenario("[FadeOut(0.5, Wait)][Wait(3000)][FadeIn(0.5, Wait)][TransitionScene(Title)]");
        Assert.True(GameObject.Find("Fader").GetComponent<Image>().color.a > 0.9f);
        play.Run("wait 3");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FadesWithoutWaitStartAndTheScriptGoesOn() {
        // Without Wait the fade starts and the text runs on. The fader is expected fully opaque
        // while Going on. shows, and clear once Back. shows.
        using var play = Play.Scenario(Window + "[FadeOut(0.5)]Going on.[p][FadeIn(0.5)]Back.[l]");
        Assert.Equal("Going on.", Play.message);
        Assert.Equal(1f, GameObject.Find("Fader").GetComponent<Image>().color.a);
        play.Run("mouse", "wait 1");
        Assert.Equal("Back.", Play.message);
        Assert.Equal(0f, GameObject.Find("Fader").GetComponent<Image>().color.a);
    }

    [Fact]
    public void BadArgumentsAreLoggedAndTheScriptGoesOn() {
        // Missing prefabs and too few arguments are expected to be logged without exceptions, and
        // the text after them is still shown.
        using var play = Play.Scenario(Window +
            "[Message.CreateAndFocus(x, nowindow, 0, 0)][Message.CreateAndFocus][IfNumberJump(a, <)][IfStringJump(a)][TransitionScene]" +
            "[Charactor.Create(c, nobody, 0, 0)][Charactor.Create(g, girl, 0, 0)][Charactor.TweenScale(g, 1, 1)][Charactor.TweenMove(g, 1, 1)]After.[l]");
        Assert.Equal("After.", Play.message);
        Assert.DoesNotContain("exception:", play.output.ToString());
        Assert.Contains("error: prefab<nobody>は存在しません", play.output.ToString());
    }

    [Fact]
    public void ReusedWindowIdReplacesTheOldWindow() {
        // Creating main again replaces the first window. Message.Destroy without an id is expected
        // to throw nothing, and Focus(main) finds the monologue.
        using var play = Play.Scenario(Window + "[Message.Create(main, monologue, 0, 0)][Message.Destroy][Message.Focus(main)]Kept.[l]");
        Assert.DoesNotContain("exception:", play.output.ToString());
        Assert.Equal("monologue(Clone)", Object.FindObjectsOfType<TextAreaExecuter>().Single().name);
        Assert.Equal("Kept.", Play.message);
    }

    [Fact]
    public void ScriptNumbersReadAlikeOnACommaDecimalSystem() {
        var culture = CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so 0.02 and 0.5 read as intended only if the script
        // parser ignores the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            using var play = Play.Scenario(Window + "[Message.SetWriteTime(main, 0.02)][Background.TweenColor(1, 0.5, 0, 1, 1.5)]Typed quickly.[l]");
            play.Run("wait 2");
            Assert.Equal(new Color(1, 0.5f, 0, 1), GameObject.Find("Background").GetComponent<Image>().color);
            Assert.Equal("Typed quickly.", Play.message);
        } finally {
            // The culture is restored in finally so a failed assertion does not leave the German
            // culture for later tests on this thread.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SkipPassesTextAndWaitsAtOnce() {
        using var play = Play.Scenario(Window + "A long first line of text.[l]Second.[p]Third.[Wait(5000)]");
        // Half a second of skip passes the [l] and [p] and reaches Third.; the skip button is
        // expected to stay tinted while skipping.
        play.Run("click SkipButton", "wait 0.5");
        Assert.Equal("Third.", Play.message);
        Assert.Equal(new Color(1, 0.8f, 0.3f), GameObject.Find("SkipButton").GetComponent<Image>().color);
    }

    [Fact]
    public void BacklogShowsPagesShownSoFar() {
        using var play = Play.Scenario(Window + "First page.[r]More.[p]Second page.[p]Third.[l]");
        // Two clicks leave two pages behind. The backlog is expected to hold those, with the [r]
        // newline kept, but not the page still shown.
        play.Run("mouse", "wait 1", "mouse", "wait 1", "click BacklogButton", "wait 0.5");
        var logs = Object.FindObjectsOfType<AdvLogElement>().Select(l => l.text).ToList();
        Assert.Equal(new[] { "First page.\nMore.", "Second page." }, logs);
        Assert.NotNull(GameObject.Find("BacklogCloseButton"));
        play.Run("click BacklogCloseButton", "wait 0.5");
        Assert.Null(GameObject.Find("BacklogCloseButton"));
    }

    [Fact]
    public void TestSceneRunsPickedScenario() {
        using var play = new Play();
        Play.WriteScenario(play.dataPath, "English", "check", Window + "Test scene text.[l]");
        // Index 0 of the dropdown is expected to be the check scenario just written, and
        // TestButton to run it in the Test scene.
        play.Run("wait 5", "pick ScenarioDropdown 0", "click TestButton", "wait 2.5");
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Assert.Equal("Test scene text.", Play.message);
    }

    [Fact]
    public void UnknownCommandIsLoggedAndSkipped() {
        using var play = Play.Scenario(Window + "[NoSuchCommand(1)]After.[l]");
        Assert.Contains("error: command<NoSuchCommand> is not registered", play.output.ToString());
        Assert.Equal("After.", Play.message);
    }

    [Fact]
    public void JumpToUnknownBookmarkIsLoggedAndRunsTheNextLine() {
        using var play = Play.Scenario(Window + "[Jump(nowhere)]After.[l]");
        // Both errors are expected in the log while the script goes on to the next line.
        Assert.Contains("error: [Jump] ジャンプブックマーク<nowhere>は存在しません", play.output.ToString());
        Assert.Equal("After.", Play.message);
    }

    [Fact]
    public void ParserSkipsCommentsAndSplitsTagsTextAndArguments() {
        // A line whose first non-blank is ; is skipped along with its tags, and \r\n ends a line
        // like \n. Leading blanks are trimmed. The full-width comma separates arguments like ',',
        // and arguments are trimmed but keep inner spaces.
        var data = new TextData("  ; a comment [Wait(1)]\n\ttext[a(1，2 , x y )]more[b]\r\n[c 2]end;semi[unclosed");
        Assert.Equal(new[] { "Default", "a", "Default", "b", "c", "Default", "Default" }, data.textLineList.Select(l => l.name));
        Assert.Equal(new[] { "1", "2", "x y" }, data.textLineList[1].args);
        Assert.Equal(new[] { "text" }, data.textLineList[0].args);
        // A tag without parentheses keeps only the name before the space and has no arguments.
        Assert.Empty(data.textLineList[4].args);
        // A ; after text is kept, and an unclosed [ is read as plain text.
        Assert.Equal(new[] { "end;semi" }, data.textLineList[5].args);
        Assert.Equal(new[] { "[unclosed" }, data.textLineList[6].args);
    }
}
