// Stands in for the JSONObject plug-in (the old ArrayList form of JSONObject for Unity).
// A real JSON parser and printer, written from the calls that src/ makes. Like the plug-in, a string keeps
// the text between its quotes as it stands (escapes and \uXXXX are not decoded): the game decodes and encodes
// them itself (AbstractData.convertJSONUnicode2UTF8, EncodeUTF8ToUnicode).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public ArrayList list;
	public ArrayList keys;
	public string str;
	public double n;
	public long l;
	public bool b;

	public JSONObject() { }

	public JSONObject(Type t)
	{
		type = t;
		if(t == Type.OBJECT) { list = new ArrayList(); keys = new ArrayList(); }
		else if(t == Type.ARRAY) { list = new ArrayList(); }
	}

	public JSONObject(bool b)
	{
		type = Type.BOOL;
		this.b = b;
	}

	public JSONObject(double f)
	{
		type = Type.NUMBER;
		n = f;
		l = (long)f;
	}

	public JSONObject(long i)
	{
		type = Type.NUMBER;
		n = i;
		l = i;
	}

	public static JSONObject arr
	{
		get { return new JSONObject(Type.ARRAY); }
	}

	public static implicit operator bool(JSONObject o)
	{
		return o != null;
	}

	public JSONObject(string str)
	{
		if(str == null) return;
		int pos = 0;
		if(!Parse(this, str, ref pos))
		{
			type = Type.NULL;
			list = null;
			keys = null;
			Console.WriteLine("JSONObject: improper JSON formatting: " + (str.Length > 200 ? str.Substring(0, 200) : str));
		}
	}

	static JSONObject StringObject(string s)
	{
		JSONObject obj = new JSONObject(Type.STRING);
		obj.str = s;
		return obj;
	}

	public int Count
	{
		get { return list == null ? 0 : list.Count; }
	}

	public JSONObject this[int index]
	{
		get { return (JSONObject)list[index]; }
		set { list[index] = value; }
	}

	public JSONObject this[string index]
	{
		get { return GetField(index); }
		set { SetField(index, value); }
	}

	public void Add(JSONObject obj)
	{
		if(type != Type.ARRAY)
		{
			type = Type.ARRAY;
			list = new ArrayList();
			keys = null;
		}
		list.Add(obj ?? new JSONObject());
	}

	public void Add(string val) { Add(StringObject(val)); }
	public void Add(bool val) { Add(new JSONObject(val)); }
	public void Add(int val) { Add(new JSONObject((long)val)); }
	public void Add(long val) { Add(new JSONObject(val)); }
	public void Add(float val) { Add(new JSONObject(val)); }

	// AddField with a value alone adds it to an array
	public void AddField(JSONObject obj) { Add(obj); }
	public void AddField(string val) { Add(val); }
	public void AddField(bool val) { Add(val); }
	public void AddField(int val) { Add(val); }
	public void AddField(long val) { Add(val); }
	public void AddField(float val) { Add(val); }

	public void AddField(string name, JSONObject obj)
	{
		if(type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = new ArrayList();
			keys = new ArrayList();
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject());
	}

	public void AddField(string name, string val) { AddField(name, StringObject(val)); }
	public void AddField(string name, bool val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, int val) { AddField(name, new JSONObject((long)val)); }
	public void AddField(string name, long val) { AddField(name, new JSONObject(val)); }
	public void AddField(string name, float val) { AddField(name, new JSONObject(val)); }

	public void SetField(string name, JSONObject obj)
	{
		int i = IndexOf(name);
		if(i < 0) AddField(name, obj);
		else list[i] = obj ?? new JSONObject();
	}

	public void SetField(string name, string val) { SetField(name, StringObject(val)); }
	public void SetField(string name, bool val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, int val) { SetField(name, new JSONObject((long)val)); }
	public void SetField(string name, long val) { SetField(name, new JSONObject(val)); }
	public void SetField(string name, float val) { SetField(name, new JSONObject(val)); }

	public void RemoveField(string name)
	{
		int i = IndexOf(name);
		if(i < 0) return;
		keys.RemoveAt(i);
		list.RemoveAt(i);
	}

	public JSONObject GetField(string name)
	{
		int i = IndexOf(name);
		return i < 0 ? null : (JSONObject)list[i];
	}

	public bool HasField(string name)
	{
		return IndexOf(name) >= 0;
	}

	int IndexOf(string name)
	{
		if(type != Type.OBJECT || keys == null) return -1;
		for(int i = 0; i < keys.Count; i++)
		{
			if((string)keys[i] == name) return i;
		}
		return -1;
	}

	// the string fields of an object, as a dictionary
	public Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		if(type != Type.OBJECT) return result;
		for(int i = 0; i < list.Count; i++)
		{
			JSONObject val = (JSONObject)list[i];
			if(val.type == Type.STRING) result[(string)keys[i]] = val.str;
		}
		return result;
	}

	public void Clear()
	{
		type = Type.NULL;
		list = null;
		keys = null;
		str = null;
		n = 0;
		l = 0;
		b = false;
	}

	public string print()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	public override string ToString()
	{
		return print();
	}

	void Print(StringBuilder sb)
	{
		switch(type)
		{
		case Type.STRING:
			sb.Append('"').Append(str).Append('"');
			break;
		case Type.NUMBER:
			if(double.IsNaN(n) || double.IsInfinity(n)) sb.Append(double.IsNaN(n) ? "NaN" : (n > 0 ? "Infinity" : "-Infinity"));
			else if(n == l) sb.Append(l.ToString(CultureInfo.InvariantCulture));
			else if((double)(float)n == n) sb.Append(((float)n).ToString("R", CultureInfo.InvariantCulture));
			else sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL:
			sb.Append(b ? "true" : "false");
			break;
		case Type.OBJECT:
			sb.Append('{');
			for(int i = 0; i < list.Count; i++)
			{
				if(i > 0) sb.Append(',');
				sb.Append('"').Append((string)keys[i]).Append("\":");
				((JSONObject)list[i]).Print(sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for(int i = 0; i < list.Count; i++)
			{
				if(i > 0) sb.Append(',');
				((JSONObject)list[i]).Print(sb);
			}
			sb.Append(']');
			break;
		default:
			sb.Append("null");
			break;
		}
	}

	// ---- parser ----

	static void SkipSpace(string s, ref int pos)
	{
		while(pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
	}

	static bool Parse(JSONObject obj, string s, ref int pos)
	{
		if(!ParseValue(obj, s, ref pos)) return false;
		SkipSpace(s, ref pos);
		return pos == s.Length;
	}

	static bool ParseValue(JSONObject obj, string s, ref int pos)
	{
		SkipSpace(s, ref pos);
		if(pos >= s.Length) return false;
		char c = s[pos];
		if(c == '{')
		{
			obj.type = Type.OBJECT;
			obj.list = new ArrayList();
			obj.keys = new ArrayList();
			pos++;
			SkipSpace(s, ref pos);
			if(pos < s.Length && s[pos] == '}') { pos++; return true; }
			while(true)
			{
				SkipSpace(s, ref pos);
				string key;
				if(!ParseString(s, ref pos, out key)) return false;
				SkipSpace(s, ref pos);
				if(pos >= s.Length || s[pos] != ':') return false;
				pos++;
				JSONObject val = new JSONObject();
				if(!ParseValue(val, s, ref pos)) return false;
				obj.keys.Add(key);
				obj.list.Add(val);
				SkipSpace(s, ref pos);
				if(pos >= s.Length) return false;
				if(s[pos] == ',') { pos++; continue; }
				if(s[pos] == '}') { pos++; return true; }
				return false;
			}
		}
		if(c == '[')
		{
			obj.type = Type.ARRAY;
			obj.list = new ArrayList();
			pos++;
			SkipSpace(s, ref pos);
			if(pos < s.Length && s[pos] == ']') { pos++; return true; }
			while(true)
			{
				JSONObject val = new JSONObject();
				if(!ParseValue(val, s, ref pos)) return false;
				obj.list.Add(val);
				SkipSpace(s, ref pos);
				if(pos >= s.Length) return false;
				if(s[pos] == ',') { pos++; continue; }
				if(s[pos] == ']') { pos++; return true; }
				return false;
			}
		}
		if(c == '"')
		{
			obj.type = Type.STRING;
			return ParseString(s, ref pos, out obj.str);
		}
		if(Word(s, ref pos, "true")) { obj.type = Type.BOOL; obj.b = true; return true; }
		if(Word(s, ref pos, "false")) { obj.type = Type.BOOL; obj.b = false; return true; }
		if(Word(s, ref pos, "null")) { obj.type = Type.NULL; return true; }
		int start = pos;
		while(pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0) pos++;
		if(pos == start) return false;
		obj.type = Type.NUMBER;
		string num = s.Substring(start, pos - start);
		if(long.TryParse(num, NumberStyles.Integer, CultureInfo.InvariantCulture, out obj.l))
		{
			obj.n = obj.l;
			return true;
		}
		if(!double.TryParse(num, NumberStyles.Float, CultureInfo.InvariantCulture, out obj.n)) return false;
		obj.l = (long)obj.n;
		return true;
	}

	static bool Word(string s, ref int pos, string w)
	{
		if(string.CompareOrdinal(s, pos, w, 0, w.Length) != 0) return false;
		pos += w.Length;
		return true;
	}

	// the text between the quotes, as it stands
	static bool ParseString(string s, ref int pos, out string result)
	{
		result = null;
		if(pos >= s.Length || s[pos] != '"') return false;
		int start = ++pos;
		while(pos < s.Length && s[pos] != '"')
		{
			if(s[pos] == '\\') pos++;
			pos++;
		}
		if(pos >= s.Length) return false;
		result = s.Substring(start, pos - start);
		pos++;
		return true;
	}
}
