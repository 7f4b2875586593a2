// Stand-in for the Siaqodb object database plug-in: a small object store on disk, one JSON file per stored
// type in the database folder. Every stored type has a public int OID (field or property).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Sqo
{
	public static class SiaqodbConfigurator
	{
		public static string LicenseKey { get; private set; }

		// The key is taken as given; nothing is checked.
		public static void SetLicense(string licenseKey)
		{
			LicenseKey = licenseKey;
		}
	}

	public class Siaqodb
	{
		// The rows of one type: OID -> the object's fields as JSON.
		class Table
		{
			public string path;
			public int next = 1;
			public SortedDictionary<int, string> rows = new SortedDictionary<int, string>();
			public bool dirty;
		}

		// Objects are stored by their fields (public and private, as the database does), not their properties.
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
		};

		readonly string folder;
		readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();
		readonly HashSet<Type> bulk = new HashSet<Type>();

		public Siaqodb(string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
				return;
			info.Properties.Clear();
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					FieldInfo field = f;
					JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, t == info.Type ? f.Name : t.Name + "." + f.Name);
					p.Get = o => field.GetValue(o);
					p.Set = (o, v) => field.SetValue(o, v);
					info.Properties.Add(p);
				}
			}
			if (info.CreateObject == null)
				info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
		}

		static MemberInfo Member(Type type, string name)
		{
			return (MemberInfo)type.GetProperty(name) ?? type.GetField(name);
		}

		static object Get(MemberInfo m, object obj)
		{
			return m is PropertyInfo p ? p.GetValue(obj) : ((FieldInfo)m).GetValue(obj);
		}

		static void Set(MemberInfo m, object obj, object value)
		{
			if (m is PropertyInfo p)
				p.SetValue(obj, value);
			else
				((FieldInfo)m).SetValue(obj, value);
		}

		static int OID(object obj)
		{
			return (int)Get(Member(obj.GetType(), "OID"), obj);
		}

		Table TableOf(Type type)
		{
			Table table;
			if (tables.TryGetValue(type, out table))
				return table;
			table = new Table { path = Path.Combine(folder, type.FullName + ".json") };
			if (File.Exists(table.path))
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(table.path)))
				{
					table.next = doc.RootElement.GetProperty("next").GetInt32();
					foreach (JsonProperty row in doc.RootElement.GetProperty("rows").EnumerateObject())
						table.rows[int.Parse(row.Name)] = row.Value.GetRawText();
				}
			}
			tables[type] = table;
			return table;
		}

		void Changed(Type type, Table table)
		{
			table.dirty = true;
			if (!bulk.Contains(type))
				Write(table);
		}

		static void Write(Table table)
		{
			StringBuilder sb = new StringBuilder("{\"next\":").Append(table.next).Append(",\"rows\":{");
			bool first = true;
			foreach (KeyValuePair<int, string> row in table.rows)
			{
				sb.Append(first ? "\n\"" : ",\n\"").Append(row.Key).Append("\":").Append(row.Value);
				first = false;
			}
			sb.Append("}}\n");
			File.WriteAllText(table.path + ".tmp", sb.ToString());
			File.Move(table.path + ".tmp", table.path, true);
			table.dirty = false;
		}

		/// OID 0 inserts and writes the new OID into the object; an OID above 0 replaces that row or creates it.
		public void StoreObject(object obj)
		{
			Type type = obj.GetType();
			Table table = TableOf(type);
			int oid = OID(obj);
			if (oid <= 0)
			{
				oid = table.next;
				Set(Member(type, "OID"), obj, oid);
			}
			table.next = Math.Max(table.next, oid + 1);
			table.rows[oid] = JsonSerializer.Serialize(obj, type, options);
			Changed(type, table);
		}

		/// Updates only the named fields/properties of the stored row (the whole object if it was never stored).
		public void StoreObjectPartially(object obj, params string[] fields)
		{
			Type type = obj.GetType();
			string json;
			if (!TableOf(type).rows.TryGetValue(OID(obj), out json))
			{
				StoreObject(obj);
				return;
			}
			object stored = JsonSerializer.Deserialize(json, type, options);
			foreach (string name in fields)
			{
				MemberInfo m = Member(type, name);
				Set(m, stored, Get(m, obj));
			}
			StoreObject(stored);
		}

		public void Delete(object obj)
		{
			Table table = TableOf(obj.GetType());
			if (table.rows.Remove(OID(obj)))
				Changed(obj.GetType(), table);
		}

		/// Fresh copies of the rows stored when it is called, in OID order.
		public IEnumerable<T> Query<T>()
		{
			string[] rows = TableOf(typeof(T)).rows.Values.ToArray();
			return rows.Select(json => JsonSerializer.Deserialize<T>(json, options));
		}

		public int Count<T>()
		{
			return TableOf(typeof(T)).rows.Count;
		}

		public void DropType<T>()
		{
			Table table = TableOf(typeof(T));
			table.rows.Clear();
			table.next = 1;
			Changed(typeof(T), table);
		}

		// Rows of these types are written once, at EndBulkInsert (or Flush).
		public void StartBulkInsert(params Type[] types)
		{
			bulk.UnionWith(types);
		}

		public void EndBulkInsert(params Type[] types)
		{
			bulk.ExceptWith(types);
			Flush();
		}

		public void Flush()
		{
			foreach (Table table in tables.Values)
				if (table.dirty)
					Write(table);
		}

		public void Close()
		{
			bulk.Clear();
			Flush();
			tables.Clear();
		}
	}
}
