/*
 * Sets Time.timeScale from an inspector field on wake and again whenever the field is edited in
 * the editor, and keeps the object alive across scene loads.
 */
using UnityEngine;

using Sigh;


public class DebugInspector : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	[SerializeField]
	private float _timeScale = 1f;



	// =================================================
	// 関数
	// =================================================
	private void Awake()
	{
		DontDestroyOnLoad(this);
		_Apply();
	}

	private void OnValidate()
	{
		_Apply();
	}

	private void _Apply()
	{
		Time.timeScale = _timeScale;
	}
}
