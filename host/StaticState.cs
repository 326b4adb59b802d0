// Puts the game's static fields (Assembly-CSharp: src and the plugin stand-ins) back to their launch values, so that a
// second Game.Boot in one process starts like a fresh launch of the game (Unity reloads the scripts' domain on launch;
// EngineLoop.Reset does the same for the engine stand-in's own statics).
// RecordOnce notes every static field after running each type's static constructor; Restore puts them back:
// the same collection objects refilled with the recorded contents, plain objects given back their recorded fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

static class StaticState
{
	class Entry
	{
		public FieldInfo field;
		public object value;     // the reference or value the field held
		public object contents;  // copy of a collection's items, an array's elements, or a plain object's fields
	}

	static List<Entry> entries;

	// The launch values, recorded once, before any game code has run in this process.
	public static void RecordOnce()
	{
		if (entries != null) return;
		entries = new List<Entry>();
		Assembly game = typeof(ShellManager).Assembly;
		Type[] types;
		try { types = game.GetTypes(); }
		catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, t => t != null); }
		foreach (Type t in types)
		{
			if (t.ContainsGenericParameters) continue;
			try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); }
			catch (Exception) { continue; }
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsLiteral) continue;
				Entry e = new Entry { field = f, value = f.GetValue(null) };
				e.contents = Copy(e.value);
				entries.Add(e);
			}
		}
	}

	public static void Restore()
	{
		foreach (Entry e in entries)
		{
			if (!e.field.IsInitOnly && !ReferenceEquals(e.field.GetValue(null), e.value))
				e.field.SetValue(null, e.value);
			Refill(e.value, e.contents);
		}
	}

	// What must be remembered besides the reference: collection items, array elements (and theirs), a plain object's fields.
	static object Copy(object v)
	{
		if (v == null || v is string || v is Type || v is Delegate || v is UnityEngine.Object || v.GetType().IsValueType) return null;
		if (v is Array a)
		{
			List<object> inner = new List<object>();   // and the elements' own fields (e.g. SoundManager.soundDetails' counts)
			foreach (object o in a) inner.Add(Copy(o));
			return new object[] { a.Clone(), inner };
		}
		if (v is IDictionary d)
		{
			List<DictionaryEntry> items = new List<DictionaryEntry>();
			foreach (DictionaryEntry de in d) items.Add(de);
			return items;
		}
		if (v is IList l)
		{
			List<object> items = new List<object>();
			foreach (object o in l) items.Add(o);
			return items;
		}
		if (IsCollection(v.GetType())) return null;   // other collections (stacks, queues, hash sets) are left as they are
		List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
		for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				fields.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(v)));
		return fields;
	}

	static void Refill(object v, object contents)
	{
		if (v == null || contents == null) return;
		if (v is Array a)
		{
			object[] c = (object[])contents;
			Array.Copy((Array)c[0], a, a.Length);
			int i = 0;
			foreach (object o in a) Refill(o, ((List<object>)c[1])[i++]);
		}
		else if (v is IDictionary d)
		{
			d.Clear();
			foreach (DictionaryEntry de in (List<DictionaryEntry>)contents) d[de.Key] = de.Value;
		}
		else if (v is IList l)
		{
			l.Clear();
			foreach (object o in (List<object>)contents) l.Add(o);
		}
		else
		{
			foreach (KeyValuePair<FieldInfo, object> kv in (List<KeyValuePair<FieldInfo, object>>)contents)
				if (!kv.Key.IsInitOnly) kv.Key.SetValue(v, kv.Value);
		}
	}

	static bool IsCollection(Type t)
	{
		return typeof(IEnumerable).IsAssignableFrom(t);
	}
}
