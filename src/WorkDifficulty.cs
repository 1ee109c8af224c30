using UnityEngine;
using Sigh;

/// <summary>
/// １つの仕事の難しさを表現する
/// </summary>
[System.Serializable]
public class WorkDifficulty
{
	// =================================================
	// プロパティ
	// =================================================
	/// <summary> この仕事は何日目か </summary>
	public int dayIndex { get { return _dayIndex; } set { _dayIndex = value; } }

	/// <summary> 内部での処理判定とは別に、プレイヤーが考えて良い、電話の最大受信数 </summary>
	public int maxCallCount { get { return _maxCallCount; } set { _maxCallCount = value; } }

	/// <summary> 残業を始めるタイミング </summary>
	public float overTime { get { return _overTime; } set { _overTime = value; } }

	/// <summary> 次の電話を鳴らすまでの時間 </summary>
	public MinMaxFloat viewWaitRange { get { return _viewWaitRange; } }


	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> この仕事は何日目か </summary>
	[SerializeField]
	private int _dayIndex = 0;

	/// <summary> 内部での処理判定とは別に、プレイヤーが考えて良い、電話の最大受信数 </summary>
	[SerializeField]
	private int _maxCallCount = 0;

	/// <summary> 次の電話を鳴らすまでの時間 </summary>
	[SerializeField]
	private MinMaxFloat _viewWaitRange = new MinMaxFloat();

	/// <summary> 残業を始めるタイミング </summary>
	[SerializeField]
	private float _overTime = 0f;
}
