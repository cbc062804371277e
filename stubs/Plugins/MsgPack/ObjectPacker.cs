// MsgPack (msgpack-cli ObjectPacker/BoxingPacker) stand-in (not the real library): an object is a map of its fields by name; the MessagePack package reads and writes the bytes.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using MessagePack;

namespace MsgPack
{
	/// <summary>
	/// Packs an object as a map from each instance field's name (public and not, base classes' too) to its value,
	/// and unpacks such a map into a new object of the asked type; keys with no field of that name are skipped.
	/// Bad or short data throws FormatException.
	/// </summary>
	public class ObjectPacker
	{
		static readonly ConcurrentDictionary<Type, Dictionary<string, FieldInfo>> s_fields = new ConcurrentDictionary<Type, Dictionary<string, FieldInfo>>();

		public byte[] Pack(object o)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public T Unpack<T>(byte[] buf) { return Unpack<T>(buf, 0, buf.Length); }

		public T Unpack<T>(byte[] buf, int offset, int count)
		{
			try
			{
				var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf, offset, count));
				return (T)Read(ref reader, typeof(T));
			}
			catch (FormatException) { throw; }
			catch (Exception e) { throw new FormatException("MsgPack: cannot unpack " + typeof(T).Name + ": " + e.Message, e); }
		}

		static Dictionary<string, FieldInfo> Fields(Type type)
		{
			return s_fields.GetOrAdd(type, t => {
				var map = new Dictionary<string, FieldInfo>();
				for (; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsDefined(typeof(CompilerGeneratedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) && !map.ContainsKey(f.Name))
							map[f.Name] = f;
				return map;
			});
		}

		static void Write(ref MessagePackWriter w, object o)
		{
			if (o == null) { w.WriteNil(); return; }
			var t = o.GetType();
			if (t.IsEnum) { o = System.Convert.ChangeType(o, Enum.GetUnderlyingType(t)); t = o.GetType(); }
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.String: w.Write((string)o); return;
				case TypeCode.Boolean: w.Write((bool)o); return;
				case TypeCode.Single: w.Write((float)o); return;
				case TypeCode.Double: w.Write((double)o); return;
				case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64: w.Write(System.Convert.ToInt64(o)); return;
				case TypeCode.Byte: case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64: case TypeCode.Char: w.Write(System.Convert.ToUInt64(o)); return;
			}
			if (o is byte[]) { w.Write((byte[])o); return; }
			if (o is IDictionary)
			{
				var d = (IDictionary)o;
				w.WriteMapHeader(d.Count);
				foreach (DictionaryEntry e in d) { Write(ref w, e.Key); Write(ref w, e.Value); }
				return;
			}
			if (o is IEnumerable)
			{
				var items = new List<object>();
				foreach (var item in (IEnumerable)o) items.Add(item);
				w.WriteArrayHeader(items.Count);
				foreach (var item in items) Write(ref w, item);
				return;
			}
			var fields = Fields(t);
			w.WriteMapHeader(fields.Count);
			foreach (var f in fields) { w.Write(f.Key); Write(ref w, f.Value.GetValue(o)); }
		}

		static object Read(ref MessagePackReader r, Type type)
		{
			if (r.TryReadNil()) return type.IsValueType ? Activator.CreateInstance(type) : null;
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (t == typeof(object) || t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t.IsEnum || t == typeof(byte[]))
				return ConvertTo(MessagePackSerializer.Deserialize<object>(ref r), t);
			if (t.IsArray)
			{
				var n = r.ReadArrayHeader();
				var a = Array.CreateInstance(t.GetElementType(), n);
				for (int i = 0; i < n; i++) a.SetValue(Read(ref r, t.GetElementType()), i);
				return a;
			}
			// A class with no parameterless constructor (the BP* protocol classes) is made without running one.
			var o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			if (o is IDictionary)
			{
				var args = t.IsGenericType ? t.GetGenericArguments() : new[] { typeof(object), typeof(object) };
				var n = r.ReadMapHeader();
				for (int i = 0; i < n; i++) { var k = Read(ref r, args[0]); ((IDictionary)o)[k] = Read(ref r, args[1]); }
				return o;
			}
			if (o is IList)
			{
				var e = t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
				var n = r.ReadArrayHeader();
				for (int i = 0; i < n; i++) ((IList)o).Add(Read(ref r, e));
				return o;
			}
			var fields = Fields(t);
			var count = r.ReadMapHeader();
			for (int i = 0; i < count; i++)
			{
				FieldInfo f;
				var key = System.Convert.ToString(MessagePackSerializer.Deserialize<object>(ref r), CultureInfo.InvariantCulture);
				if (key != null && fields.TryGetValue(key, out f)) f.SetValue(o, Read(ref r, f.FieldType));
				else r.Skip();
			}
			return o;
		}

		static object ConvertTo(object v, Type t)
		{
			if (v == null || t == typeof(object) || t.IsInstanceOfType(v)) return v;
			if (t == typeof(string)) return v is byte[] ? Encoding.UTF8.GetString((byte[])v) : System.Convert.ToString(v, CultureInfo.InvariantCulture);
			if (t == typeof(byte[])) return Encoding.UTF8.GetBytes(System.Convert.ToString(v, CultureInfo.InvariantCulture));
			if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, System.Convert.ChangeType(v, Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
			return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>Unpacks MessagePack bytes into plain boxed values (maps as Dictionary&lt;object, object&gt;, arrays as object[]).</summary>
	public class BoxingPacker
	{
		public object Unpack(byte[] buf) { return MessagePackSerializer.Deserialize<object>(buf); }
	}
}
