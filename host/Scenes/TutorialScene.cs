// The Tutorial scene: the tag script engine (TyranoExecuter) with its tag executers and setting assets.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>
    /// Creates a fresh settings asset of type T, fills its one list field with the given values and
    /// names the asset; for example ("CharactorSprites", "_spriteList", three sprites) gives an
    /// asset named CharactorSprites holding those three sprites.
    /// </summary>
    static T Setting<T>(string name, string field, object values) where T : ScriptableObject {
        var setting = ScriptableObject.CreateInstance<T>().Set(field, values);
        setting.name = name;
        return setting;
    }

    /// <summary>
    /// Every tag executer built here gets the same TyranoExecuter in _tyranoExecuter, plus its own
    /// canvas node, prefab and settings. The canvas nodes are made background first, then
    /// characters, buttons and messages, with the blind last.
    /// </summary>
    static void BuildTutorial() {
        var canvas = Canvas();
        var background = Make.Image("TyranoBackground", canvas, "bg_black");
        var charas = Make.Node("TyranoCharactors", canvas);
        var buttons = Make.Node("TyranoButtons", canvas);
        var messages = Make.Node("TyranoMessages", canvas);
        var blind = Make.Image("Blind", canvas, "black");
        // The blind starts black at alpha 0, so it covers nothing when the scene opens; the
        // background executer below receives it as _blindImage.
        blind.color = new Color(0, 0, 0, 0);

        var areaSetting = ScriptableObject.CreateInstance<TextAreaSettingObject>();
        // The single text area is named "default", with a 760 by 160 rect placed at 20, 20.
        areaSetting.textAreaList.Add(new TextAreaSettingElement().Set("_name", "default").Set("_textAreaBackSprite", new Sprite("message_window")).Set("_textAreaRect", new Rect(20, 20, 760, 160)));
        // The text area setting goes to the executer itself, while the TextArea prefab below goes
        // to the message executer.
        var executer = Make.Add<TyranoExecuter>("TyranoExecuter").Set("_textAreaSetting", areaSetting).Set("_defaultTag", "message");

        var areaPrefab = Engine.Prefab("TyranoTextArea", typeof(RectTransform));
        var areaBack = areaPrefab.AddComponent<Image>();
        areaBack.rectTransform.sizeDelta = new Vector2(800, 200);
        // The prefab's own 800 by 200 background Image and a child Text are both wired into its
        // TextArea.
        areaPrefab.AddComponent<TextArea>().Set("_backgroundImage", areaBack).Set("_text", Make.Text("Text", areaPrefab));
        // The messages node holds the message executer and is also set as the parent for its text
        // areas.
        messages.AddComponent<MessageTagExcuter>().Set("_tyranoExecuter", executer).Set("_textAreaParent", messages).Set("_textAreaPrefab", areaPrefab.GetComponent<TextArea>());

        var charaPrefab = Engine.Prefab("TyranoCharactor", typeof(RectTransform)).AddComponent<Image>();
        charas.AddComponent<CharactorTagExcuter>().Set("_tyranoExecuter", executer).Set("_charaImageParent", charas.transform)
            .Set("_charactorSpriteSetting", Setting<SpriteSettingObject>("CharactorSprites", "_spriteList", Sprites("girl_normal", "girl_smile", "boss")))
            .Set("_charaPrefab", charaPrefab);

        var resultPaper = Make.Image("ResultPaper", canvas, "result_paper");
        // The result paper and its stamp start white at alpha 0, so they are invisible when the
        // scene opens.
        resultPaper.color = new Color(1, 1, 1, 0);
        var stamp = Make.Image("ResultStamp", resultPaper.gameObject, "stamp");
        stamp.color = new Color(1, 1, 1, 0);
        var result = resultPaper.gameObject.AddComponent<WorkResultUI>().Set("_resultPaperImage", resultPaper).Set("_stumpImage", stamp)
            .Set("_missCountText", Make.Text("ResultMissCount", resultPaper.gameObject))
            .Set("_rankAStump", new Sprite("stamp_a")).Set("_rankBStump", new Sprite("stamp_b")).Set("_rankCStump", new Sprite("stamp_c"));
        // The background executer is the only executer here that receives the result UI and the
        // blind.
        background.gameObject.AddComponent<BackGroundTagExecuter>().Set("_tyranoExecuter", executer)
            .Set("_spriteSetting", Setting<SpriteSettingObject>("BackgroundSprites", "_spriteList", Sprites("bg_office", "bg_room")))
            .Set("_backGroundImage", background).Set("_workResultUI", result).Set("_blindImage", blind);

        Make.Add<AudioTagExcuter>("TyranoAudio").Set("_tyranoExecuter", executer)
            .Set("_bgmSetting", Setting<SoundSettingObject>("BgmSounds", "_soundList", new[] { Make.Clip("bgm_office", 60) }))
            .Set("_seSetting", Setting<SoundSettingObject>("SeSounds", "_soundList", new[] { Make.Clip("se_phone_ring", 2) }));

        var buttonPrefab = Engine.Prefab("TyranoButton", typeof(RectTransform));
        // The TyranoButtonObject is given the Image and Button added to its own prefab object.
        buttonPrefab.AddComponent<TyranoButtonObject>().Set("_image", buttonPrefab.AddComponent<Image>()).Set("_button", buttonPrefab.AddComponent<Button>());
        buttons.AddComponent<ButtonTagExcuter>().Set("_tyranoExecuter", executer)
            .Set("_spriteSetting", Setting<SpriteSettingObject>("ButtonSprites", "_spriteList", Sprites("choice_yes", "choice_no")))
            .Set("_buttonParent", buttons.transform).Set("_buttonPrefab", buttonPrefab.GetComponent<TyranoButtonObject>());

        // TutorialInitialize receives the same executer as every tag executer above.
        Make.Add<TutorialInitialize>("TutorialInitialize").Set("_tyranoExecuter", executer);
    }
}
