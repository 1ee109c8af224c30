/*
 * Keeps a scenario name in a private serialized field that code sets only through the constructor
 * and reads only through a getter.
 */
using UnityEngine;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ReadOnlyChapter : IChapter
    {
        [SerializeField]
        string _scenarioName;

        public ReadOnlyChapter(string setScenarioName = "")
        {
            _scenarioName = setScenarioName;
        }

        public string scenarioName => _scenarioName;
    }
}
