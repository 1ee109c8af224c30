namespace Model
{
	using UnityEngine;
	using System;

	/// <summary>
	/// Saved-game record; only the date is exposed, the scenario name stays private.
	/// </summary>
	[Serializable]
	public class SaveData
	{
		public DateTime date
		{
			get => this._date;
		}

		[SerializeField]
		private DateTime _date;
		[SerializeField]
		private string _scenarioName = "";
	}
}
