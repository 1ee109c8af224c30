/*
 * Drives a debug dropdown of achievements. Each option shows a filled or hollow circle and the
 * achievement key, and the public methods unlock the selected achievement, clear it, or clear all
 * of them through the static SteamAchievement calls. Every action then rebuilds the options from
 * SteamAchievement.achievementList, so the circles follow the local achieved flags. A selection is
 * turned into an AchievementType by its position in the enum, so option i is taken to be the i-th
 * enum value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;
using UnityEngine.UI;
using Sigh;

/// <summary>
/// 実績を確認する用のテスター
/// </summary>
public class AchievementTester : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> 実績を操作する用のドロップダウン </summary>
	[SerializeField]
	private Dropdown _achievementDropdown = default;

	

	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		if (!_achievementDropdown)
		{
			Debug.LogError("_achievementDropdown is not found");
		}

		_RefreshDropdownItems();
	}

	/// <summary>
	/// 保存されているアチーブメントを全て初期化する
	/// </summary>
	public void ClearAllAchevementCurrentAchievement()
	{
		// 全ての実績を削除する
		SteamAchievement.ClearAllAchevement();

		// ドロップダウンの表示項目を更新する
		_RefreshDropdownItems();
	}

	/// <summary>
	/// 現在選択している、アチーブメントのみを初期化する
	/// </summary>
	public void ClearAchevementCurrentAchievement()
	{
		var currentAchievement = GetCurrentAchievementy();

		// 選択している項目だけ削除する
		SteamAchievement.ClearAchevement(currentAchievement);

		// ドロップダウンの表示項目を更新する
		_RefreshDropdownItems();
	}

	// 選択している実績を解除する
	public void UnlockCurrentAchievement()
	{
		var currentAchievement = GetCurrentAchievementy();

		// When Steam is not initialized this returns without change, but the list below is still
		// rebuilt.
		SteamAchievement.UnlockAchievement(currentAchievement);

		// ドロップダウンの表示項目を更新する
		_RefreshDropdownItems();
	}

	/// <summary>
	/// Example: dropdown index 5 yields the sixth enum value, Day1_Work_A.
	/// </summary>
	public SteamAchievement.AchievementType GetCurrentAchievementy()
	{
		// 列挙体にかぶせる用オブジェクト
		var enumArray = Enum.GetValues(typeof(SteamAchievement.AchievementType));

		// 操作する実績の取得
		var current = _achievementDropdown.value;

		// ドロップダウンの操作に問題がなくても、誤ってインデックスを超える場合がある。
		// 安全に倒すため、エラーを表示する
		if (current >= enumArray.Length)
		{
			Debug.LogError("current<" + current + "> is out of range");
		}
		
		// ドロップダウン上の選択から、実績の取得
		return (SteamAchievement.AchievementType)enumArray.GetValue(current);
	}

	/// <summary>
	/// ドロップダウンの表示項目を更新する
	/// </summary>
	private void _RefreshDropdownItems()
	{
		// Kept so the same index stays selected after the option list is replaced below.
		var preValue = _achievementDropdown.value;

		var achievementNameList = new List<string>();
		foreach (var item in SteamAchievement.achievementList)
		{
			var stamp = string.Empty;
			// Example: an unlocked entry keyed Day0_Work_S shows as "● Day0_Work_S", and a locked
			// one gets "○" instead.
			if (item.achieved)
			{
				stamp = "●";
			}
			else
			{
				stamp = "○";
			}

			var name = stamp + " " + item.key;
			achievementNameList.Add(name);
		}

		// ビューの更新を反映する
		_achievementDropdown.options = achievementNameList.Select(item=> new Dropdown.OptionData(item)).ToList();
		_achievementDropdown.value = preValue;
	}
}
