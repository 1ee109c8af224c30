using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AdvLogTracker : MonoBehaviour
{
    [SerializeField]
    AdvLogElement _logPrefab;

    [SerializeField]
    ScrollRect _scrollrect;
    public ScrollRect scrollrect
    {
        get { return _scrollrect; }
    }


    List<AdvLogElement> _logElementList = new List<AdvLogElement>();
    public IReadOnlyList<AdvLogElement> logElementList
    {
        get { return _logElementList; }
    }

    private void Awake()
    {
        if (!_logPrefab)
        {
            Debug.LogError($"{nameof(_logPrefab)} is not valid");
        }
        if (!_scrollrect)
        {
            Debug.LogError($"{nameof(_scrollrect)} is not valid");
        }
    }

    private void Start()
    {
        // Entries already under this object are appended after entries added before Start; those
        // added before Start are children too, and are kept once.
        _logElementList = _logElementList.Concat(GetComponentsInChildren<AdvLogElement>()).Distinct().ToList();
    }


    public void AddLog(string text)
    {
        // Each entry is parented to this object, so it appears at the bottom of the layout.
        var newLog = Instantiate(_logPrefab, transform);

        // Setting text writes straight to the Text component, so the prefab must have it assigned.
        newLog.text = text;
        _logElementList.Add(newLog);
    }

}
