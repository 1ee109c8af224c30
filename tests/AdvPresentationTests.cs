// The ADV presentation commands: J10 characters, J11 backgrounds and sprites, J12 choice buttons, J13 sound.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdvPresentationTests {
    /// <summary>
    /// Single throws unless exactly one GameObject has the name, so every use also checks that the
    /// object is neither missing nor duplicated.
    /// </summary>
    static GameObject Only(string name) => Object.FindObjectsOfType<GameObject>().Single(g => g.name == name);

    [Fact]
    public void CharactersAreCreatedFocusedMovedAndDestroyed() {
        // Focus(girl) is expected to leave the boss tinted and the girl white. SetEmotion is
        // expected to set a sprite on the girl but fire a trigger on the boss's Animator.
        using var play = Play.Scenario(
            "[Charactor.Create(girl, girl, 0, 0)][Charactor.Create(boss, boss, 300, 0)][Charactor.Focus(girl)]" +
            "[Charactor.SetEmotion(girl, girl_smile)][Charactor.SetEmotion(boss, angry)][Wait(100)]" +
            "[Charactor.TweenMove(girl, 100, 50, 0.5, Wait)][Charactor.TweenScale(boss, 2, 2, 0.5)][Wait(4000)]" +
            "[Charactor.Destroy(girl)][Wait(5000)]");
        var girl = Only("girl(Clone)");
        var boss = Only("boss(Clone)").GetComponent<AdvBlinkableCharactorObject>();
        Assert.Equal("girl_smile", girl.GetComponent<Image>().sprite.name);
        Assert.Equal(Color.white, girl.GetComponent<Image>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), boss.image.color);
        // The expected order is the emotion, then one Blink; a second Blink is expected after four
        // more seconds.
        Assert.Equal(new[] { "angry", "Blink" }, boss.GetComponent<Animator>().triggers);

        // One second covers both 0.5 s tweens, so their end values are expected; scale is compared
        // to three decimals.
        play.Run("wait 1");
        Assert.Equal(new Vector3(100, 50, 0), girl.transform.localPosition);
        Assert.Equal(2f, boss.transform.localScale.x, 3);
        // Destroy(girl) follows Wait(4000), so three more seconds leave the girl gone and the boss
        // kept.
        play.Run("wait 3");
        Assert.Equal(new[] { "angry", "Blink", "Blink" }, boss.GetComponent<Animator>().triggers);
        Assert.False(girl);
        Assert.True(boss);
    }

    [Fact]
    public void ReusedNamesReplaceTheOldObjectAndKeepTheNewEntry() {
        // Each id is reused while its object exists and again after Destroy. The assertions expect
        // one object per id holding the last Create's values: a goes to 0, then 100, is destroyed,
        // and is recreated at 50.
        using var play = Play.Scenario(
            "[Charactor.Create(a, girl, 0, 0)][Charactor.Create(a, girl, 100, 0)][Sprite.Create(s, phone, 0, 0)][Sprite.Create(s, letter, 0, 0)]" +
            "[Button.Create(b, choice_yes, 0, 0)][Button.Create(b, choice_yes, 0, 0)][Charactor.Destroy(a)][Charactor.Create(a, girl, 50, 0)][Sprite.Destroy(s)][Sprite.Create(s, phone, 5, 0)]" +
            "[Button.Destroy(b)][Button.Create(b, choice_no, 0, 0)][Wait(100)][Charactor.Hide(a)][Sprite.SetAlpha(s, 0.5)][Button.SetColor(b, 1, 0, 0, 1)][Wait(5000)]");
        Assert.DoesNotContain("error:", play.output.ToString());
        Assert.Equal(new Vector3(50, 0, 0), Only("girl(Clone)").transform.localPosition);
        // After Charactor.Hide the image is expected at the same half grey as an unfocused
        // character.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), Only("girl(Clone)").GetComponent<Image>().color);
        var sprite = Object.FindObjectsOfType<AdvSpriteObject>().Single();
        // The sprite is the last Create's phone, with alpha 0.5 from SetAlpha.
        Assert.Equal(("phone", 0.5f), (sprite.image.sprite.name, sprite.image.color.a));
        Assert.Equal(new Color(1, 0, 0, 1), Object.FindObjectsOfType<AdvButtonObject>().Single().image.color);
    }

    [Fact]
    public void BackgroundAndSpritesAreSetAndTweened() {
        using var play = Play.Scenario(
            "[Background.SetImage(bg_office)][Background.TweenColor(1, 0, 0, 1, 0.5)]" +
            "[Sprite.Create(p, phone, 10, 20)][Sprite.Create(l, letter, 0, 0)][Sprite.Layer(p, 5)][Sprite.TweenScale(p, 2, 0.5)]" +
            "[Sprite.SetAlpha(l, 0.5)][Sprite.TweenColor(l, 0, 0, 1, 1, 0.5)][Wait(2000)][Sprite.Destroy(p)][Wait(5000)]");
        // The background is expected already at the end colour of its 0.5 s tween.
        var background = GameObject.Find("Background").GetComponent<Image>();
        Assert.Equal("bg_office", background.sprite.name);
        Assert.Equal(new Color(1, 0, 0, 1), background.color);
        var sprites = Object.FindObjectsOfType<AdvSpriteObject>();
        var phone = sprites.Single(s => s.image.sprite.name == "phone");
        var letter = sprites.Single(s => s.image.sprite.name == "letter");
        Assert.Equal(new Vector3(10, 20, 0), phone.transform.localPosition);
        // Layer(p, 5) is expected to give sibling index 1, not 5.
        Assert.Equal(1, phone.transform.GetSiblingIndex());
        // TweenColor's end alpha of 1 replaces the 0.5 set by SetAlpha.
        Assert.Equal(new Color(0, 0, 1, 1), letter.image.color);
        Assert.Equal(2f, phone.transform.localScale.x, 3);

        // Destroy(p) follows Wait(2000), so two more seconds remove the phone and keep the letter.
        play.Run("wait 2");
        Assert.False(phone.gameObject);
        Assert.True(letter.gameObject);
    }

    [Fact]
    public void ChoiceWaitsForClickOnItsButton() {
        // WaitPush(yes) holds the script; the two Destroy commands and the text run only after it
        // releases.
        using var play = Play.Scenario(
            "[Message.CreateAndFocus(main, window, 0, -300)][Button.Create(yes, choice_yes, 0, 100)][Button.Create(no, choice_no, 0, -100)]" +
            "[Button.SetColor(no, 1, 0, 0, 1)][Button.WaitPush(yes)][Button.Destroy(yes)][Button.Destroy(no)]Taken.[l]");
        Assert.Equal(new Color(1, 0, 0, 1), Object.FindObjectsOfType<AdvButtonObject>().Single(b => b.image.sprite.name == "choice_no").image.color);
        // Both buttons are clones of one prefab name, told apart by the trailing index. The first
        // click is expected to leave the message empty and the second to release the wait.
        play.Run("click ChoiceButton(Clone) 2", "wait 0.5");
        Assert.Equal("", Play.message);
        play.Run("click ChoiceButton(Clone) 1", "wait 0.5");
        Assert.Equal("Taken.", Play.message);
        Assert.Empty(Object.FindObjectsOfType<AdvButtonObject>());
    }

    [Fact]
    public void MusicLoopsAndFadesAndEffectsAreWaitedFor() {
        using var play = new Play();
        // A 1.5 s clip named jingle is written into a sounds bundle, which the scenario plays as
        // sounds/jingle.
        Play.WriteBundleClip(play.dataPath, "sounds", "jingle", 1.5f);
        Play.WriteScenario(play.dataPath, "English", "day0",
            "[Message.CreateAndFocus(main, window, 0, -300)][Sound.BGMPlay(bgm_office)][Sound.TweenVolume(bgm_office, 0.2, 0.5)]" +
            "[Sound.SEPlay(se_phone_ring, Wait)]Rang.[Sound.SEPlay(sounds/jingle, Wait)]Jingled.[l][Sound.FadeDestroy(bgm_office, 0.5)][Wait(5000)]");
        // Two seconds after Start the ring's Wait still holds the text; one more second shows
        // Rang.
        play.Run("wait 5", "click StartButton", "wait 2");
        Assert.Contains("* sound start: bgm_office (loop)", play.output.ToString());
        Assert.Equal("", Play.message);
        play.Run("wait 1");
        Assert.Equal("Rang.", Play.message);
        var music = Object.FindObjectsOfType<AudioPlayer>().Single(p => p.clip.name == "bgm_office");
        Assert.Equal(0.2f, music.volume, 3);
        // The 1.5 s jingle keeps Rang. alone one second later, and by the next second it has ended
        // with a stop logged.
        play.Run("wait 1");
        Assert.Equal("Rang.", Play.message);
        play.Run("wait 1");
        Assert.Equal("Rang.Jingled.", Play.message);
        Assert.Contains("* sound stop: jingle", play.output.ToString());
        // The click passes [l], and FadeDestroy over 0.5 s stops the music within the following
        // second.
        play.Run("mouse", "wait 1");
        Assert.Contains("* sound stop: bgm_office", play.output.ToString());
    }
}
