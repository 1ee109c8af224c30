/*
 * Displays remaining lives as a row of LifeIconItem children found at Start. The life count starts
 * equal to the number of icons. Setting currentLife clamps the value to between 0 and the icon
 * count, then enables the first N icons and disables the rest.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class LifeUIControl : MonoBehaviour
{
    [SerializeField]
    private Transform _lifeIconParent;

    private List<LifeIconItem> _lifeIconList = new List<LifeIconItem>();

    /// <summary>
    /// Stays 0 until Start has counted the icons.
    /// </summary>
    private int _currentLife = 0;

    public int currentLife
    {
        get => _currentLife;
        // The getter returns the clamped value, which may differ from the value assigned.
        set => _InternalSetCurrentLife(value);
    }

    private void Awake()
    {
    }

    private void Start()
    {
        if (_lifeIconParent == null)
        {
            _lifeIconParent = transform;
        }

        for (int i = 0; i < _lifeIconParent.childCount; i++)
        {
            // Children without a LifeIconItem are skipped, so the icon count can be smaller than
            // childCount.
            LifeIconItem item = _lifeIconParent.GetChild(i).GetComponent<LifeIconItem>();
            if (item)
            {
                _lifeIconList.Add(item);
            }
        }

        // Icons are not touched here; they keep whatever enabled state they already have.
        _currentLife = _lifeIconList.Count;
    }

    private void _InternalSetCurrentLife(int to)
    {
        // With 3 icons, setting 5 gives 3 and setting -1 gives 0. Setting 2 enables icons 0 and 1
        // and disables icon 2.
        _currentLife = Mathf.Clamp(to, 0, _lifeIconList.Count);

        for (int i = 0; i < _lifeIconList.Count; i++)
        {
            _lifeIconList[i].enabled = i < _currentLife;
        }
    }
}
