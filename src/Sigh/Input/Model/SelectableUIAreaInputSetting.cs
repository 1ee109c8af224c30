/*
 * Groups the direction key asset and the accept/cancel key asset that one VerticalSelectableUIArea
 * reads in Awake. Both must be assigned, because the area reads their keys without a null check.
 */
namespace Sigh.Input.Model
{
	using UnityEngine;

	[CreateAssetMenu(fileName = "SelectableUIAreaInputSetting", menuName = "Sigh/Input/SelectableUIAreaInputSetting")]
	public class SelectableUIAreaInputSetting : ScriptableObject
	{
		public FourDirectionSetting fourDirectionInputSetting
		{
			get => this._fourDirectionInputSetting;
		}

		public AcceptCancelInputSetting acceptCancelInputSetting
		{
			get => this._acceptCancelInputSetting;
		}

		[SerializeField]
		private FourDirectionSetting _fourDirectionInputSetting = null;
		[SerializeField]
		private AcceptCancelInputSetting _acceptCancelInputSetting = null;
	}
}
