/*
 * Replaces the sibling Text's content with the current language's entry from a serialized list
 * whenever the shared language changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using System;
using System.Linq;

[RequireComponent(typeof(Text))]
public class TextLocalization : MonoBehaviour
{
	// 言語の数
	[SerializeField, TextArea(0, 10)]
	private List<string> _textList = new List<string>();

	// _textList外の場合は、基本文字
	[SerializeField, TextArea(0, 10)]
	private string _defaultText = string.Empty;

	private Text _textUI = null;

	void Start()
	{
		_textUI = GetComponent<Text>();
		if (!_textUI)
		{
			Debug.LogError("_image is not found");
		}

		ScenarioHierarchy
		.langageTypeRp
		.Subscribe(_OnChangeLangageType)
		.AddTo(this);

		// 基本の値
		_defaultText = _textList.FirstOrDefault();
	}

	private void _OnChangeLangageType(LanguageType langageType)
	{
		int index = (int)langageType;

		string text = string.Empty;
		if (index < 0 || index >= _textList.Count)
		{
			text = _defaultText;
		}
		else
		{
			text = _textList[index];
		}

		_textUI.text = text;
	}
}
