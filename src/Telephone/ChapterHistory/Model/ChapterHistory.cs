/*
 * Stores two separate serialized lists, the chapters and a list of integer miss counts. Callers
 * get them as mutable lists through the public properties and as read-only lists through
 * IChapterHistory. ToReadOnly makes an independent read-only copy of both lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ChapterHistory : IChapterHistory
    {
        System.Collections.Generic.IReadOnlyList<IChapter> IChapterHistory.chapterList { get => chapterList; }

        System.Collections.Generic.IReadOnlyList<int> IChapterHistory.missCountList { get => missCountList; }

        public List<Chapter> chapterList { get => _chapterList; }

        public List<int> missCountList { get => _missCountList; }

        [SerializeField]
        List<Chapter> _chapterList = new List<Chapter>();

        [SerializeField]
        List<int> _missCountList = new List<int>();

        /// <summary>
        /// Leaves both lists at their empty defaults.
        /// </summary>
        public ChapterHistory() { }
        /// <summary>
        /// Copies both sequences into new lists; passing null for either makes ToList throw.
        /// </summary>
        public ChapterHistory(IEnumerable<Chapter> setChapterList, IEnumerable<int> setMissCountList)
        {
            _chapterList = setChapterList.ToList();
            _missCountList = setMissCountList.ToList();
        }

        /// <summary>
        /// The read-only history copies both lists in its constructor, so later edits here do not
        /// reach it.
        /// </summary>
        public ReadOnlyChapterHistory ToReadOnly()
        {
            return new ReadOnlyChapterHistory(chapterList, missCountList);
        }
    }
}
