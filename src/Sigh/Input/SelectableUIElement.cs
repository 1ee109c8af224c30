/*
 * Component on each list entry, whose only visual state is a selector image. Awake hides the
 * image, and OnSelect shows or hides it as the owning area moves its selection.
 */
namespace Sigh.Input
{
	using UnityEngine;
	using UnityEngine.UI;

	using Sigh.Input.Model;

	public class SelectableUIElement : MonoBehaviour
	{
		public SelectableUIModel selectableUIModel
		{
			get => this._selectableUIModel;
		}
		
		private void Awake()
		{
			// The image is optional; without it the element can still be selected and invoked.
			if (this._selectorImage)
			{
				this._selectorImage.enabled = false;
			}
		}

		public void OnSelect(bool isSelect)
		{
			if (!this._selectorImage)
			{
				return;
			}
			this._selectorImage.enabled = isSelect;
		}

		[SerializeField]
		private SelectableUIModel _selectableUIModel = new SelectableUIModel();
		[SerializeField]
		private Image _selectorImage = null;
	}
}
