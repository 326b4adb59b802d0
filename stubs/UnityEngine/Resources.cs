// Plain stand-in for Unity's Resources: loads files under EngineLoop.ResourcesRoot (JSON for serializable types, text, images, clips).
//
// Lookup of path P (Unity style, no extension; case-insensitive): the file <root>/P itself (e.g. "items.json.txt"), else a file in
// P's folder whose name without extension is P's last part. What is made of it depends on the requested type:
//   TextAsset                  any file: text and bytes.
//   Texture2D / Texture        P.png (width/height from IHDR), or P.json {"width":w,"height":h}; a blank texture of that size.
//   AudioClip                  P.json {"length":seconds}, or any other file named P: a clip of length 1 s.
//   Shader, GameObject, ...    null (prefabs come from the host, shaders are not loaded).
//   anything else (ScriptableObjects, serializable classes)   JSON, mapped by JsonMapper below.
// No type (Load(P)): by extension (.png -> Texture2D, .json with "$type" -> that type, other text -> TextAsset).
// Results are cached per (path, type), as in Unity; Instantiate copies leave the cached asset intact.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();

		internal static void ClearCache() { s_cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
			Object o;
			if (s_cache.TryGetValue((key, type), out o) && o) return o;
			o = null;
			try { o = LoadUncached(path.Replace('\\', '/').Trim('/'), type); }
			catch (Exception e) { Debug.LogError("Resources.Load(\"" + path + "\", " + type.Name + ") failed: " + e.Message); }
			if (o != null && !type.IsInstanceOfType(o)) o = null;
			if (o != null) s_cache[(key, type)] = o;
			return o;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfTypeIncludingAssets(type); }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }

		// ---- files ----

		// Every file that stands for resource path P, exact name first.
		internal static List<string> FindFiles(string path)
		{
			List<string> found = new List<string>();
			string root = EngineLoop.ResourcesRoot;
			if (string.IsNullOrEmpty(path) || !Directory.Exists(root)) return found;
			string full = Path.Combine(root, path);
			string dir = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				// case-insensitive folder walk
				dir = root;
				string[] parts = path.Split('/');
				for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				{
					string next = null;
					foreach (string d in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) { next = d; break; }
					dir = next;
				}
				if (dir == null) return found;
			}
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
				if (string.Equals(Path.GetFileName(f), stem, StringComparison.OrdinalIgnoreCase)) found.Add(f);
			foreach (string f in files)
				if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.OrdinalIgnoreCase) && !found.Contains(f)) found.Add(f);
			return found;
		}

		static string Ext(string f) { return Path.GetExtension(f).ToLowerInvariant(); }

		static bool IsImage(string f) { string e = Ext(f); return e == ".png" || e == ".jpg" || e == ".jpeg" || e == ".tga" || e == ".psd"; }

		static bool IsAudio(string f) { string e = Ext(f); return e == ".wav" || e == ".ogg" || e == ".mp3" || e == ".aif" || e == ".aiff"; }

		static Object LoadUncached(string path, Type type)
		{
			List<string> files = FindFiles(path);
			if (files.Count == 0) return null;
			string name = Path.GetFileName(path);

			if (typeof(TextAsset).IsAssignableFrom(type))
			{
				foreach (string f in files)
					if (!IsImage(f) && !IsAudio(f)) return MakeText(f, name);
				return null;
			}

			if (typeof(Texture).IsAssignableFrom(type))
			{
				foreach (string f in files)
					if (Ext(f) == ".png") { int w, h; ReadPngSize(f, out w, out h); return MakeTexture(name, w, h); }
				foreach (string f in files)
					if (IsImage(f)) return MakeTexture(name, 1, 1);
				foreach (string f in files)
				{
					if (Ext(f) != ".json") continue;
					using (JsonDocument d = ParseFile(f))
					{
						JsonElement r = d.RootElement, x;
						if (r.ValueKind == JsonValueKind.Object && r.TryGetProperty("width", out x) && r.TryGetProperty("height", out x))
							return MakeTexture(name, GetInt(r, "width", 1), GetInt(r, "height", 1));
					}
				}
				return null;
			}

			if (typeof(AudioClip).IsAssignableFrom(type))
			{
				foreach (string f in files)
					if (Ext(f) == ".json")
						using (JsonDocument d = ParseFile(f))
							return MakeClip(name, GetFloat(d.RootElement, "length", 1f));
				return MakeClip(name, 1f);
			}

			if (type == typeof(Object))
			{
				string f = files[0];
				if (IsImage(f)) return LoadUncached(path, typeof(Texture2D));
				if (IsAudio(f)) return LoadUncached(path, typeof(AudioClip));
				if (Ext(f) == ".json")
				{
					using (JsonDocument d = ParseFile(f))
					{
						JsonElement t;
						if (d.RootElement.ValueKind == JsonValueKind.Object && d.RootElement.TryGetProperty("$type", out t))
						{
							Type tt = JsonMapper.FindType(t.GetString());
							if (tt != null) return JsonMapper.LoadRoot(d.RootElement, tt, name);
						}
						if (d.RootElement.ValueKind == JsonValueKind.Object && d.RootElement.TryGetProperty("width", out t) && d.RootElement.TryGetProperty("height", out t))
							return LoadUncached(path, typeof(Texture2D));
						if (d.RootElement.ValueKind == JsonValueKind.Object && d.RootElement.TryGetProperty("length", out t) && d.RootElement.EnumerateObject().MoveNext())
							return LoadUncached(path, typeof(AudioClip));
					}
				}
				return MakeText(f, name);
			}

			if (type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)
				|| type == typeof(Shader) || type == typeof(Material) || type == typeof(Mesh))
				return null;

			// JSON for ScriptableObjects and other types
			foreach (string f in files)
			{
				if (IsImage(f) || IsAudio(f)) continue;
				using (JsonDocument d = ParseFile(f))
					return JsonMapper.LoadRoot(d.RootElement, type, name);
			}
			return null;
		}

		static JsonDocument ParseFile(string f)
		{
			return JsonDocument.Parse(File.ReadAllBytes(f), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		}

		internal static int GetInt(JsonElement e, string key, int def)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? (int)v.GetDouble() : def;
		}

		internal static float GetFloat(JsonElement e, string key, float def)
		{
			JsonElement v;
			return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.Number ? (float)v.GetDouble() : def;
		}

		static TextAsset MakeText(string file, string name)
		{
			TextAsset t = new TextAsset();
			t.m_bytes = File.ReadAllBytes(file);
			string s = Encoding.UTF8.GetString(t.m_bytes);
			if (s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
			t.m_text = s;
			t.name = name;
			return t;
		}

		static void ReadPngSize(string file, out int w, out int h)
		{
			w = h = 1;
			byte[] b = new byte[24];
			using (FileStream fs = File.OpenRead(file))
				if (fs.Read(b, 0, 24) < 24) return;
			if (b[12] != 'I' || b[13] != 'H' || b[14] != 'D' || b[15] != 'R') return;
			w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
			h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
		}

		internal static Texture2D MakeTexture(string name, int w, int h)
		{
			Texture2D t = new Texture2D(Math.Max(1, w), Math.Max(1, h));
			t.name = name;
			return t;
		}

		internal static AudioClip MakeClip(string name, float length)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.length = length;
			return c;
		}
	}

	// JSON -> objects, the way Unity's serializer fills fields (ui.md 5.2).
	internal static class JsonMapper
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Type t;
			if (s_types.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(name, false);
				if (t != null) break;
			}
			s_types[name] = t;
			return t;
		}

		internal static Object LoadRoot(JsonElement e, Type type, string name)
		{
			object o = Map(e, type, "", 0);
			Object obj = o as Object;
			if (obj != null)
			{
				JsonElement n;
				if (!(e.ValueKind == JsonValueKind.Object && e.TryGetProperty("name", out n) && n.ValueKind == JsonValueKind.String))
					obj.name = name;
			}
			return obj;
		}

		static object Create(Type type)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateSilently(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			object o = RuntimeHelpers.GetUninitializedObject(type);
			if (o is Object) typeof(Object).GetConstructor(Type.EmptyTypes).Invoke(o, null);   // instance id, registry
			return o;
		}

		static FieldInfo FindField(Type t, string name)
		{
			for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
			{
				FieldInfo f = c.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsLiteral) return f;
			}
			return null;
		}

		static readonly Dictionary<Type, string[]> s_positional = new Dictionary<Type, string[]>
		{
			{ typeof(Vector2), new[] { "x", "y" } },
			{ typeof(Vector3), new[] { "x", "y", "z" } },
			{ typeof(Vector4), new[] { "x", "y", "z", "w" } },
			{ typeof(Quaternion), new[] { "x", "y", "z", "w" } },
			{ typeof(Color), new[] { "r", "g", "b", "a" } },
			{ typeof(Color32), new[] { "r", "g", "b", "a" } },
			{ typeof(Rect), new[] { "x", "y", "width", "height" } },
		};

		internal static object Map(JsonElement e, Type type, string where, int depth)
		{
			if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			Type under = Nullable.GetUnderlyingType(type);
			if (under != null) return Map(e, under, where, depth);
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(object)) return e.ValueKind == JsonValueKind.String ? e.GetString() : (object)e.GetRawText();
			if (type.IsEnum) return MapEnum(e, type);
			if (type == typeof(bool))
			{
				if (e.ValueKind == JsonValueKind.True) return true;
				if (e.ValueKind == JsonValueKind.False) return false;
				if (e.ValueKind == JsonValueKind.Number) return e.GetDouble() != 0;
				return bool.Parse(e.GetString());
			}
			if (type == typeof(char))
			{
				if (e.ValueKind == JsonValueKind.Number) return (char)e.GetInt32();
				string s = e.GetString();
				return string.IsNullOrEmpty(s) ? '\0' : s[0];
			}
			if (type.IsPrimitive || type == typeof(decimal))
			{
				double d = e.ValueKind == JsonValueKind.Number ? e.GetDouble()
					: e.ValueKind == JsonValueKind.True ? 1 : e.ValueKind == JsonValueKind.False ? 0
					: double.Parse(e.GetString(), CultureInfo.InvariantCulture);
				if (type == typeof(float)) return (float)d;
				if (type == typeof(double)) return d;
				if (type == typeof(long) && e.ValueKind == JsonValueKind.Number && e.TryGetInt64(out long l)) return l;
				if (type == typeof(ulong) && e.ValueKind == JsonValueKind.Number && e.TryGetUInt64(out ulong ul)) return ul;
				if (type == typeof(uint) && e.ValueKind == JsonValueKind.Number && e.TryGetUInt32(out uint ui)) return ui;
				return Convert.ChangeType(Math.Round(d), type, CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				if (e.ValueKind != JsonValueKind.Array)
				{
					Array one = Array.CreateInstance(et, 1);
					one.SetValue(Map(e, et, where + "[0]", depth + 1), 0);
					return one;
				}
				Array arr = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement x in e.EnumerateArray()) { arr.SetValue(Map(x, et, where + "[" + i + "]", depth + 1), i); i++; }
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				if (e.ValueKind == JsonValueKind.Array)
				{
					int i = 0;
					foreach (JsonElement x in e.EnumerateArray()) list.Add(Map(x, et, where + "[" + i++ + "]", depth + 1));
				}
				else list.Add(Map(e, et, where, depth + 1));
				return list;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>) && e.ValueKind == JsonValueKind.Object)
			{
				Type[] ga = type.GetGenericArguments();
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (JsonProperty p in e.EnumerateObject())
				{
					object k = ga[0] == typeof(string) ? p.Name : ga[0].IsEnum ? Enum.Parse(ga[0], p.Name, true) : Convert.ChangeType(p.Name, ga[0], CultureInfo.InvariantCulture);
					dict[k] = Map(p.Value, ga[1], where + "." + p.Name, depth + 1);
				}
				return dict;
			}
			if (typeof(Object).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.String)
			{
				// a resource path of that type
				string p = e.GetString();
				if (string.IsNullOrEmpty(p)) return null;
				Object o = Resources.Load(p, type);
				if (o == null) Debug.LogWarning("Resources: \"" + p + "\" (" + type.Name + ") not found for " + where);
				return o;
			}
			string[] pos;
			if (type.IsValueType && e.ValueKind == JsonValueKind.Array && s_positional.TryGetValue(type, out pos))
			{
				object box = Activator.CreateInstance(type);
				if (type == typeof(Color)) SetMember(box, "a", 1f);
				int i = 0;
				foreach (JsonElement x in e.EnumerateArray())
				{
					if (i >= pos.Length) break;
					Type mt = MemberType(type, pos[i]);
					if (mt != null) SetMember(box, pos[i], Map(x, mt, where, depth + 1));
					i++;
				}
				return box;
			}
			if (e.ValueKind != JsonValueKind.Object)
			{
				Debug.LogWarning("Resources: JSON " + e.ValueKind + " can't fill " + type.Name + " at " + where);
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}

			// engine assets written inline
			if (type.IsAssignableFrom(typeof(Texture2D)) && type != typeof(Object))
				return Resources.MakeTexture(Str(e, "name"), Resources.GetInt(e, "width", 1), Resources.GetInt(e, "height", 1));
			if (type == typeof(AudioClip))
				return Resources.MakeClip(Str(e, "name"), Resources.GetFloat(e, "length", 1f));
			if (type == typeof(TextAsset))
			{
				TextAsset ta = new TextAsset();
				ta.m_text = Str(e, "text");
				ta.name = Str(e, "name");
				return ta;
			}

			// an object: struct or class, fields by exact name ("$type" picks a subclass)
			Type actual = type;
			JsonElement tn;
			if (e.TryGetProperty("$type", out tn) && tn.ValueKind == JsonValueKind.String)
			{
				Type t2 = FindType(tn.GetString());
				if (t2 != null && type.IsAssignableFrom(t2)) actual = t2;
			}
			if (actual.IsAbstract || actual.IsInterface)
			{
				Debug.LogWarning("Resources: abstract " + actual.Name + " at " + where);
				return null;
			}
			if (actual.IsValueType)
			{
				object box = Activator.CreateInstance(actual);
				if (actual == typeof(Color)) SetMember(box, "a", 1f);
				foreach (JsonProperty p in e.EnumerateObject())
				{
					Type mt = MemberType(actual, p.Name);
					if (mt != null) SetMember(box, p.Name, Map(p.Value, mt, where + "." + p.Name, depth + 1));
				}
				return box;
			}
			object inst = Create(actual);
			Fill(inst, e, where, depth);
			return inst;
		}

		internal static void Fill(object inst, JsonElement e, string where, int depth)
		{
			Type actual = inst.GetType();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				if (p.Name == "$type") continue;
				FieldInfo f = FindField(actual, p.Name);
				if (f == null)
				{
					Object uo = inst as Object;
					if (p.Name == "name" && uo != null) { uo.name = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText(); continue; }
					continue;   // unknown keys are ignored, as Unity's serializer does
				}
				try { f.SetValue(inst, Map(p.Value, f.FieldType, where + "." + p.Name, depth + 1)); }
				catch (Exception ex) { Debug.LogWarning("Resources: field " + actual.Name + "." + p.Name + " at " + where + ": " + ex.Message); }
			}
			Cloner.Normalize(inst, depth);
			ScriptableObject so = inst as ScriptableObject;
			if (so != null) so.SendMessageInternal("OnEnable");
		}

		static string Str(JsonElement e, string key)
		{
			JsonElement v;
			return e.TryGetProperty(key, out v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
		}

		static object MapEnum(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Number)
				return Enum.ToObject(type, e.TryGetInt64(out long l) ? l : (long)e.GetDouble());
			string s = e.GetString();
			long n;
			if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n)) return Enum.ToObject(type, n);
			return Enum.Parse(type, s, true);
		}

		static Type MemberType(Type t, string name)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f.FieldType;
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.CanWrite ? p.PropertyType : null;
		}

		static void SetMember(object box, string name, object value)
		{
			Type t = box.GetType();
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) { f.SetValue(box, value); return; }
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.CanWrite) p.SetValue(box, value);
		}
	}
}
