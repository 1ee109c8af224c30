/*
 * Shows the ending chapters that match a list of ranks. Assigning model enables each serialized
 * SelectableChapterView whose list index equals one of the ranks cast to int, and disables the
 * others. The class also exposes the views and their chapter models through IChapterGroup.
 */
using System.Collections.Generic;
using System.Linq;
using Telephone.ChapterHistory.Model;
using Telephone.ChapterHistory.View;
using IChapterGroup = Telephone.ChapterHistory.View.IChapterGroup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx.Async;
using UniRx;
public class EndingChapterGroupView : MonoBehaviour , IChapterGroup
{
    [SerializeField] private List<SelectableChapterView> _chapterViewList;
    private List<RankType> _model;

    public List<RankType> model
    {
        get => _model;
        set
        {
            _model = value;
            _OnSetModel();
        }
    }
    
    private CompositeDisposable _disposable { get; } = new CompositeDisposable();
    GameObject IChapterGroup.gameObject => gameObject;
    public IReadOnlyList<ISelectableChapter> chapterViewList => _chapterViewList;
    /// <summary>
    /// Builds a new list on every read and skips null view slots.
    /// </summary>
    public IReadOnlyList<Chapter> modelList => _chapterViewList.Where(chapterView=>chapterView !=null).Select(chapterView=>chapterView.model).ToList();
    private void Awake()
    {
        _disposable.AddTo(this);
    }
    
    private void Start()
    {
    }
    
    private void _OnSetModel()
    {
        _disposable.Clear();

        // A null model disables every non-null view and skips the rank matching.
        if (_model == null)
        {
            for (int i = 0; i < _chapterViewList.Count; i++)
            {
                if (_chapterViewList[i] != null) _chapterViewList[i].enabled = false;
            }

            return;
        }

        var contained = _model.Select((rank) =>
        {
            return (int)rank;
        }).ToList();



        // For example, ranks that cast to 0 and 2 with four views enable views 0 and 2 and disable
        // views 1 and 3. A rank beyond the list's length enables nothing.
        for (int i = 0; i < _chapterViewList.Count; i++)
        {
            if (_chapterViewList[i] != null) _chapterViewList[i].enabled = contained.Contains(i);
        }
    }
}
