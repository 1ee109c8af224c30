/*
 * Keeps a private copy of a chapter list and exposes it only as an IReadOnlyList of IChapter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ReadOnlyChapterGroup : IChapterGroup
    {
        [SerializeField]
        List<Chapter> _chapterModelList = new List<Chapter>();

        public ReadOnlyChapterGroup(IEnumerable<Chapter> setChapterModelList = null)
        {
            // Null input leaves the default empty list in place.
            if (setChapterModelList == null)
            {
                return;
            }
            // The list is copied, but the Chapter objects in it are shared and can still be
            // changed.
            _chapterModelList = setChapterModelList.ToList();
        }

        public IReadOnlyList<IChapter> chapterModelList => _chapterModelList;
    }
}
