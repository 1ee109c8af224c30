/*
 * Extends Chapter with a miss count kept in a private serialized field, set by the constructor and
 * exposed only through a getter; the inherited scenario name remains a public field.
 */
using UnityEngine;

namespace Telephone.ChapterHistory.Model
{
    [System.Serializable]
    public class ReadOnlyChapterResult : Chapter
    {
        [SerializeField]
        int _missCount;

        public ReadOnlyChapterResult(string setScenarioName = "", int setMissCount = 0) : base(setScenarioName)
        {
            _missCount = setMissCount;
        }

        public int missCount => _missCount;
    }
}
