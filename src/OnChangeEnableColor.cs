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

		// Colour follows whether the target itself is active and enabled, checked each frame; the
		// subscription ends when this component is destroyed.
		_target.ObserveEveryValueChanged(target => target.isActiveAndEnabled).Subscribe(isEnabled =>
		{
			_graphic.color = isEnabled ? _enableColor : _disableColor;
		}).AddTo(this);

		// Sets the starting colour now, since no enable event fires for a target that is already
		// active.
		_graphic.color = _target.enabled ? _enableColor : _disableColor;
	}
}
