/*
 * Defines what accepting an element does: run its invoke target, then optionally hand focus to
 * another area.
 */
namespace Sigh.Input.Model
{
	using UnityEngine;

	using System;

	[Serializable]
	public class SelectableUIModel
	{
		public InvokeTargetModel invokeTarget
		{
			get => this._invokeTarget;
		}

		public void Select(VerticalSelectableUIArea selector)
		{
			// The action runs before any focus change; with no area assigned, focus stays where it
			// is.
			this._invokeTarget.Invoke();
			if(this._selectableUIArea == null)
			{
				return;
			}
			this._selectableUIArea.Focus(selector);
		}

		[SerializeField]
		private InvokeTargetModel _invokeTarget = new InvokeTargetModel();
		[SerializeField]
		private VerticalSelectableUIArea _selectableUIArea = null;
	}
}
