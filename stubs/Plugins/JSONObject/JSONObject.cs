// Stand-in for the JSONObject plug-in (Unity Asset Store JSON reader): a real JSON parser and
// printer, with the members the game's server client reads. Text that isn't JSON reads as NULL.
// Numbers print back as they were written, so whole numbers stay whole for LitJson.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public float n;
	public bool b;
	public string str;

	string number;
	/// <summary>
	/// The member names and values are kept in step by index: in an object, keys[i] names list[i].
	/// Here both lists are private, while the plug-in exposes keys and list as public fields that
	/// callers walk directly.
	/// </summary>
	readonly List<string> keys = new List<string>();
	readonly List<JSONObject> list = new List<JSONObject>();

	/// <summary>
	/// Only parsed values are built here, since this parameterless constructor is private and no
	/// constructor takes a Type. The plug-in lets callers create an empty OBJECT or ARRAY with new
	/// JSONObject(JSONObject.Type.OBJECT) and fill it.
	/// </summary>
	JSONObject() { }

	public JSONObject(string json)
	{
		int pos = 0;
		if (json == null || !Parse(json, ref pos) || SkipSpace(json, pos) != json.Length) Clear();
	}

	/// The member of this object named name, or null.
	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT) return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	void Clear()
	{
		type = Type.NULL;
		keys.Clear();
		list.Clear();
	}

	static int SkipSpace(string s, int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
		return pos;
	}

	bool Parse(string s, ref int pos)
	{
		pos = SkipSpace(s, pos);
		if (pos >= s.Length) return false;
		char c = s[pos];
		if (c == '{') return ParseContainer(s, ref pos, Type.OBJECT, '}');
		if (c == '[') return ParseContainer(s, ref pos, Type.ARRAY, ']');
		if (c == '"')
		{
			type = Type.STRING;
			return ParseString(s, ref pos, out str);
		}
		if (Word(s, ref pos, "true")) { type = Type.BOOL; b = true; return true; }
		if (Word(s, ref pos, "false")) { type = Type.BOOL; b = false; return true; }
		if (Word(s, ref pos, "null")) { type = Type.NULL; return true; }
		int start = pos;
		while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
		double value;
		number = s.Substring(start, pos - start);
		if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return false;
		type = Type.NUMBER;
		n = (float)value;
		return true;
	}

	static bool Word(string s, ref int pos, string word)
	{
		if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0) return false;
		pos += word.Length;
		return true;
	}

	bool ParseContainer(string s, ref int pos, Type kind, char close)
	{
		type = kind;
		pos = SkipSpace(s, pos + 1);
		if (pos < s.Length && s[pos] == close) { pos++; return true; }
		while (true)
		{
			if (kind == Type.OBJECT)
			{
				string key;
				pos = SkipSpace(s, pos);
				if (pos >= s.Length || s[pos] != '"' || !ParseString(s, ref pos, out key)) return false;
				pos = SkipSpace(s, pos);
				if (pos >= s.Length || s[pos] != ':') return false;
				pos++;
				keys.Add(key);
			}
			var item = new JSONObject();
			if (!item.Parse(s, ref pos)) return false;
			list.Add(item);
			pos = SkipSpace(s, pos);
			if (pos >= s.Length) return false;
			if (s[pos] == close) { pos++; return true; }
			if (s[pos] != ',') return false;
			pos++;
		}
	}

	static bool ParseString(string s, ref int pos, out string value)
	{
		var sb = new StringBuilder();
		value = null;
		for (pos++; pos < s.Length; pos++)
		{
			char c = s[pos];
			if (c == '"') { pos++; value = sb.ToString(); return true; }
			if (c != '\\') { sb.Append(c); continue; }
			if (++pos >= s.Length) return false;
			switch (s[pos])
			{
				case 'b': sb.Append('\b'); break;
				case 'f': sb.Append('\f'); break;
				case 'n': sb.Append('\n'); break;
				case 'r': sb.Append('\r'); break;
				case 't': sb.Append('\t'); break;
				case 'u':
					int code;
					if (pos + 4 >= s.Length || !int.TryParse(s.Substring(pos + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) return false;
					sb.Append((char)code);
					pos += 4;
					break;
				default: sb.Append(s[pos]); break;
			}
		}
		return false;
	}

	void Print(StringBuilder sb)
	{
		switch (type)
		{
			case Type.STRING: PrintString(sb, str); break;
			case Type.NUMBER: sb.Append(number); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.NULL: sb.Append("null"); break;
			case Type.OBJECT:
			case Type.ARRAY:
				sb.Append(type == Type.OBJECT ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0) sb.Append(',');
					if (type == Type.OBJECT)
					{
						PrintString(sb, keys[i]);
						sb.Append(':');
					}
					list[i].Print(sb);
				}
				sb.Append(type == Type.OBJECT ? '}' : ']');
				break;
		}
	}

	static void PrintString(StringBuilder sb, string value)
	{
		sb.Append('"');
		foreach (char c in value)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				default:
					if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
