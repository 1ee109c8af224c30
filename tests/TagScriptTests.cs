// J25 the tag script engine in the Tutorial scene, and the parser and branch rules it rests on.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TagScriptTests {
    /// <summary>A new game whose day0 goes to the Tutorial scene with the tag script "tut".</summary>
    static Play Tutorial(string script, params (string name, string text)[] others) =>
        Play.Scenario("[TransitionScene(Tutorial, tut)]", others.Prepend(("tut", script)).ToArray()).Run("wait 1");

    /// <summary>
    /// Null when no TextArea exists; otherwise it is the text of the first Text under the first
    /// TextArea found.
    /// </summary>
    static string Text => Object.FindObjectOfType<TextArea>()?.GetComponentInChildren<Text>().text;

    /// <summary>
    /// Defines three named positions and a main text area at center. Note that y comes out
    /// inverted: center "0, 100" gives a localPosition of (0, -100, 0), as the test below asserts.
    /// </summary>
    const string Setup = "[DefinePosition(center) 0, 100][DefinePosition(top) 0, -200][DefinePosition(bottom) 0, 200][SetTextArea(main) default, center]\n";

    [Fact]
    public void ScriptTypesTextWaitsShowsCharacterAndBranchesOnButton() {
        // [l] waits for a click, and [r] breaks the line. [p] waits and then clears the page, so
        // after the second click only "Choose." remains.
        using var play = Tutorial(Setup +
            "Hello.[l][r]Next.[p][CreateCharacter(girl) center, girl_normal][ExecuteFunction(girl) SetImage, girl_smile]\n" +
            "[SetButton(yes) choice_yes, top][SetButton(no) choice_no, bottom]Choose.[WaitButtonPush yes, no]\n" +
            "[IfStringJump pushedButton, ==, \"no\", noMark, yesMark]\n[DefaineBookMark(yesMark)]Yes![l][Jump end]\n[DefaineBookMark(noMark)]No![l]\n[DefaineBookMark(end)]End.[l]");
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Equal("Hello.", Text);
        play.Run("mouse", "wait 1");
        Assert.Equal("Hello.\nNext.", Text);
        play.Run("mouse", "wait 2");
        Assert.Equal("Choose.", Text);
        var chara = GameObject.Find("TyranoCharactor(Clone)").GetComponent<Image>();
        Assert.Equal("girl_smile", chara.sprite.name);
        Assert.Equal(new Vector3(0, -100, 0), chara.transform.localPosition);
        // The asserted "No!" shows that the clicked clone is the no button, the second one set, so
        // IfStringJump sends the script to noMark.
        play.Run("click TyranoButton(Clone) 2", "wait 1");
        // No page clear came after the choice, so the branch text is appended to "Choose.", and
        // the yes branch with its Jump is never shown.
        Assert.Equal("Choose.No!", Text);
        play.Run("mouse", "wait 1");
        Assert.Equal("Choose.No!End.", Text);
    }

    [Fact]
    public void IfTagsQueueTheirBranchAndTransitionsChangeScript() {
        // Traced: lastMiss <= lastMiss is true, giving A; lastMiss < lastMiss is false, giving the
        // else value C; 3 > 2 jumps to big, skipping "small". The result is "A-C-big".
        using var play = Tutorial(Setup +
            "[NumberIf lastMiss, <=, lastMiss, A]-[NumberIf lastMiss, <, lastMiss, B, C]-[IfNumberJump 3, >, 2, big, small]\n" +
            "[DefaineBookMark(small)]small[DefaineBookMark(big)]big[l][TransitionGame tut2]",
            ("tut2", Setup + "Second script.[l][TransitionTitle]"));
        Assert.Equal("A-C-big", Text);
        // TransitionGame sets nextScenario to tut2 and loads its script in place of the current
        // one.
        play.Run("mouse", "wait 3");
        Assert.Equal("tut2", ScenarioHierarchy.nextScenario);
        Assert.Equal("Second script.", Text);
        play.Run("mouse", "wait 3");
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FadeOutWithWaitHoldsTheScriptForTheFade() {
        // After Tutorial's one-second wait the three-second FadeOut is still running, so the fader
        // is mid-way and "Faded." has not been typed yet.
        using var play = Tutorial(Setup + "[FadeIn 0.2, wait][FadeOut 3, wait]Faded.[l]");
        Assert.True(string.IsNullOrEmpty(Text));
        Assert.InRange(GameObject.Find("Fader").GetComponent<Image>().color.a, 0.01f, 0.99f);
        play.Run("wait 3");
        // Three seconds more finishes the fade at alpha 1, and only then does the script go on to
        // its text.
        Assert.Equal(1f, GameObject.Find("Fader").GetComponent<Image>().color.a);
        Assert.Equal("Faded.", Text);
    }

    [Fact]
    public void BackgroundResultSoundAndButtonFunctionsWork() {
        using var play = Tutorial(Setup +
            "[SetBackGroundImage bg_office][BackGroundColor 1, 0, 0, 1, 0.2][BackGroundBlind 0.5, 0.2][BGMPlay(music) bgm_office]\n" +
            "[SEPlay se_phone_ring][ShowResult 3, 1]Shown.[ExecuteFunction(music) FadeOutDispose, 0.2][l]");
        play.Run("wait 3");
        Assert.Equal("bg_office", GameObject.Find("TyranoBackground").GetComponent<Image>().sprite.name);
        // The compare uses two decimal places, since the blind reaches 0.5 through a 0.2-second
        // fade.
        Assert.Equal(0.5f, GameObject.Find("Blind").GetComponent<Image>().color.a, 2);
        Assert.Equal("stamp_a", GameObject.Find("ResultStamp").GetComponent<Image>().sprite.name);
        Assert.Equal("Shown.", Text);
        var output = play.output.ToString();
        Assert.Contains("* sound start: se_phone_ring", output);
        // FadeOutDispose on the BGM object named music stops bgm_office within its 0.2 seconds,
        // well inside the three-second wait.
        Assert.Contains("* sound stop: bgm_office", output);
    }

    [Fact]
    public void TextAreasAreAddedKeepTheirNamesAndTagsWithoutATargetPass() {
        // Tags with no target ([r], [ct], [p]) come before any text area exists. main is set twice
        // and called with Play, and side is placed at an undefined position. None of this may
        // throw or log the host's error that main does not exist.
        using var play = Tutorial("[DefinePosition(center) 0, 100][DefinePosition(top) 0, -200][r][ct][p]\n" +
            "[SetTextArea(main) default, center]One.[l][SetTextArea(main) default, center]Two.[l][ExecuteFunction(main) Play]\n" +
            "[AddTextArea(side) default, nowhere][AddTextArea(side2) default, top]Three.[l]");
        play.Run("mouse", "wait 1", "mouse", "wait 1", "mouse", "wait 1");
        var output = play.output.ToString();
        Assert.DoesNotContain("exception:", output);
        Assert.DoesNotContain("変数名<main>は存在しません", output);
        var areas = Object.FindObjectsOfType<TextArea>().Select(a => a.GetComponentInChildren<Text>().text).ToList();
        // Three areas are expected: main only once though it was set twice, plus side and side2.
        Assert.Equal(3, areas.Count);
        Assert.Contains("Three.", areas);
    }

    [Fact]
    public void ScriptNumbersReadAlikeOnACommaDecimalSystem() {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE writes decimals with a comma, so a culture-bound parse would misread "0.5". The
        // finally restores the thread's culture, so later tests do not inherit it.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try {
            using var play = Tutorial(Setup + "[CreateCharacter(girl) center, girl_normal][ExecuteFunction(girl) SetAlpha, 0.5][BackGroundBlind 0.5, 0.2]Set.[l]");
            play.Run("wait 1");
            Assert.Equal(0.5f, GameObject.Find("TyranoCharactor(Clone)").GetComponent<Image>().color.a);
            Assert.Equal(0.5f, GameObject.Find("Blind").GetComponent<Image>().color.a, 2);
        } finally {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ParserSplitsTagsNamesArgumentsTextAndComments() {
        var executer = new GameObject("parser").AddComponent<TyranoExecuter>().Set("_defaultTag", "message");
        // The leading "; comment" line and the empty line yield no entries; a tab before text and
        // spaces inside tags are allowed.
        var list = executer.ConvertToExecutableList(new System.Collections.Generic.List<string> {
            "  ; comment [wait 1]", "", "\ttext[ExecuteFunction(obj) Move, 1 , 2 ]more[wait]", "[DefinePosition( p ) 1,2]end[open" });
        // Traced: the third line gives text, ExecuteFunction, text and wait; the last gives
        // DefinePosition, "end" as text, and the unclosed "[open" kept as plain text under the
        // default tag.
        Assert.Equal(new[] { "message", "ExecuteFunction", "message", "wait", "DefinePosition", "message", "message" }, list.Select(e => e.tag));
        Assert.Equal("obj", list[1].name);
        // The name in parentheses is split off, and the rest is cut at commas and trimmed, so
        // "Move, 1 , 2 " gives Move, 1, 2.
        Assert.Equal(new[] { "Move", "1", "2" }, list[1].argments);
        // A bare [wait] gives an empty argument list, not one empty string.
        Assert.Empty(list[3].argments);
        Assert.Equal("p", list[4].name);
        Assert.Equal(new[] { "[open" }, list[6].argments);
    }
}
