using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Key/value store kept in one file under persistentDataPath, in the shape of SaveData.
/// Initialize picks the file, LoadData reads it, Save writes it.
/// </summary>
public static class SaveManager
{
	private const string FileName = "save.json";
	private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
	private static string _filePath = null;
	private static SaveData _data = new SaveData();

	public static void Initialize()
	{
		_filePath = Path.Combine(Application.persistentDataPath, FileName);
		_data = new SaveData();
	}

	public static void LoadData()
	{
		if (!File.Exists(_filePath))
		{
			return;
		}

		_data = JsonSerializer.Deserialize<SaveData>(File.ReadAllText(_filePath), _options) ?? new SaveData();
	}

	public static void Save()
	{
		File.WriteAllText(_filePath, JsonSerializer.Serialize(_data, _options));
	}

	public static void SetString(string key, string value)
	{
		_data.SavedString[key] = value;
	}

	public static string GetString(string key, string defaultValue = "")
	{
		return _data.SavedString.TryGetValue(key, out var value) ? value : defaultValue;
	}
}
