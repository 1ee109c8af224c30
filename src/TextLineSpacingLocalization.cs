/*
 * Sets the sibling Text's line spacing from a per-language list each time the shared language
 * changes, indexed by the language enum's integer value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;
using System.Linq;

[RequireComponent(typeof(Text))]
public class TextLineSpacingLocalization : MonoBehaviour
{
	// 言語の数
	[SerializeField]
	private List<float> _lineSpacingList = new List<float>();

	// _lineSpacingList外の場合は、基本文字
	[SerializeField]
	private float _defaultLineSpacing = 0;

	private Text _textUI = null;

	void Start()
	{
		_textUI = GetComponent<Text>();
		if (!_textUI)
		{
			Debug.LogError("_image is not found");
		}

		// 基本の値, set before the first language is applied
		_defaultLineSpacing = _lineSpacingList.FirstOrDefault();

		ScenarioHierarchy
		.langageTypeRp
		.Subscribe(_OnChangeLangageType)
		.AddTo(this);
	}

	private void _OnChangeLangageType(LanguageType langageType)
	{
		int index = (int)langageType;

		float spacing = 0;
		// A negative value or an index equal to or past the count uses the default, which Start
		// set to the first entry, or to 0 when the list is empty.
		if (index < 0 || index >= _lineSpacingList.Count)
		{
			spacing = _defaultLineSpacing;
		}
		else
		{
			spacing = _lineSpacingList[index];
		}

		_textUI.lineSpacing = spacing;
	}
}
