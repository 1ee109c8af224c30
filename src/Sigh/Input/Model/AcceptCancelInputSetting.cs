/*
 * Holds, as an editor-created asset, the two button names that a selectable area polls from the
 * input player for accept and cancel.
 */
namespace Sigh.Input.Model
{
	using UnityEngine;


	[CreateAssetMenu(fileName = "AcceptCancelInputSetting", menuName = "Sigh/Input/AcceptCancelInputSetting")]
	public class AcceptCancelInputSetting : ScriptableObject
	{
		public string acceptKey
		{
			get => this._acceptKey;
		}

		public string cancelKey
		{
			get => this._cancelKey;
		}

		[SerializeField]
		private string _acceptKey = string.Empty;
		[SerializeField]
		private string _cancelKey = string.Empty;
	}
}
