using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System.Linq;

/// <summary>
/// Keeps a single persistent instance that mirrors the Steam achievement states for the enum keys.
/// </summary>
public class SteamAchievement : MonoBehaviour
{
	// =================================================
	// 型定義
	// =================================================
	#region 型定義
	/// <summary> 実績 </summary>
	[System.Serializable]
	public class Achievement
	{
		/// <summary> 実績のキー </summary>
		public string key { get { return _key; } }

		/// <summary> 解除済みかどうか </summary>
		public bool achieved { get { return _achieved; } set { _achieved = value; } }

		/// <summary> 表示名 </summary>
		public string displayName { get { return _displayName; } }

		/// <summary> 説明 </summary>
		public string description { get { return _description; } }

		/// <summary>
		/// ReadOnly only shows the values in the inspector; they are filled from Steam data.
		/// </summary>
		[SerializeField, ReadOnly]
		private string _key = string.Empty;

		[SerializeField, ReadOnly]
		private bool _achieved;

		[SerializeField, ReadOnly]
		private string _displayName = string.Empty;

		[SerializeField, ReadOnly]
		private string _description = string.Empty;

		/// <summary>
		/// Parameterless constructor used for serialization.
		/// </summary>
		public Achievement()
		{
		}

		public Achievement(string setKey, bool setAchieved = false, string displayName = "", string description = "")
		{
			_key = setKey;
			_achieved = setAchieved;
			_displayName = displayName;
			_description = description;
		}
	}

	/// <summary> 実績の種類 </summary>
	public enum AchievementType
	{
		/// <summary>
		/// Names are sent to Steam as achievement keys, so renaming a member changes the key. Their
		/// order is also the dropdown index used by AchievementTester.
		/// </summary>
		Day0_Work_S,
		Day0_Work_A,
		Day0_Work_B,
		Day0_Work_C,
		Day1_Work_S,
		Day1_Work_A,
		Day1_Work_B,
		Day1_Work_C,
		Day2_Work_S,
		Day2_Work_A,
		Day2_Work_B,
		Day2_Work_C,
		Day3_Work_S,
		Day3_Work_A,
		Day3_Work_B,
		Day3_Work_C,
		Day4_Work_S,
		Day4_Work_A,
		Day4_Work_B,
		Day4_Work_C,
		Day5_Work_S,
		Day5_Work_A,
		Day5_Work_B,
		Day5_Work_C,
		Day6_Work_S,
		Day6_Work_A,
		Day6_Work_B,
		Day6_Work_C,
		Ending_S,
		Ending_A,
		Ending_B,
		Ending_C,
		Ending_Complete,
	}
	#endregion 型定義


	// =================================================
	// プロパティ
	// =================================================
	#region プロパティ
	/// <summary> 実績一覧 </summary>
	public static IReadOnlyList<Achievement> achievementList { get { return _instance._achievementList; } }
	#endregion プロパティ


	// =================================================
	// メンバー変数
	// =================================================
	#region メンバー変数
	/// <summary> インスタンス </summary>
	private static SteamAchievement _instance;

	/// <summary> ゲームID </summary>
	private CGameID _steamGameID;

	/// <summary> 統計データを受信済みかどうか </summary>
	private bool _statsValid;

	/// <summary> 統計データを要求済みかどうか </summary>
	private bool _requestedStats;

	/// <summary>
	/// The callbacks are kept in fields so that they stay registered for this object's lifetime.
	/// </summary>
	private Callback<UserStatsReceived_t> _userStatsReceived;
	private Callback<UserStatsStored_t> _userStatsStored;
	private Callback<UserAchievementStored_t> _userAchievementStored;

	/// <summary> 実績名称リスト </summary>
	[SerializeField]
	private List<Achievement> _achievementList = new List<Achievement>();
	#endregion メンバー変数


	// =================================================
	// 関数
	// =================================================
	#region 関数
	private void Awake()
	{
		// A later duplicate removes only this component, not its GameObject.
		if (_instance != null)
		{
			Debug.Log("SteamAchievement is already instantiate");
			Destroy(this);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);

		// Without Steam, the list stays as serialized and no callbacks are registered.
		if (!SteamManager.Initialized)
		{
			return;
		}

		// Cache the GameID for use in the Callbacks
		_steamGameID = new CGameID(SteamUtils.GetAppID());

		_userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		_userStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		_userAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// The list is filled from Steam only when OnUserStatsReceived arrives.
		RequestCurrentStats();
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// 実績を解除する
	/// </summary>
	public static void UnlockAchievement(AchievementType achievementType)
	{
		// Uses the enum name as the Steam key.
		UnlockAchievement(achievementType.ToString());
	}

	/// <summary>
	/// 実績を解除する
	/// </summary>
	public static void UnlockAchievement(string key)
	{
		// The static methods use _instance, so an instance must have run Awake first.
		if (!SteamManager.Initialized)
		{
			return;
		}
		
		// Set achievement ID
		if (SteamUserStats.SetAchievement(key))
		{
			// The local flag changes only if Steam accepted the key. Nothing here calls
			// StoreStats.
			var achievement = _instance._achievementList.Find(m => m.key == key);
			if (achievement != null)
			{
				achievement.achieved = true;
			}
		}
		else
		{
			Debug.LogError("set achieve <" + key + "> is filed");
		}
	}
	
	/// <summary>
	/// アチーブメントを初期化する
	/// </summary>
	public static void RequestCurrentStats()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		// Request user's stats
		var success = SteamUserStats.RequestCurrentStats();
		// Records whether the request was sent, not whether data came back.
		_instance._requestedStats = success;
	}

	public static void ClearAchevement(AchievementType achievementType)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// The local entry is reset even if Steam reports failure.
		SteamUserStats.ClearAchievement(achievementType.ToString());
		var achievement = _instance._achievementList.Find(m => m.key == achievementType.ToString());
		if (achievement == null)
		{
			return;
		}

		achievement.achieved = false;
	}

	public static void ClearAllAchevement()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		// Clears every key defined in the enum, including ones not present in the local list.
		var nameList = System.Enum.GetNames(typeof(AchievementType));
		foreach (var item in nameList)
		{
			SteamUserStats.ClearAchievement(item);
		}
		foreach (var item in _instance._achievementList)
		{
			item.achieved = false;
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored( UserStatsStored_t pCallback )
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ( (ulong)_steamGameID == pCallback.m_nGameID )
		{
			// The callback is ignored unless it is for this game.
			if ( EResult.k_EResultOK == pCallback.m_eResult )
			{
				Debug.Log( "StoreStats - success" );
			}
			else if ( EResult.k_EResultInvalidParam == pCallback.m_eResult )
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log( "StoreStats - some failed to validate" );
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// A success callback is built here so that OnUserStatsReceived reloads the values
				// Steam reverted.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)_steamGameID;
				OnUserStatsReceived( callback );
			}
			else
			{
				Debug.Log( "StoreStats - failed, " + pCallback.m_eResult );
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived( UserStatsReceived_t pCallback )
	{
		if (!SteamManager.Initialized)
		{
			return;
		}

		// we may get callbacks for other games' stats arriving, ignore them
		if ( (ulong)_steamGameID == pCallback.m_nGameID )
		{
			if ( EResult.k_EResultOK == pCallback.m_eResult )
			{
				Debug.Log( "Received stats and achievements from Steam\n" );

				_statsValid = true;
				var achievementTypeNamesList = System.Enum.GetNames(typeof(AchievementType));

				// load achievements
				_achievementList = new List<Achievement>();
				foreach ( var achievement in achievementTypeNamesList )
				{
					bool ret = SteamUserStats.GetAchievement( achievement, out bool unlocked );
					if ( ret )
					{
						var achievementName = SteamUserStats.GetAchievementDisplayAttribute(achievement, "name");
						var achievementDesc = SteamUserStats.GetAchievementDisplayAttribute(achievement, "desc");
						var achievementClass = new Achievement(achievement, unlocked, achievementName, achievementDesc);
						_achievementList.Add(achievementClass);
					}
					else
					{
						Debug.LogWarning( "SteamUserStats.GetAchievement failed for Achievement " + achievement + "\nIs it registered in the Steam Partner site?" );
					}
				}
			}
			else
			{
				Debug.Log( "RequestStats - failed, " + pCallback.m_eResult );
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored( UserAchievementStored_t pCallback )
	{
		// We may get callbacks for other games' stats arriving, ignore them
		if ( (ulong)_steamGameID == pCallback.m_nGameID )
		{
			if ( 0 == pCallback.m_nMaxProgress )
			{
				Debug.Log( "Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!" );
			}
			else
			{
				Debug.Log( "Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")" );
			}
		}
	}
	#endregion 関数
}
