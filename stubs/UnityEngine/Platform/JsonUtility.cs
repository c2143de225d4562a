// Stand-in for Unity: UnityEngine.JsonUtility with Unity's rules: public or [SerializeField] fields only, no
// properties; a null [Serializable] object is written as a default one, a null array or list as []; enums as numbers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					WriteObject(w, obj.GetType(), obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			object obj = SerializedFields.New(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json))
				return;
			if (objectToOverwrite == null)
				throw new ArgumentNullException(nameof(objectToOverwrite));
			using (JsonDocument doc = JsonDocument.Parse(json))
				ReadObject(doc.RootElement, objectToOverwrite.GetType(), objectToOverwrite);
		}

		static bool IsList(Type t) { return t.IsArray || SerializedFields.IsList(t); }
		static bool IsFloat(Type t) { return t == typeof(float) || t == typeof(double); }

		// Unity's serialized fields; Rect is written by its x, y, width and height as Unity does.
		static IEnumerable<MemberInfo> Members(Type t)
		{
			if (t == typeof(Rect))
				return new[] { "x", "y", "width", "height" }.Select(n => (MemberInfo)t.GetProperty(n));
			return SerializedFields.Of(t);
		}

		static Type TypeOf(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
		static object Get(MemberInfo m, object o) { return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o); }

		static void Set(MemberInfo m, object o, object v)
		{
			if (m is FieldInfo f) f.SetValue(o, v);
			else ((PropertyInfo)m).SetValue(o, v);
		}

		static void WriteObject(Utf8JsonWriter w, Type t, object v)
		{
			w.WriteStartObject();
			foreach (MemberInfo m in Members(t))
			{
				w.WritePropertyName(m.Name);
				Write(w, TypeOf(m), Get(m, v));
			}
			w.WriteEndObject();
		}

		static void Write(Utf8JsonWriter w, Type t, object v)
		{
			if (t == typeof(bool))
				w.WriteBooleanValue((bool)v);
			else if (IsFloat(t))
			{
				double d = Convert.ToDouble(v);
				if (!double.IsFinite(d)) w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
				else if (t == typeof(float)) w.WriteNumberValue((float)v);
				else w.WriteNumberValue(d);
			}
			else if (t == typeof(ulong))
				w.WriteNumberValue((ulong)v);
			else if (t.IsPrimitive || t.IsEnum)
				w.WriteNumberValue(Convert.ToInt64(v));
			else if (t == typeof(string))
				w.WriteStringValue((string)v ?? "");
			else if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject();
				// In this stub every Object reference is written with instanceID 0 and read back
				// as null. Unity writes the referenced object's own instance ID.
				w.WriteNumber("instanceID", 0);
				w.WriteEndObject();
			}
			else if (IsList(t))
			{
				w.WriteStartArray();
				if (v != null)
					foreach (object e in (IList)v)
						Write(w, SerializedFields.ElementOf(t), e);
				w.WriteEndArray();
			}
			else
				WriteObject(w, t, v ?? SerializedFields.New(t));
		}

		static void ReadObject(JsonElement e, Type t, object o)
		{
			foreach (MemberInfo m in Members(t))
				if (e.TryGetProperty(m.Name, out JsonElement p))
					Set(m, o, Read(p, TypeOf(m), Get(m, o)));
		}

		// Returns the value read, or the current one where the JSON does not fit the type.
		static object Read(JsonElement e, Type t, object current)
		{
			JsonValueKind k = e.ValueKind;
			if (t == typeof(bool))
				return k == JsonValueKind.True || k == JsonValueKind.False ? e.GetBoolean() : current;
			if (t == typeof(string))
				return k == JsonValueKind.String ? e.GetString() : current;
			if (IsFloat(t) && k == JsonValueKind.String)
				return double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double s) ? Convert.ChangeType(s, t) : current;
			if (t.IsPrimitive || t.IsEnum)
			{
				if (k != JsonValueKind.Number)
					return current;
				object n = IsFloat(t) ? e.GetDouble() : e.TryGetInt64(out long l) ? l : e.TryGetUInt64(out ulong u) ? (object)u : (long)e.GetDouble();
				return t.IsEnum ? Enum.ToObject(t, n) : Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t))
				return null;
			if (IsList(t))
			{
				if (k != JsonValueKind.Array)
					return current;
				Type et = SerializedFields.ElementOf(t);
				IList list = t.IsArray ? Array.CreateInstance(et, e.GetArrayLength()) : (IList)Activator.CreateInstance(t);
				int i = 0;
				foreach (JsonElement x in e.EnumerateArray())
				{
					object v = Read(x, et, et.IsValueType ? Activator.CreateInstance(et) : null);
					if (t.IsArray) list[i++] = v;
					else list.Add(v);
				}
				return list;
			}
			if (k != JsonValueKind.Object)
				return current;
			object o = current ?? SerializedFields.New(t);
			ReadObject(e, t, o);
			return o;
		}
	}
}
