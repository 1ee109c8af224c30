// The ADV engine's part of the Scenario and Test scenes: the executer, its command sets, skip and backlog.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>A message window prefab: back image, typewriter text, alpha hide tween.</summary>
    static TextAreaExecuter MessageWindowPrefab(string name) {
        var window = Engine.Prefab(name, typeof(RectTransform));
        var back = window.AddComponent<Image>();
        back.sprite = new Sprite("message_window");
        var hide = window.AddComponent<AlphaHideTween>();
        var text = Make.Text("Text", window);
        // ADVTextWriter and ADVText share the same Text component; the writer is made first
        // because ADVText is given it.
        var writer = text.gameObject.AddComponent<ADVTextWriter>().Set("_textUI", text);
        var advText = text.gameObject.AddComponent<ADVText>().Set("_textUI", text).Set("_textWriter", writer);
        // The executer is added last, to the window root, so it can receive the hide tween, the
        // ADVText and the back image built above.
        return window.AddComponent<TextAreaExecuter>().Set("_hideTween", hide).Set("_advText", advText).Set("_textAreaBack", back);
    }

    /// <summary>A character prefab with two emotion sprites.</summary>
    static AdvCharactorObject CharactorPrefab() {
        var chara = Engine.Prefab("girl", typeof(RectTransform));
        var image = chara.AddComponent<Image>();
        image.sprite = new Sprite("girl_normal");
        // The starting sprite girl_normal is also the first entry of the emotion list.
        return chara.AddComponent<AdvCharactorObject>().Set("_image", image).Set("_emotionList", Sprites("girl_normal", "girl_smile"));
    }

    /// <summary>A character prefab whose blinking and emotions are Animator triggers.</summary>
    static AdvBlinkableCharactorObject BlinkingCharactorPrefab() {
        var chara = Engine.Prefab("boss", typeof(RectTransform));
        var image = chara.AddComponent<Image>();
        image.sprite = new Sprite("boss");
        var animator = chara.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController("boss");
        // The blink interval has 3 as both its minimum and its maximum, so the range has no
        // spread.
        return chara.AddComponent<AdvBlinkableCharactorObject>().Set("_image", image).Set("_animator", animator)
            .Set("_blinkInterval", new Sigh.MinMaxFloat(3, 3));
    }

    /// <summary>The executer and every command set of the scenario scenes.</summary>
    static AdvExecuter BuildAdv(GameObject canvas) {
        // Sibling order is draw order in Unity UI, so the background is drawn first and the
        // message layer over everything else.
        var layers = Make.Node("Layers", canvas);
        var background = Make.Image("Background", layers, "bg_black");
        var charactorLayer = Make.Node("CharactorLayer", layers);
        var spriteLayer = Make.Node("SpriteLayer", layers);
        var buttonLayer = Make.Node("ButtonLayer", layers);
        var messageLayer = Make.Node("MessageLayer", layers);
        // Adv has no parent, so it is a scene root and sits outside the canvas.
        var adv = Make.Node("Adv");
        var executer = adv.AddComponent<AdvExecuter>();
        // This registry is shared with the character, sprite, button, system and message command
        // sets; the background and audio sets get only the executer.
        var registry = adv.AddComponent<AdvRegistryCustomize>().Set("_executer", executer);
        adv.AddComponent<AdvBackgroundCustomize>().Set("_executer", executer).Set("_backgroundImage", background)
            .Set("_spriteList", Sprites("bg_office", "bg_room"));
        adv.AddComponent<AdvCharactorCustomize>().Set("_executer", executer).Set("_registry", registry)
            .Set("_objectParent", charactorLayer.transform).Set("_charactorPrefabList", new AdvCharactorObjectBase[] { CharactorPrefab(), BlinkingCharactorPrefab() });
        // The sprite prefab carries its own Image, and that Image is the one wired into its
        // AdvSpriteObject.
        var spritePrefab = Engine.Prefab("SpriteObject", typeof(RectTransform));
        spritePrefab.AddComponent<AdvSpriteObject>().Set("_image", spritePrefab.AddComponent<Image>());
        adv.AddComponent<AdvSpriteObjectCustomize>().Set("_executer", executer).Set("_registry", registry)
            .Set("_objectParent", spriteLayer.transform).Set("_spriteList", Sprites("phone", "letter"))
            .Set("_spriteObjectPrefab", spritePrefab.GetComponent<AdvSpriteObject>());
        var buttonPrefab = Engine.Prefab("ChoiceButton", typeof(RectTransform));
        buttonPrefab.AddComponent<AdvButtonObject>().Set("_image", buttonPrefab.AddComponent<Image>()).Set("_button", buttonPrefab.AddComponent<Button>());
        adv.AddComponent<AdvButtonCustomize>().Set("_executer", executer).Set("_registry", registry)
            .Set("_objectParent", buttonLayer.transform).Set("_spriteList", Sprites("choice_yes", "choice_no"))
            .Set("_buttonPrefab", buttonPrefab.GetComponent<AdvButtonObject>());
        adv.AddComponent<AdvAudioCustomize>().Set("_executer", executer)
            .Set("_audioClipList", new[] { Make.Clip("bgm_office", 60), Make.Clip("se_phone_ring", 2) });
        // The system command set is kept because BuildWork receives it together with the registry.
        var system = adv.AddComponent<AdvSystemCustomize>().Set("_executer", executer).Set("_registry", registry);
        adv.AddComponent<AdvMessageCustomize>().Set("_executer", executer).Set("_registry", registry)
            .Set("_objectParent", messageLayer.transform).Set("_prefabList", new[] { MessageWindowPrefab("window"), MessageWindowPrefab("monologue") });

        // BuildWork runs after every command set exists, and it gets the same executer and
        // registry.
        BuildWork(canvas, layers, adv, executer, registry, system);

        var skip = Make.Button("SkipButton", canvas, "Skip");
        // The skip button's colour target is the button's own back image, given the enable and
        // disable colours here.
        skip.gameObject.AddComponent<AdvAutoButton>().Set("_executer", executer).Set("_colorTarget", skip.targetGraphic)
            .Set("_enableColor", new Color(1, 0.8f, 0.3f)).Set("_disableColor", Color.white);

        var backlogButton = Make.Button("BacklogButton", canvas, "Log");
        var backlog = Make.Node("Backlog", canvas);
        var logList = Make.Node("LogList", backlog);
        var scroll = logList.AddComponent<ScrollRect>();
        var logPrefab = Engine.Prefab("LogElement", typeof(RectTransform));
        var logText = logPrefab.AddComponent<Text>();
        logPrefab.AddComponent<AdvLogElement>().Set("_textUI", logText);
        // The tracker sits on LogList next to the ScrollRect it drives, and builds entries from
        // the LogElement prefab.
        var tracker = logList.AddComponent<AdvLogTracker>().Set("_logPrefab", logPrefab.GetComponent<AdvLogElement>()).Set("_scrollrect", scroll);
        var close = Make.Button("BacklogCloseButton", backlog, "Close");
        // Commands named p and cm are logged to the backlog, and the four message command names
        // are also passed to it.
        var window = backlog.AddComponent<BacklogWindow>().Set("_advExecuter", executer).Set("_logTracker", tracker)
            .Set("_logCommandNameList", new[] { "p", "cm" }).Set("_messageCommandNameList", new[] { "Message", "Default", "r", "lr" });
        backlogButton.onClick.AddListener(window.Open);
        close.onClick.AddListener(window.Close);
        // The backlog starts closed: the window component is disabled and the list and close
        // button are inactive, while the Backlog node itself stays active.
        window.enabled = false;
        logList.SetActive(false);
        close.gameObject.SetActive(false);
        return executer;
    }
}
