// Stand-in for the global JSON encoder/decoder (JSON.JsonEncode/JsonDecode) that UserPrefs and
// LanguageManager call: hands on to Newtonsoft.Json. Decoding gives Hashtable for objects,
// ArrayList for arrays, double for numbers, string, bool and null; bad text decodes to null.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class JSON
{
	public static string JsonEncode(object json)
	{
		return JsonConvert.SerializeObject(json);
	}

	public static object JsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			JsonTextReader reader = new JsonTextReader(new StringReader(json));
			reader.DateParseHandling = DateParseHandling.None;
			return FromToken(JToken.ReadFrom(reader));
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object FromToken(JToken token)
	{
		JObject obj = token as JObject;
		if (obj != null)
		{
			Hashtable table = new Hashtable();
			foreach (JProperty p in obj.Properties()) table[p.Name] = FromToken(p.Value);
			return table;
		}
		JArray arr = token as JArray;
		if (arr != null)
		{
			ArrayList list = new ArrayList();
			foreach (JToken item in arr) list.Add(FromToken(item));
			return list;
		}
		JValue val = (JValue)token;
		switch (val.Type)
		{
			case JTokenType.Integer:
			case JTokenType.Float:
				return System.Convert.ToDouble(val.Value, System.Globalization.CultureInfo.InvariantCulture);
			case JTokenType.Null:
			case JTokenType.Undefined:
				return null;
			default:
				return val.Value;
		}
	}
}
