// Scene-building helpers for the host's scene builders (what Unity's scene files and prefabs hold).
using UnityEngine;
using UnityEngine.UI;

static class Make {
    public static GameObject Node(string name, Transform parent = null) {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Node(string name, GameObject parent) => Node(name, parent.transform);

    public static T Add<T>(string name, GameObject parent = null) where T : Component =>
        Node(name, parent?.transform).AddComponent<T>();

    public static Text Text(string name, GameObject parent, string text = "") {
        var t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent, string sprite = null) {
        var image = Add<Image>(name, parent);
        if (sprite != null) image.sprite = new Sprite(sprite);
        return image;
    }

    /// <summary>A button with a back image and a Text label child named Label.</summary>
    public static T Button<T>(string name, GameObject parent, string label) where T : Button {
        var image = Image(name, parent, "button");
        var button = image.gameObject.AddComponent<T>();
        button.targetGraphic = image;
        Text("Label", image.gameObject, label);
        return button;
    }

    public static Button Button(string name, GameObject parent, string label) => Button<Button>(name, parent, label);

    /// <summary>A blank clip of that many seconds.</summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
}
