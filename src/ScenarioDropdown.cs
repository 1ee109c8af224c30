/*
 * Fills a dropdown with the scenario file names found in a per-language folder under
 * StreamingAssets, and writes the chosen name to ScenarioHierarchy.nextScenario. A language change
 * reloads the list, and a dropdown change maps its index back into _scenarioFileNameList, so that
 * list and the options are always rebuilt together. On reload the current nextScenario stays
 * selected if it exists; otherwise the first file becomes both the selection and nextScenario.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Sigh;

using UnityEngine;
using UnityEngine.UI;

using Date = System.DateTime;
using UniRx;

/// <summary>
/// シナリオをとして選択可能なファイルを選択するドロップダウン
/// </summary>
[RequireComponent(typeof(Dropdown))]
public class ScenarioDropdown : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> 操作対象のドロップダウン </summary>
	private Dropdown _dropdown = default;

	/// <summary> シナリオファイルのファイル名リスト </summary>
	private List<string> _scenarioFileNameList = new List<string>();



	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_dropdown = GetComponent<Dropdown>();
		if (_dropdown == null)
		{
			Debug.LogError("_dropdown is not valid");
		}

		// 言語が変わったら、対応する言語のフォルダからシナリオファイル名に変更する
		ScenarioHierarchy.langageTypeRp
			.Subscribe(m =>
			{
				_LoadScenarioFileNames(m);
			})
			.AddTo(this);

		// ドロップダウンが変更されたら次シナリオを切り替える
		this._dropdown.onValueChanged.AsObservable()
			.Where(m => m < _scenarioFileNameList.Count)
			.Subscribe(m =>
			{
				// The Where filter above drops indexes past the list, such as 0 when the folder
				// was missing and the list is empty.
				ScenarioHierarchy.nextScenario = _scenarioFileNameList[m];
			})
			.AddTo(this);

		// 初期化
		_LoadScenarioFileNames(ScenarioHierarchy.langageType);
	}

	/// <summary>
	/// 指定言語でのシナリオファイル名を読み込む
	/// </summary>
	private void _LoadScenarioFileNames(LanguageType langage)
	{
		var basePath = Application.streamingAssetsPath + "/" + ScenarioHierarchy.basePath + langage;
		// Turns every separator into this system's, so the prefix removal below matches the listed
		// paths.
		basePath = basePath.ReplaceAll("/", Path.DirectorySeparatorChar.ToString());
		
		// フォルダが取得できなかったら表示せず、初期化する
		if (!Directory.Exists(basePath))
		{
			_scenarioFileNameList.Clear();
			_dropdown.options = new List<Dropdown.OptionData>();
			_dropdown.value = 0;
			return;
		}

		// Example: a top-level file basePath/intro.txt becomes "intro"; Unity .meta files are
		// dropped and subfolders are not searched.
		var txtFileList = Directory.GetFiles(basePath, "*", SearchOption.TopDirectoryOnly)
								.Where(m=> !Regex.Match(m, @".meta$").Success)
								.Select(m => m.Replace(basePath + Path.DirectorySeparatorChar, ""))
								.Select(m => m.Substring(0, m.LastIndexOf(".")));

		// ファイル名一覧を保持する
		_scenarioFileNameList = txtFileList.ToList();

		// ドロップダウンの表示内容を再構築
		_dropdown.options = _scenarioFileNameList.Select(m => new Dropdown.OptionData(m)).ToList();

		// 選択しているものが表示対象にない場合は、表示対象の先頭に初期化する
		// エラーまわりを致命的なものにしないため
		if (!_scenarioFileNameList.Contains(ScenarioHierarchy.nextScenario))
		{
			// Setting value fires onValueChanged when it differs, and the subscription then writes
			// nextScenario. The next lines cover the case where the index was already 0, so no
			// event fires.
			_dropdown.value = 0;
			if (_scenarioFileNameList.Count != 0)
			{
				ScenarioHierarchy.nextScenario = _scenarioFileNameList.First();
			}
		}
		else
		{
			_dropdown.value = _scenarioFileNameList.IndexOf(ScenarioHierarchy.nextScenario);
		}
	}
}
