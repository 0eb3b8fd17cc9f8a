// Stand-in for the SimpleJSON reader/writer (namespace SimpleJSON: JSON.Parse, JSONNode, JSONClass,
// JSONArray, JSONData). Parsing hands on to Newtonsoft.Json; values are kept as text, as that kit
// does, and read back with Value/AsInt/AsFloat/AsBool. Reading a missing key gives a node that adds
// itself (and any missing parents) to its parent when it is assigned.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			JsonTextReader reader = new JsonTextReader(new StringReader(aJSON));
			reader.DateParseHandling = DateParseHandling.None;
			return JSONNode.FromToken(JToken.ReadFrom(reader));
		}
	}

	public class JSONNode
	{
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }

		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}

		public static implicit operator JSONNode(string s) { return new JSONData(s); }

		/// <summary>The node as JSON text.</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		internal static JSONNode FromToken(JToken token)
		{
			JObject obj = token as JObject;
			if (obj != null)
			{
				JSONClass node = new JSONClass();
				foreach (JProperty p in obj.Properties()) node.Add(p.Name, FromToken(p.Value));
				return node;
			}
			JArray arr = token as JArray;
			if (arr != null)
			{
				JSONArray node = new JSONArray();
				foreach (JToken item in arr) node.Add(FromToken(item));
				return node;
			}
			JValue val = (JValue)token;
			if (val.Type == JTokenType.Null) return new JSONData("");
			if (val.Type == JTokenType.Boolean) return new JSONData((bool)val.Value ? "true" : "false");
			if (val.Value is System.IFormattable)
				return new JSONData(((System.IFormattable)val.Value).ToString(null, CultureInfo.InvariantCulture));
			return new JSONData(System.Convert.ToString(val.Value, CultureInfo.InvariantCulture));
		}
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> mItems = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string aKey)
		{
			for (int i = 0; i < mItems.Count; i++) if (mItems[i].Key == aKey) return i;
			return -1;
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				int i = IndexOf(aKey);
				return i >= 0 ? mItems[i].Value : new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		/// <summary>Sets the key (replacing its value), or appends when the key is empty.</summary>
		public override void Add(string aKey, JSONNode aItem)
		{
			int i = string.IsNullOrEmpty(aKey) ? -1 : IndexOf(aKey);
			if (i >= 0) mItems[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
			else mItems.Add(new KeyValuePair<string, JSONNode>(string.IsNullOrEmpty(aKey) ? System.Guid.NewGuid().ToString() : aKey, aItem));
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < mItems.Count; i++)
			{
				if (i > 0) sb.Append(',');
				sb.Append(JsonConvert.ToString(mItems[i].Key)).Append(':');
				WriteItem(sb, mItems[i].Value);
			}
			sb.Append('}');
		}

		internal static void WriteItem(StringBuilder sb, JSONNode node)
		{
			if (node == null) sb.Append("null");
			else node.Write(sb);
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> mItems = new List<JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this); }
			set { mItems.Add(value); }
		}

		public override void Add(string aKey, JSONNode aItem) { mItems.Add(aItem); }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < mItems.Count; i++)
			{
				if (i > 0) sb.Append(',');
				JSONClass.WriteItem(sb, mItems[i]);
			}
			sb.Append(']');
		}
	}

	/// <summary>A value, kept as text and written as a JSON string.</summary>
	public class JSONData : JSONNode
	{
		string mData;

		public JSONData(string aData) { mData = aData ?? ""; }

		public override string Value
		{
			get { return mData; }
			set { mData = value ?? ""; }
		}

		internal override void Write(StringBuilder sb)
		{
			sb.Append(JsonConvert.ToString(mData));
		}
	}

	/// <summary>What reading a missing key or index gives: empty, and added to its parent (which
	/// is created in turn if it is missing too) once something is assigned to it.</summary>
	internal class JSONLazyCreator : JSONNode
	{
		JSONNode mParent;
		readonly string mKey;

		public JSONLazyCreator(JSONNode aParent) { mParent = aParent; mKey = null; }
		public JSONLazyCreator(JSONNode aParent, string aKey) { mParent = aParent; mKey = aKey; }

		void Become(JSONNode node)
		{
			if (mKey == null) mParent.Add(node);
			else mParent.Add(mKey, node);
			mParent = null;
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set
			{
				JSONClass node = new JSONClass();
				node.Add(aKey, value);
				Become(node);
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			JSONClass node = new JSONClass();
			node.Add(aKey, aItem);
			Become(node);
		}

		public override void Add(JSONNode aItem)
		{
			JSONArray node = new JSONArray();
			node.Add(aItem);
			Become(node);
		}

		public override string Value
		{
			get { return ""; }
			set { Become(new JSONData(value)); }
		}

		internal override void Write(StringBuilder sb) { sb.Append("\"\""); }
	}
}
