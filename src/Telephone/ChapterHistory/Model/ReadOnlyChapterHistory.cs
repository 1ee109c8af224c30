/*
 * Holds private copies of a chapter list and a miss-count list, and exposes both read-only,
 * directly and through IChapterHistory. Chapters are handed out as fresh ReadOnlyChapter objects,
 * so callers never receive the stored Chapter instances.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ReadOnlyChapterHistory : IChapterHistory
    {
        System.Collections.Generic.IReadOnlyList<IChapter> IChapterHistory.chapterList { get => chapterList; }

        System.Collections.Generic.IReadOnlyList<int> IChapterHistory.missCountList { get => missCountList; }

        public IReadOnlyList<ReadOnlyChapter> chapterList
        {
            // Builds a new list of new ReadOnlyChapter objects on every read, so each access
            // allocates and costs time in proportion to the number of chapters.
            get => _chapterList.Select(m => m.ToReadOnly()).ToList();
        }

        public IReadOnlyList<int> missCountList
        {
            // Returns the stored list itself under a read-only type, with no copy made.
            get => _missCountList;
        }

        [SerializeField]
        List<Chapter> _chapterList = new List<Chapter>();

        [SerializeField]
        List<int> _missCountList = new List<int>();

        public ReadOnlyChapterHistory() { }
        /// <summary>
        /// ToList copies both sequences, so later changes to the caller's collections are not seen;
        /// null arguments throw.
        /// </summary>
        public ReadOnlyChapterHistory(IEnumerable<Chapter> setChapterList, IEnumerable<int> setMissCountList)
        {
            _chapterList = setChapterList.ToList();
            _missCountList = setMissCountList.ToList();
        }
    }
}
