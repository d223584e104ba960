// Stand-in for the third-party JSONObject asset (a JSON tree for Unity): parsed from real text with
// System.Text.Json, only the members the game and its data readers call; not the asset's code.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list = new List<JSONObject>(); // members of an object or items of an array
	public List<string> keys = new List<string>();         // an object's keys, parallel to list
	public string str;
	public float f;
	public long i;
	public bool b;

	static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

	// maxDepth, storeExcessLevels and strict are the asset's parse options; the whole tree is always kept.
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
	{
		using (JsonDocument doc = JsonDocument.Parse(str, options)) Read(doc.RootElement);
	}

	JSONObject(JsonElement e) { Read(e); }

	void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				foreach (JsonElement x in e.EnumerateArray()) list.Add(new JSONObject(x));
				break;
			case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				str = e.GetRawText();
				f = (float)e.GetDouble();
				i = e.TryGetInt64(out long n) ? n : (long)e.GetDouble();
				break;
			case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
		}
	}

	public bool IsObject { get { return type == Type.OBJECT; } }

	// An object's members with their values as text (strings as they are, numbers and bools printed).
	public Dictionary<string, string> ToDictionary()
	{
		var d = new Dictionary<string, string>();
		for (int k = 0; k < list.Count; k++)
		{
			JSONObject v = list[k];
			if (v.type == Type.STRING || v.type == Type.NUMBER) d[keys[k]] = v.str;
			else if (v.type == Type.BOOL) d[keys[k]] = v.b ? "true" : "false";
		}
		return d;
	}
}
