/*
 * Applies a per-language spacing to the sibling layout group whenever the shared language changes,
 * reading the list at the language enum's integer value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;
using System.Linq;

[RequireComponent(typeof(HorizontalOrVerticalLayoutGroup))]
public class LayoutSpacingLocalization : MonoBehaviour
{
	// 言語の数
	[SerializeField]
	private List<float> _spaceList = new List<float>();

	// spaceList外の場合は、基本文字
	[SerializeField]
	private float _defaultSpace = 0;

	private HorizontalOrVerticalLayoutGroup _layoutGroup = null;

	void Start()
	{
		_layoutGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();
		if (!_layoutGroup)
		{
			Debug.LogError("_layoutGroup is not found");
		}

		// 基本の値, set before the first language is applied
		_defaultSpace = _spaceList.FirstOrDefault();

		ScenarioHierarchy
		.langageTypeRp
		.Subscribe(_OnChangeLangageType)
		.AddTo(this);
	}

	private void _OnChangeLangageType(LanguageType langageType)
	{
		int index = (int)langageType;

		float space = 0;
		// A value outside the list, for example index 3 with three entries, uses the default,
		// which Start set to the first entry or to 0 for an empty list.
		if (index < 0 || index >= _spaceList.Count)
		{
			space = _defaultSpace;
		}
		else
		{
			space = _spaceList[index];
		}

		_layoutGroup.spacing = space;
	}
}
