/*
 * Asset holding one button name per direction. The selectable area loops over every
 * FourDirectionInputType value and asks GetKey for each, so every enum member needs a case here.
 */
namespace Sigh.Input.Model
{
	using UnityEngine;

	using System;

	[CreateAssetMenu(fileName = "FourDirectionSetting", menuName = "Sigh/Input/FourDirectionSetting")]
	public class FourDirectionSetting : ScriptableObject
	{
		public string upKey
		{
			get => this._upKey;
		}

		public string leftKey
		{
			get => this._leftKey;
		}

		public string downKey
		{
			get => this._downKey;
		}

		public string rightKey
		{
			get => this._rightKey;
		}

		public string GetKey(FourDirectionInputType inputType)
		{
			switch (inputType)
			{
				case FourDirectionInputType.Up:
					return this._upKey;

				case FourDirectionInputType.Left:
					return this._leftKey;

				case FourDirectionInputType.Down:
					return this._downKey;

				case FourDirectionInputType.Right:
					return this._rightKey;
			}
			// Reached for any value outside the four cases, such as a cast integer; the exception
			// propagates out of the area's Awake subscription loop.
			throw new ArgumentException($"inputType is not valid");
		}

		[SerializeField]
		private string _upKey = string.Empty;
		[SerializeField]
		private string _leftKey = string.Empty;
		[SerializeField]
		private string _downKey = string.Empty;
		[SerializeField]
		private string _rightKey = string.Empty;
	}
}
