/*
 * Pairs an optional Button with an extra UnityEvent, so one Invoke fires the button's click
 * listeners first and the extra event second.
 */
namespace Sigh.Input.Model
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;

	using System;

	[Serializable]
	public class InvokeTargetModel
	{
		public Button button
		{
			get => this._button;
		}

		public UnityEvent additionalInvokeEvent
		{
			get => this._additionalInvokeEvent;
		}

		public void Invoke()
		{
			// A missing button is skipped, so the extra event alone can serve as the action.
			if(this._button != null)
			{
				this.button.onClick.Invoke();
			}
			this._additionalInvokeEvent.Invoke();
		}

		[SerializeField]
		private Button _button = null;
		[SerializeField]
		private UnityEvent _additionalInvokeEvent = null;
	}
}
