/*
 * Gathers the SaveSlot components under a configured parent into a list when it wakes; Update has
 * no body.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

/// <summary>
/// ゲーム進捗のセーブを行う用のウィンドウの実装
/// </summary>
public class SaveWindow : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> 管理する対象のUIの親要素 </summary>
	[SerializeField]
	private Transform _saveSlotParent = default;

	/// <summary>
	/// Filled in Awake by GetComponentsInChildren, which also checks the parent itself, skips
	/// inactive objects by default and keeps hierarchy order.
	/// </summary>
	private List<SaveSlot> _saveSlotList = default;


	// =================================================
	// 関数
	// =================================================
	private void Awake()
	{
		if (!_saveSlotParent)
		{
			Debug.LogError("_saveSlotParent is not valid");
		}

		// 配列操作しやすいようにリスト化
		_saveSlotList = _saveSlotParent.GetComponentsInChildren<SaveSlot>().ToList();
	}

	private void Update()
	{
	}
}
