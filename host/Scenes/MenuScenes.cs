// The menu, window and effect objects of the Title scene, and the managers for gamepads and the window.
using System.Linq;
using Sigh.Input;
using Sigh.Input.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes {
    /// <summary>Selection animators, the click sound and the click punch on a menu button.</summary>
    static void MenuReactions(SighUIButton button) {
        var go = button.gameObject;
        var highLight = Make.Image("HighLight", go, "highlight");
        // The highlight starts with alpha 0, so the screen command leaves it out until an animator
        // raises its alpha.
        highLight.color = new Color(1, 1, 1, 0);
        go.AddComponent<SelectablHighLightAnimator>().Set("_selectedHighLightImage", highLight);
        // The LayoutElement added here is the element that the indent animator moves.
        go.AddComponent<SelectableIndentAnimator>().Set("_selectedIndentElement", go.AddComponent<LayoutElement>());
        go.AddComponent<SelectableScaleAnimator>().Set("_scaleTarget", go.transform);
        go.AddComponent<ButtonSE>().Set("_se", Make.Clip("se_decide", 1));
        go.AddComponent<ButtonTweenReaction>();
    }

    /// <summary>
    /// The Close option passes a null button and puts window.Close in the extra event instead.
    /// </summary>
    static InvokeTargetModel Invoke(Button button, UnityAction extra = null) {
        var unityEvent = new UnityEvent();
        if (extra != null) unityEvent.AddListener(extra);
        return new InvokeTargetModel().Set("_button", button).Set("_additionalInvokeEvent", unityEvent);
    }

    /// <summary>The option window: a gamepad list of choices, its frame, and the save slots.</summary>
    static void OptionWindow(GameObject canvas, GameObject menu) {
        var windowObject = Make.Node("OptionWindow", canvas);
        var window = windowObject.AddComponent<WindowUtility>();
        var frame = Make.Node("OptionFrame", windowObject);
        ((RectTransform)frame.transform).sizeDelta = new Vector2(800, 600);
        // The array order matters: indexes 0 to 7 map to Left, Right, Top, Bottom, LeftTop,
        // LeftBottom, RightBottom and RightTop in the Set calls below. Each gradient is 20 by 20.
        var edges = new[] { "Left", "Right", "Top", "Bottom", "LeftTop", "LeftBottom", "RightBottom", "RightTop" }
            .Select(n => { var e = Make.Image(n + "Gradient", frame, "edge_gradient"); e.rectTransform.sizeDelta = new Vector2(20, 20); return e.rectTransform; }).ToArray();
        var edge = frame.AddComponent<EdgeAlphaSquare>().Set("_rectTransform", frame.transform).Set("_leftGradient", edges[0]).Set("_rightGradient", edges[1])
            .Set("_topGradient", edges[2]).Set("_bottomGradient", edges[3]).Set("_leftTopGradient", edges[4]).Set("_leftBottomGradient", edges[5])
            .Set("_rightBottomGradient", edges[6]).Set("_rightTopGradient", edges[7]);

        var list = Make.Node("OptionList", windowObject);
        // Each label is the name with "Option" removed, so "OptionJapanese" shows as "Japanese".
        SelectableUIElement Element(string name, InvokeTargetModel target) {
            var element = Make.Text(name, list, name.Replace("Option", "")).gameObject;
            var selector = Make.Image("Selector", element, "selector");
            return element.AddComponent<SelectableUIElement>().Set("_selectorImage", selector)
                .Set("_selectableUIModel", new SelectableUIModel().Set("_invokeTarget", target));
        }
        // This search includes inactive buttons, and First throws if no button has that name, so
        // the language buttons must exist before OptionWindow runs.
        Button Language(string name) => canvas.GetComponentsInChildren<Button>(true).First(b => b.name == name);
        var elements = new[] {
            Element("OptionJapanese", Invoke(Language("JapaneseButton"))),
            Element("OptionEnglish", Invoke(Language("EnglishButton"))),
            Element("OptionClose", Invoke(null, window.Close)),
        };
        // The four direction keys and the accept and cancel keys are given by action name.
        var input = ScriptableObject.CreateInstance<SelectableUIAreaInputSetting>()
            .Set("_fourDirectionInputSetting", ScriptableObject.CreateInstance<FourDirectionSetting>().Set("_upKey", "UIUp").Set("_leftKey", "UILeft").Set("_downKey", "UIDown").Set("_rightKey", "UIRight"))
            .Set("_acceptCancelInputSetting", ScriptableObject.CreateInstance<AcceptCancelInputSetting>().Set("_acceptKey", "UISubmit").Set("_cancelKey", "UICancel"));
        var area = list.AddComponent<VerticalSelectableUIArea>().Set("_selectableUIList", elements).Set("_inputSetting", input);
        // The list area starts disabled; the window's open event enables it.
        area.enabled = false;
        // While the window is open this group holds the selection: it moves nowhere, so the title menu takes no presses, and its cancel closes the window.
        var hold = Make.Add<SelectableGroup>("OptionHold", windowObject).Set("_onCancelEvent", Event(window.Close));
        hold.navigation = new Navigation { mode = Navigation.Mode.None };

        var savePanel = Make.Node("SavePanel", windowObject);
        var slots = Make.Node("SaveSlots", savePanel);
        // Three slots, SaveSlot1 to SaveSlot3, each showing a placeholder date until it is filled.
        for (var i = 1; i <= 3; i++) {
            var slotImage = Make.Image("SaveSlot" + i, slots, "save_slot");
            slotImage.gameObject.AddComponent<SaveSlot>().Set("_slotImage", slotImage).Set("_button", slotImage.gameObject.AddComponent<Button>())
                .Set("_saveDateLabel", Make.Text("Date", slotImage.gameObject, "----/--/--"));
        }
        savePanel.AddComponent<SaveWindow>().Set("_saveSlotParent", slots.transform);

        var open = Make.Button<SighUIButton>("OptionButton", menu, "Options");
        // On open, the edges are refreshed, the area is enabled and focused, and then hold takes
        // the selection. On close, the area is unfocused and the selection goes back to the
        // Options button.
        window.Set("_onOpenEvent", Event(edge.RefreshView, () => area.enabled = true, () => area.Focus(null), hold.Select))
            .Set("_onCloseEvent", Event(area.Unfocus, open.Select));
        window.enabled = false;
        // Only the direct children are deactivated; the OptionWindow node stays active while the
        // window component is disabled.
        foreach (Transform child in windowObject.transform) child.gameObject.SetActive(false);

        open.onClick.AddListener(window.Open);
        var indicator = Make.Image("OptionIndicator", canvas, "indicator");
        // The indicator watches the option list area, using these enable and disable colours.
        indicator.gameObject.AddComponent<OnChangeEnableColor>().Set("_target", area)
            .Set("_enableColor", new Color(1, 0.8f, 0.2f)).Set("_disableColor", new Color(0.3f, 0.3f, 0.3f));
    }

    static UnityEvent Event(params UnityAction[] actions) {
        var unityEvent = new UnityEvent();
        // Listeners are added in argument order.
        foreach (var action in actions) unityEvent.AddListener(action);
        return unityEvent;
    }

    /// <summary>The gradient title text, the aspect camera and a selectable group on the title.</summary>
    static void TitleEffects(GameObject canvas, Button start) {
        var title = Make.Text("TitleText", canvas, "Switchboard");
        title.gameObject.AddComponent<UITextGradient>().m_color1 = new Color(1, 0.9f, 0.5f);
        title.gameObject.AddComponent<SetDirty>().m_graphic = title;
        // The camera is a separate scene root, outside the canvas.
        Make.Add<Camera>("Main Camera").gameObject.AddComponent<StableAspect>();
        var group = Make.Add<SelectableGroup>("LanguageGroup", canvas);
        group.transform.localPosition = new Vector3(0, 200);
        // Cancel on this group moves the selection to the start button.
        group.Set("_onCancelEvent", Event(start.Select));
    }
}
