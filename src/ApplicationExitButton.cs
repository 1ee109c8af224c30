/*
 * Quits the application when the Button on the same GameObject is clicked, with the click
 * subscription tied to this component's lifetime through AddTo.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Rewired;

[RequireComponent(typeof(Button))]
public class ApplicationExitButton : MonoBehaviour
{
	private Button _button = null;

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
				Application.Quit();
			}
		)
		.AddTo(this);
	}
}
