/*
 * Sets the game language to this button's serialized language on click, stores it in the save
 * model and saves it. The label is shown bold while that language is current. Because each button
 * follows the shared language property, every such button updates when any one of them is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Rewired;

[RequireComponent(typeof(SighUIButton))]
public class LanguageSelectButton : MonoBehaviour
{
	[SerializeField]
	private Text _label = null;

	[SerializeField]
	private LanguageType _languageType;

	private Button _button = null;

	// セーブを行うか
	private bool _isLangageChanged = false;

	private void Awake()
	{
		_button = GetComponent<Button>();
		if (!_button)
		{
			Debug.LogError("_button is not valid");
		}

		_button
		.onClick
		.AsObservable()
		.Subscribe(
			_ => 
			{
				_SetLanguage();
			}
		)
		.AddTo(this);

		ScenarioHierarchy
		.langageTypeRp
		.Subscribe(_OnChangeLanguage)
		.AddTo(this);

		_SetTextBold(ScenarioHierarchy.langageType == _languageType);
	}

	private void OnDestroy()
	{
		// A further save runs at teardown only if this button changed the language at least once.
		if (!_isLangageChanged)
		{
			return;
		}

		SaveManager.Save();
	}

	private void _SetTextBold(bool isBold)
	{
		if (!_label)
		{
			return;
		}

		if (isBold)
		{
			_label.fontStyle = FontStyle.Bold;
		}
		else
		{
			_label.fontStyle = FontStyle.Normal;
		}
	}

	private void _SetLanguage()
	{
		ScenarioHierarchy.langageType = _languageType;
		SaveInspector.model.language = ScenarioHierarchy.langageType;
		SaveInspector.Save();
		_isLangageChanged = true;
	}

	private void _OnChangeLanguage(LanguageType languageType)
	{
		_SetTextBold(languageType == _languageType);
	}
}
