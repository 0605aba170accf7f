// Stand-in for the engine's PlayerPrefs and JsonUtility. PlayerPrefs: in memory, kept in EngineHost.PrefsFile (JSON) when the host sets one.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		/// <summary>Values are kept as "i:", "f:" or "s:" followed by the value.</summary>
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string Get(string key, char type) => values.TryGetValue(key, out string v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static void SetInt(string key, int value) { values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static void SetString(string key, string value) { values[key] = "s:" + value; }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if (string.IsNullOrEmpty(EngineHost.PrefsFile)) return;
			File.WriteAllText(EngineHost.PrefsFile, JsonSerializer.Serialize(values));
		}

		internal static void Load()
		{
			values = new Dictionary<string, string>();
			if (!string.IsNullOrEmpty(EngineHost.PrefsFile) && File.Exists(EngineHost.PrefsFile))
				values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(EngineHost.PrefsFile)) ?? values;
		}
	}
}

namespace UnityEngine
{
	/// <summary>Stand-in for the engine's JsonUtility: public fields as JSON.</summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

		/// <summary>Sets the fields present in the JSON; the others keep their values.</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using JsonDocument doc = JsonDocument.Parse(json);
			foreach (JsonProperty p in doc.RootElement.EnumerateObject())
			{
				FieldInfo f = objectToOverwrite.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (f != null) f.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
			}
		}
	}
}
