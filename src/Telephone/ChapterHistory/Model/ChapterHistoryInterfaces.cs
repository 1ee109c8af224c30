/*
 * Read-only model contracts: a history exposing chapter and miss-count lists, a group of chapters,
 * and a chapter's scenario name.
 */
using System.Collections.Generic;

namespace Telephone.ChapterHistory.Model {
    public interface IChapterHistory {
        IReadOnlyList<IChapter> chapterList { get; }
        IReadOnlyList<int> missCountList { get; }
    }
    
    public interface IChapterGroup {
        IReadOnlyList<IChapter> chapterModelList { get; }
    }

    public interface IChapter {
        string scenarioName { get; }
    }
}
