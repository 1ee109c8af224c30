/*
 * Shows only the child ChapterGroup whose type matches the current selection. Awake registers the
 * direct children that carry the component. SetCurrentChapterGroup activates the matching
 * GameObject and deactivates every other registered one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChapterGroupSwitcher : MonoBehaviour
{
    private List<ChapterGroup> _chapterGroups = new List<ChapterGroup>();
    private ChapterGroupType _currentChapterGroup;

    private void Awake()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            var chapterGroup = child.GetComponent<ChapterGroup>();
            if (chapterGroup)
            {
                // When two children share a type, the first one found is kept. The later one loses
                // only its ChapterGroup component, and its GameObject keeps its current active
                // state.
                if (_chapterGroups.Any(m => m.chapterGroupType == chapterGroup.chapterGroupType))
                {
                    Debug.LogError($"chaptergroup type is need unique");
                    Destroy(chapterGroup);
                }
                else
                {
                    _chapterGroups.Add(chapterGroup);
                    // _currentChapterGroup still holds the enum's default value at this point, so
                    // at startup only the group of that type is shown.
                    chapterGroup.gameObject.SetActive(chapterGroup.chapterGroupType == _currentChapterGroup);
                }
            }
        }
    }

    public void SetCurrentChapterGroup(ChapterGroupType newGroupType)
    {
        _currentChapterGroup = newGroupType;
        foreach (var chapterGroup in _chapterGroups)
        {
            chapterGroup.gameObject.SetActive(chapterGroup.chapterGroupType == _currentChapterGroup);
        }
    }
}
