using UnityEngine;
using UnityEngine.UI;
 
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Graphic))]
public class OnChangeEnableColor : MonoBehaviour
{
	/// <summary> 監視対象 </summary>
	[SerializeField]
	private Behaviour _target = default;

	/// <summary> 有効化時の色 </summary>
	[SerializeField]
	private Color _enableColor = default;

	/// <summary> 無効化時の色 </summary>
	[SerializeField]
	private Color _disableColor = default;

	/// <summary> UI </summary>
	private Graphic _graphic = default;



	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 有効化した瞬間に呼ばれる
	/// </summary>
	private void Awake()
	{
		_graphic = GetComponent<Graphic>();
		if (!_graphic)
		{
			Debug.LogError("_graphic is not valid");
		}

		// Colour follows the target's own enable and disable events; the subscriptions end when
		// this component is destroyed.
		_target.OnEnableAsObservable().Subscribe(_ => 
		{ 
			_graphic.color = _enableColor; 
		}).AddTo(this);

		_target.OnDisableAsObservable().Subscribe(_ =>
		{
			_graphic.color = _disableColor;
		}).AddTo(this);

		// Sets the starting colour now, since no enable event fires for a target that is already
		// active.
		_graphic.color = _target.enabled ? _enableColor : _disableColor;
	}
}
