/*
 * Shows one chapter view for a single result. Setting the model enables only the view whose list
 * index equals the model's rank value and disables the rest, while clearing it to null disables
 * all of them. It also exposes the views, and the models of the non-null views, read-only.
 */
using Telephone.ChapterHistory.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telephone.ChapterHistory.View
{
    // ちょっと例外的なChapterGroup
    public class ResultChapterGroupView : MonoBehaviour, IChapterGroup
    {
        // ランク別に用意しておいたChapterView（rankTypeの順）
        [SerializeField]
        List<SelectableResultChapterView> _chapterViewList = null;

        TelephoneProjectResutSaveModel _model = null;
        /// <summary>
        /// Every assignment reruns _OnSetModel, even when the same model is assigned again.
        /// </summary>
        public TelephoneProjectResutSaveModel model
        {
            get => _model;
            set
            {
                _model = value;
                _OnSetModel();
            }
        }

        public IReadOnlyList<ISelectableChapter> chapterViewList => _chapterViewList;

        /// <summary>
        /// Skips null slots and builds a new list on every read.
        /// </summary>
        public IReadOnlyList<Model.Chapter> modelList => _chapterViewList.Where(chapterView => chapterView != null).Select(chapterView => chapterView.model).ToList();

        GameObject IChapterGroup.gameObject => base.gameObject;

        private void Awake()
        {
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        private void _OnSetModel()
        {
            if (_model == null)
            {
                // With no model, every view is disabled and so dims through its own OnDisable.
                for (int i = 0; i < _chapterViewList.Count; i++)
                {
                    _chapterViewList[i].enabled = false;
                }
                return;
            }
            for (int i = 0; i < _chapterViewList.Count; i++)
            {
                // For example, rank B has value 2, so only index 2 is enabled; with fewer than
                // three views, none would be enabled for B.
                _chapterViewList[i].enabled = i == (int)_model.rankType;
            }
        }
    }
}
