/*
 * Adds two inspector-set score values to a selectable chapter view and re-exposes the component's
 * enabled flag and GameObject through IChapter.
 */
using UnityEngine;

namespace Telephone.ChapterHistory.View
{
    public class HundredCallSelectableChapterView : SelectableChapterView, ISelectableChapter, IChapter
    {
        [SerializeField]
        int _needProgressScore = 0;

        [SerializeField]
        int _needCorrectScore = 0;

        public int needProgressScore => _needProgressScore;

        public int needCorrectScore => _needCorrectScore;

        /// <summary>
        /// IChapter writes reach the MonoBehaviour enabled flag, which fires the base OnEnable or
        /// OnDisable and so dims or restores the button.
        /// </summary>
        bool IChapter.enabled
        {
            get => base.enabled;
            set => base.enabled = value;
        }

        GameObject IChapter.gameObject => base.gameObject;
    }
}
