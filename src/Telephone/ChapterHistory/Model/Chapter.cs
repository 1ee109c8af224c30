/*
 * Holds a serializable, publicly editable scenario name and exposes it through IChapter. It can
 * also produce a separate read-only chapter carrying the same name.
 */
using UnityEngine;
namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class Chapter : IChapter
    {
        public string scenarioName = string.Empty;

        public Chapter(string setScenarioName = "")
        {
            scenarioName = setScenarioName;
        }

        string IChapter.scenarioName => scenarioName;

        public ReadOnlyChapter ToReadOnly()
        {
            return new ReadOnlyChapter(scenarioName);
        }
    }
}
