// Stand-in for Unity's UI (UnityEngine.UI) and EventSystems: components keep state; the EventSystem keeps the
// selection and sends select, deselect, move, submit and cancel to the selected object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
        /// <summary>
        /// Here this returns the EventSystem itself; in Unity it is the system's current
        /// BaseInputModule.
        /// </summary>
        internal EventSystem currentInputModule { get; }
        public void Reset() { }
        public GameObject selectedObject {
            get => currentInputModule ? currentInputModule.currentSelectedGameObject : null;
            set => currentInputModule?.SetSelectedGameObject(value);
        }
    }
    public enum MoveDirection { Left, Up, Right, Down, None }
    public class AxisEventData : BaseEventData {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; }
    }
    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public class EventSystem : UIBehaviour {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        void OnEnable() { if (!current) current = this; }
        void OnDisable() { if (current == this) current = null; }

        /// <summary>The input module: gamepad actions UIUp/UIDown/UILeft/UIRight move, UISubmit submits, UICancel cancels.</summary>
        void Update() {
            // Unity passes input to an input module such as StandaloneInputModule, which reads
            // axes and repeats moves while they are held. Here only a fresh press of player 0's
            // Rewired actions sends one move, submit or cancel.
            if (current != this) return;
            var player = Rewired.ReInput.players.GetPlayer(0);
            foreach (var (action, dir) in new[] { ("UIUp", MoveDirection.Up), ("UIDown", MoveDirection.Down), ("UILeft", MoveDirection.Left), ("UIRight", MoveDirection.Right) })
                if (player.GetButtonDown(action)) Execute<IMoveHandler>((h, d) => h.OnMove((AxisEventData)d), new AxisEventData(this) { moveDir = dir });
            if (player.GetButtonDown("UISubmit")) Execute<ISubmitHandler>((h, d) => h.OnSubmit(d));
            if (player.GetButtonDown("UICancel")) Execute<ICancelHandler>((h, d) => h.OnCancel(d));
        }

        public void SetSelectedGameObject(GameObject selected) {
            if (currentSelectedGameObject == selected) return;
            var previous = currentSelectedGameObject;
            // The new selection is stored before OnDeselect runs, whereas Unity sends deselect
            // first. Handlers on disabled components are also called here; Unity's ExecuteEvents
            // skips them.
            currentSelectedGameObject = selected;
            if (previous) foreach (var h in previous.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
            if (selected) foreach (var h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
        }

        /// <summary>Sends a handler call to the selected object (what the input module does for move, submit and cancel).</summary>
        public void Execute<T>(Action<T, BaseEventData> call, BaseEventData data = null) where T : IEventSystemHandler {
            var target = currentSelectedGameObject;
            if (!target || !target.activeInHierarchy) return;
            foreach (var h in target.GetComponents<T>()) call(h, data ?? new BaseEventData(this));
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : UIBehaviour {
        [SerializeField] Color _color = Color.white;
        /// <summary>
        /// Setting color does not mark the vertices dirty, unlike Unity's Graphic. So mesh keeps
        /// the old vertex colours until SetVerticesDirty is called.
        /// </summary>
        public virtual Color color { get => _color; set => _color = value; }
        static Material _defaultMaterial;
        Material _material;
        /// <summary>The material set on the graphic, or one shared default UI material while none is set.</summary>
        public Material material { get => _material ?? (_defaultMaterial ??= new Material(new Shader("UI/Default"))); set => _material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public void SetVerticesDirty() => verticesDirty = true;
        bool verticesDirty = true;
        /// <summary>The graphic's quad as the mesh effects on its object last left it.</summary>
        public VertexHelper mesh { get; private set; }

        void LateUpdate() {
            if (!verticesDirty) return;
            verticesDirty = false;
            var vh = new VertexHelper();
            var r = rectTransform ? rectTransform.rect : new Rect(0, 0, 0, 0);
            foreach (var corner in new[] { new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMin) })
                vh.AddVert(new UIVertex { position = corner, color = color });
            foreach (var effect in GetComponents<BaseMeshEffect>().Where(e => e.enabled)) effect.ModifyMesh(vh);
            mesh = vh;
        }
    }
    public class Image : Graphic {
        public Sprite sprite { get; set; }
    }
    public class Text : Graphic {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1;
    }

    public struct Navigation {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
    }

    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler, IMoveHandler {
        [SerializeField] bool _interactable = true;
        [SerializeField] Navigation _navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] Graphic _targetGraphic;
        public bool interactable { get => _interactable; set => _interactable = value; }
        public Navigation navigation { get => _navigation; set => _navigation = value; }
        public Graphic targetGraphic { get => _targetGraphic; set => _targetGraphic = value; }
        public Image image { get => _targetGraphic as Image; set => _targetGraphic = value; }
        /// <summary>
        /// Unity's IsInteractable does not check isActiveAndEnabled, but it does honour enclosing
        /// CanvasGroups, which this stub ignores.
        /// </summary>
        public bool IsInteractable() => _interactable && isActiveAndEnabled;

        public virtual void Select() {
            var eventSystem = EventSystem.current;
            if (eventSystem) eventSystem.SetSelectedGameObject(gameObject);
        }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }

        /// <summary>Moves the selection to the nearest interactable Selectable in that direction.</summary>
        public virtual void OnMove(AxisEventData eventData) {
            // Unity follows the Horizontal, Vertical and Explicit modes and scores candidates by
            // direction as well as distance. Here every mode but None takes the nearest
            // interactable Selectable ahead.
            if (_navigation.mode == Navigation.Mode.None) return;
            var here = transform.position;
            var dir = eventData.moveDir switch {
                MoveDirection.Up => new Vector3(0, 1), MoveDirection.Down => new Vector3(0, -1),
                MoveDirection.Left => new Vector3(-1, 0), MoveDirection.Right => new Vector3(1, 0), _ => Vector3.zero,
            };
            var next = FindObjectsOfType<Selectable>()
                .Where(s => s != this && s.IsInteractable() && s.navigation.mode != Navigation.Mode.None)
                .Select(s => (s, d: s.transform.position - here))
                .Where(p => p.d.x * dir.x + p.d.y * dir.y > 0)
                .OrderBy(p => p.d.magnitude).Select(p => p.s).FirstOrDefault();
            if (next) eventData.selectedObject = next.gameObject;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }
        void Press() { if (IsInteractable()) _onClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData eventData) => Press();
        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Dropdown : Selectable {
        public class OptionData {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] DropdownEvent _onValueChanged = new DropdownEvent();
        int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        public int value {
            get => _value;
            set {
                var v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == _value) return;
                _value = v;
                _onValueChanged.Invoke(_value);
            }
        }
        /// <summary>
        /// This is a string here; Unity's captionText is a Text component.
        /// </summary>
        public string captionText => options.Count > _value ? options[_value].text : "";
    }

    public class ScrollRect : UIBehaviour {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public float horizontalNormalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1;
    }

    public class LayoutElement : UIBehaviour {
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
    }
    public abstract class LayoutGroup : UIBehaviour { }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup {
        public float spacing { get; set; }
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public struct UIVertex {
        public Vector3 position;
        public Color color;
    }
    public class VertexHelper {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        public int currentVertCount => vertices.Count;
        public void AddVert(UIVertex v) => vertices.Add(v);
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void SetUIVertex(UIVertex vertex, int i) => vertices[i] = vertex;
        public UIVertex this[int i] => vertices[i];
    }
    public abstract class BaseMeshEffect : UIBehaviour {
        public abstract void ModifyMesh(VertexHelper vh);
        public Graphic graphic => GetComponent<Graphic>();
    }
}
