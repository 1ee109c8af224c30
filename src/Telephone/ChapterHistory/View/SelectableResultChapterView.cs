/*
 * Applies the same enabled-to-button-and-overlay rule as SelectableChapterView to a ChapterResult
 * model, but as its own MonoBehaviour with private, non-virtual lifecycle methods.
 * ResultChapterGroupView toggles its enabled flag so that only the view for the current rank is
 * usable. As in the other view, every lifecycle method returns early when no overlay is set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Telephone.ChapterHistory.Model;

namespace Telephone.ChapterHistory.View
{
    [RequireComponent(typeof(SighUIButton))]
    public class SelectableResultChapterView : MonoBehaviour, ISelectableChapter, IChapter
    {
        [SerializeField]
        ChapterResult _model = new ChapterResult();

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

        /// <summary>
        /// IChapter sees the result as a plain Chapter, while the public model property keeps the
        /// ChapterResult type and its miss count.
        /// </summary>
        Model.Chapter IChapter.model => _model;

        public ChapterResult model => _model;

        bool IChapter.enabled
        {
            get => base.enabled;
            set => base.enabled = value;
        }

        GameObject IChapter.gameObject => base.gameObject;

        private void Awake()
        {
            // Always fetched from this GameObject, replacing any inspector value.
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

            if (!_disableLayer)
            {
                return;
            }

            // Awake sets only button.enabled, not interactable, unlike OnEnable, OnDisable and
            // OnValidate.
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
        /// Fires when ResultChapterGroupView enables this view for the matching rank, making its
        /// button usable again.
        /// </summary>
        private void OnEnable()
        {
            if (!_disableLayer)
            {
                return;
            }

            _button.enabled = true;
            _button.interactable = true;
            _disableLayer.color = new Color(0, 0, 0, 0);
        }

        private void OnDisable()
        {
            if (!_disableLayer)
            {
                return;
            }

            // Both the button component and its interactable flag are turned off, so views for
            // other ranks dim and ignore input.
            _button.enabled = false;
            _button.interactable = false;
            _disableLayer.color = _disableColor;
        }

        private void OnValidate()
        {
            // In the editor, mirrors the enabled checkbox onto the button and overlay.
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
