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
			get => new DateTime(this._date);
		}

		/// <summary> Ticks, since the engine's serializer does not store a DateTime. </summary>
		[SerializeField]
		private long _date;
		[SerializeField]
		private string _scenarioName = "";
	}
}
