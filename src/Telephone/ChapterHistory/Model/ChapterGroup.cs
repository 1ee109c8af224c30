/*
 * Holds an editable, serializable list of chapters, exposes it read-only through IChapterGroup,
 * and can hand out a read-only copy.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ChapterGroup : IChapterGroup
    {
        public List<Chapter> chapterModelList = new List<Chapter>();

        public ChapterGroup(IEnumerable<Chapter> setChapterModelList = null)
        {
            // A null source keeps the default empty list, so the field is not left null.
            if (setChapterModelList == null)
            {
                return;
            }
            // ToList builds a new list, but the Chapter objects inside it are shared with the
            // caller.
            chapterModelList = setChapterModelList.ToList();
        }

        IReadOnlyList<IChapter> IChapterGroup.chapterModelList => chapterModelList;

        public ReadOnlyChapterGroup ToReadOnly()
        {
            return new ReadOnlyChapterGroup(chapterModelList);
        }
    }
}
