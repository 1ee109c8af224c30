/*
 * Wraps a chapter model in a button whose usability follows this component's enabled flag. While
 * enabled, the button is on and the disable overlay is transparent; while disabled, the button is
 * off and the overlay takes the inspector color. Awake, OnEnable, OnDisable and OnValidate each
 * apply this, and each returns early when no overlay is assigned. The lifecycle methods are
 * protected virtual, so subclasses such as the hundred-call view inherit them.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Telephone.ChapterHistory.Model;

namespace Telephone.ChapterHistory.View
{
    [RequireComponent(typeof(SighUIButton))]
    public class SelectableChapterView : MonoBehaviour, ISelectableChapter, IChapter
    {
        /// <summary>
        /// Starts as a Chapter with an empty scenario name.
        /// </summary>
        [SerializeField]
        Model.Chapter _chapterModel = new Model.Chapter();

        [SerializeField]
        Text _textUI = null;

        [SerializeField]
        SighUIButton _button = null;

        [SerializeField]
        Image _disableLayer = null;

        /// <summary>
        /// Overlay color while disabled; an unset Color is transparent black.
        /// </summary>
        [SerializeField]
        Color _disableColor;

        public SighUIButton button => _button;

        public UnityEngine.UI.Image image => _button.image;

        public UnityEngine.UI.Text textUI => _textUI;

        public Model.Chapter model => _chapterModel;

        /// <summary>
        /// Taken from the button's target image, not from this component's own transform.
        /// </summary>
        public RectTransform rectTransform => image.rectTransform;

        bool IChapter.enabled
        {
            get => base.enabled;
            set => base.enabled = value;
        }

        GameObject IChapter.gameObject => base.gameObject;

        protected virtual void Awake()
        {
            // Always fetched from this GameObject, replacing any inspector value; RequireComponent
            // makes sure one exists.
            _button = GetComponent<SighUIButton>();
            if (!_button)
            {
                _button = GetComponent<SighUIButton>();
                if (!_button)
                {
                    Debug.LogError($"_button is not found");
                }
            }
            if (!_textUI)
            {
                Debug.LogError($"_textUI is not found");
            }

            // Without an overlay, none of these methods touch the button, so toggling enabled
            // changes nothing visible.
            if (!_disableLayer)
            {
                return;
            }

            // Awake sets only button.enabled, leaving interactable as it was, unlike the other
            // three methods.
            if (enabled)
            {
                _button.enabled = true;
                // Alpha 0 makes the overlay fully transparent.
                _disableLayer.color = new Color(0, 0, 0, 0);
            }
            else
            {
                _button.enabled = false;
                _disableLayer.color = _disableColor;
            }
        }

        /// <summary>
        /// Runs on first activation and on every re-enable, for example when IChapter.enabled is
        /// set to true.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (!_disableLayer)
            {
                return;
            }

            _button.enabled = true;
            _button.interactable = true;
            _disableLayer.color = new Color(0, 0, 0, 0);
        }

        protected virtual void OnDisable()
        {
            if (!_disableLayer)
            {
                return;
            }

            // Both the button component and its interactable flag are turned off, so the chapter
            // dims and takes no input.
            _button.enabled = false;
            _button.interactable = false;
            _disableLayer.color = _disableColor;
        }

        protected virtual void OnValidate()
        {
            // In the editor, mirrors the enabled checkbox onto the button and overlay, so the
            // scene shows the state outside play mode.
            if (!_disableLayer)
            {
                return;
            }

            if (enabled)
            {
                _button.enabled = true;
                _button.interactable = true;
                _disableLayer.color = new Color(0, 0, 0, 0);
            }
            else
            {
                _button.enabled = false;
                _button.interactable = false;
                _disableLayer.color = _disableColor;
            }
        }
    }
}
