using DG.Tweening;
using Sigh;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog asking yes or no. Open pops it in; Close pops it out and destroys it.
/// </summary>
public class YesNoDialog : MonoBehaviour, IAnimationUI
{
	[SerializeField]
	private Button _agreeButton = null;
	[SerializeField]
	private Button _cancelButton = null;
	[SerializeField]
	private float _duration = 0.2f;

	public Button agreeButton { get => _agreeButton; }
	public Button cancelButton { get => _cancelButton; }

	public async UniTask Open()
	{
		transform.localScale = new Vector3(1, 0, 1);
		await transform.DOScaleY(1, _duration).SetEase(Ease.OutBack).AddTo(this).ToAsync();
	}

	public async UniTask Close()
	{
		await transform.DOScaleY(0, _duration).SetEase(Ease.InBack).AddTo(this).ToAsync();
		Destroy(gameObject);
	}
}
