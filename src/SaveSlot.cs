/*
 * Holds the references for one save slot: its image, button, date label and save data. The image
 * and button are exposed as read-only properties. Awake only logs an error for each reference left
 * empty, and does not stop or repair anything.
 */
using UnityEngine;
using UnityEngine.UI;

using Model;

public class SaveSlot : MonoBehaviour
{
	// =================================================
	// プロパティ
	// =================================================
	#region プロパティ
	public Button button { get { return _button; } }
	public Image image { get { return this._slotImage; } }
	#endregion プロパティ


	// =================================================
	// メンバー変数
	// =================================================
	#region メンバー変数
	/// <summary> セーブ時に画像を登録しておく用 </summary>
	[SerializeField]
	private Image _slotImage = default;

 	/// <summary> セーブを実行するためのボタン </summary>
	[SerializeField]
	private Button _button = default;

	/// <summary> セーブデータ </summary>
	[SerializeField]
	private SaveData _saveData = new SaveData();

	/// <summary> 最終セーブ日時を描画するためのラベル </summary>
	[SerializeField]
	private Text _saveDateLabel = default;
	#endregion メンバー変数


	// =================================================
	// 関数
	// =================================================
	#region 関数
	private void Awake()
	{
		if (!_slotImage)
		{
			Debug.LogError("_slotImage is not valid");
		}

		if (!_button)
		{
			Debug.LogError("_button is not valid");
		}

		if (!_saveDateLabel)
		{
			Debug.LogError("_saveDateLabel is not valid");
		}

		// Unlike the scene references, this is compared with null directly rather than through
		// Unity's object truth test.
		if (_saveData == null)
		{
			Debug.LogError("_saveData is not valid");
		}
	}

	#endregion 関数
}
