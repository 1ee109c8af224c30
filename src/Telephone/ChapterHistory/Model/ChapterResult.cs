/*
 * Extends a chapter with a publicly editable miss count, and can produce a read-only result
 * carrying the same name and count.
 */
namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ChapterResult : Chapter
    {
        public int missCount;

        public ChapterResult(string setScenarioName = "", int setMissCount = 0) : base(setScenarioName)
        {
            missCount = setMissCount;
        }

        public ReadOnlyChapterResult ToReadOnlyResult()
        {
            return new ReadOnlyChapterResult(scenarioName, missCount);
        }
    }
}
