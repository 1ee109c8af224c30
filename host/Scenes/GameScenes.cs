// The phone-connect work game: the Game scene and its ArsWork variant, with each language's questions per day.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>A call: the answer that connects it, and its text in Japanese, English and Chinese (pages split by a blank line).</summary>
    public static readonly (CallSelectType answer, string[] text)[][] Calls = {
        new[] {
            (CallSelectType.Police_1, new[] { "もしもし、店に泥棒が！\n\n早く来てください。", "Hello? Someone broke into my shop!\n\nPlease come quickly.", "喂？有人闯进了我的店！\n\n请快来。" }),
            (CallSelectType.Guide_2, new[] { "すみません、中央駅への行き方は？", "Excuse me, how do I get to the central station?", "请问，去中央车站怎么走？" }),
            (CallSelectType.Rescue_3, new[] { "友達が転んで動けないんです！\n\n急いで！", "My friend fell and cannot move!\n\nHurry, please!", "我朋友摔倒了，动不了！\n\n快点！" }),
        },
        new[] {
            (CallSelectType.Disconnect_0, new[] { "ただ誰かと話したくて……", "I just wanted to talk to someone...", "我只是想找人聊聊……" }),
            (CallSelectType.Police_1, new[] { "車がフェンスにぶつかって逃げました。", "A car hit the fence and drove off.", "一辆车撞了围栏后逃走了。" }),
            (CallSelectType.Guide_2, new[] { "一番近い病院はどこですか？", "Where is the nearest hospital?", "最近的医院在哪里？" }),
        },
        new[] {
            (CallSelectType.Rescue_3, new[] { "隣の家から煙が出ています！", "There is smoke coming from next door!", "隔壁冒烟了！" }),
            (CallSelectType.Disconnect_0, new[] { "ピザ屋さん？Lサイズひとつ。", "Is this the pizza place? One large, please.", "是披萨店吗？要一个大份的。" }),
            (CallSelectType.Police_1, new[] { "誰かに家までつけられています。", "Someone is following me home.", "有人一直跟着我回家。" }),
        },
    };

    /// <summary>
    /// Each name is used three ways: as the button's object name, as the controller action name,
    /// and lowercased as a sprite stem, for example "Police" becomes answer_police and pad_police.
    /// </summary>
    public static readonly string[] AnswerButtons = { "Police", "Guide", "Rescue", "Disconnect" };

    /// <summary>One DaysSettingObject per language, each with every day's calls.</summary>
    static List<DaysSettingObject> DaysSettings() => Enumerable.Range(0, 3).Select(language => {
        // One settings object is built per language index, 0 to 2; its name comes from casting
        // that index to LanguageType.
        var days = ScriptableObject.CreateInstance<DaysSettingObject>();
        days.name = "DaysSetting_" + (LanguageType)language;
        // Each day of Calls becomes a DaySettingObject, and each call becomes a question with that
        // language's text column. For example, language 1, day 0, call 1 gives the central-station
        // line with the answer Guide_2, for 3 days of 3 calls each.
        days.Set("_dayList", Calls.Select(day => ScriptableObject.CreateInstance<DaySettingObject>().Set("_ghostQuestionList",
            day.Select(call => new GhostQuestionObject().Set("_serif", call.text[language]).Set("_correntAnswer", call.answer)).ToList())).ToList());
        return days;
    }).ToList();

    /// <summary>A call bubble slot: back image, text, countdown and the answer buttons in CallSelectType order.</summary>
    static GhostTextArea Bubble(string name, GameObject parent, Vector3 position, Material dissolve) {
        var back = Make.Image(name, parent, "bubble");
        back.transform.localPosition = position;
        // The bubble back is 400 by 240 and sits at the local position the caller passes in.
        back.rectTransform.sizeDelta = new Vector2(400, 240);
        var text = Make.Text("Text", back.gameObject);
        // Ten digit sprites, count_0 to count_9, so a list index n holds the sprite of digit n.
        var countDown = Make.Image("CountDown", back.gameObject).gameObject.AddComponent<CountDown>()
            .Set("_numberSpliteList", Sprites(Enumerable.Range(0, 10).Select(n => "count_" + n).ToArray()));
        // The answer buttons are children of the bubble back, in AnswerButtons order.
        foreach (var answer in AnswerButtons) {
            var image = Make.Image(answer, back.gameObject, "answer_" + answer.ToLowerInvariant());
            var button = image.gameObject.AddComponent<SighUIButton>();
            button.targetGraphic = image;
            button.gameObject.AddComponent<ButtonControllable>().Set("_controllActionName", answer);
            // The controller icon is a child of its own button, so it shows and hides with that
            // button.
            button.gameObject.AddComponent<GhostCallConnectButton>().Set("_controllerButtonIcon", Make.Image("Icon", button.gameObject, "pad_" + answer.ToLowerInvariant()));
        }
        // Every bubble gets the same dissolve material, built once by the caller, and its own set
        // of sound clips.
        return back.gameObject.AddComponent<GhostTextArea>().Set("_backgroundImage", back).Set("_text", text)
            .Set("_correntSE", Make.Clip("se_correct", 1)).Set("_incorrentSE", Make.Clip("se_incorrect", 1)).Set("_talkingSE", Make.Clip("se_talking", 3))
            .Set("_focusColor", new Color(1, 1, 0.8f)).Set("_idleColor", new Color(0.8f, 0.8f, 0.8f)).Set("_dissolveMaterial", dissolve);
    }

    /// <summary>The work game: operator, bubbles, banners, the gamepad arrow and the game control.</summary>
    static T BuildWorkGame<T>(out GameObject canvas) where T : ConnectGameControl {
        // Canvas also adds an EventSystem root; the canvas is handed back through the out
        // parameter.
        canvas = Canvas();
        var operatorImage = Make.Image("Operator", canvas, "operator_idle");
        var bubbles = Make.Node("Bubbles", canvas);
        var dissolve = new Material(new Shader("dissolve"));
        // Five slots: four along the top row at y 300, and one centred below at y -100.
        var positions = new[] { new Vector3(-600, 300), new Vector3(-200, 300), new Vector3(200, 300), new Vector3(600, 300), new Vector3(0, -100) };
        // The bubbles are named Bubble1 to Bubble5; the returned areas are not kept, and the
        // control reaches them through the Bubbles transform it is given below.
        for (var i = 0; i < positions.Length; i++) Bubble("Bubble" + (i + 1), bubbles, positions[i], dissolve);

        // The three banner images are children of the canvas, not of the WorkEvent node.
        var workEvent = Make.Node("WorkEvent", canvas).AddComponent<ConnectWorkEvent>()
            .Set("_blackBackImage", Make.Image("BlackBack", canvas, "black")).Set("_workStartImage", Make.Image("WorkStart", canvas, "work_start"))
            .Set("_workEndImage", Make.Image("WorkEnd", canvas, "work_end"));
        var areaSetting = ScriptableObject.CreateInstance<TextAreaSettingObject>();
        // The single text-area entry is named "bubble" and uses the same bubble sprite as the
        // slots.
        areaSetting.textAreaList.Add(new TextAreaSettingElement().Set("_name", "bubble").Set("_textAreaBackSprite", new Sprite("bubble")).Set("_textAreaRect", new Rect(20, 20, 360, 120)));
        var charaSprites = ScriptableObject.CreateInstance<ConnectCharaSpriteObject>()
            .Set("_spriteList", Sprites("operator_idle", "operator_police", "operator_guide", "operator_rescue", "operator_disconnect"));
        // GameControl is created with no parent, so it is a scene root and not under the canvas.
        var control = Make.Add<T>("GameControl").Set("_textAreaPositionsParent", bubbles.transform).Set("_charaImage", operatorImage)
            .Set("_connectWorkEvent", workEvent).Set("_daysSettings", DaysSettings()).Set("_textAreaSetting", areaSetting)
            .Set("_connectCharaSpriteSetting", charaSprites);

        var arrow = Make.Image("Arrow", canvas, "arrow");
        arrow.transform.localPosition = new Vector3(0, -400);
        // The arrow's image starts disabled and sits below the bubbles at y -400.
        arrow.enabled = false;
        arrow.gameObject.AddComponent<ActionSelectArrow>().Set("_arrowImage", arrow).Set("_connectGameControl", control);
        return control;
    }

    static void BuildGame() {
        // Game and ArsWork share this layout and differ only in the control type and the
        // initializer that receives it.
        var control = BuildWorkGame<ConnectGameControl>(out _);
        control.gameObject.AddComponent<GameSceneInitializer>().Set("_connectGameControl", control);
    }

    static void BuildArsWork() {
        var control = BuildWorkGame<ArsWorkGameControl>(out _);
        control.gameObject.AddComponent<ArsWorkSceneInitializer>().Set("_connectGameControl", control);
    }
}
