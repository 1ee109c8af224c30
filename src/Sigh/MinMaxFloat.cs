using System;
using UnityEngine;

namespace Sigh
{
	/// <summary>
	/// A range of seconds or values, set in the inspector; randomValue draws one from it.
	/// </summary>
	[Serializable]
	public class MinMaxFloat
	{
		public float min { get { return _min; } set { _min = value; } }
		public float max { get { return _max; } set { _max = value; } }
		public float randomValue { get { return UnityEngine.Random.Range(_min, _max); } }

		[SerializeField]
		private float _min = 0f;
		[SerializeField]
		private float _max = 0f;

		public MinMaxFloat() { }

		public MinMaxFloat(float min, float max)
		{
			_min = min;
			_max = max;
		}
	}
}
