// Stand-in for the game engine's scripting API (UnityEngine): Resources (assets read from Resources/<path>.json in the
// output folder), and the engine's field serialization used by Instantiate and by the asset reader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if (path == null) return null;
			Object o;
			if (s_cache.TryGetValue(path, out o) && o) return o;
			o = AssetReader.Read(path);
			if (o != null) s_cache[path] = o;
			return o;
		}
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in s_cache.Where(e => ReferenceEquals(e.Value, assetToUnload)).Select(e => e.Key).ToArray()) s_cache.Remove(key);
		}
		internal static void ClearCache() { s_cache.Clear(); }

		internal static Object As(Object o, Type type)
		{
			if (o == null || type == null) return o;
			if (type.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return null;
		}
	}

	// The engine's serialization rule and the copies made with it (Instantiate).
	internal static class Cloner
	{
		/// <summary>
		/// Nesting stops after 7 levels in this stub, while Unity's serializer goes down to a depth
		/// of 10 before it stops and warns.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static readonly Type[] s_engineStructs = { typeof(Vector2), typeof(Vector3), typeof(Quaternion), typeof(Color), typeof(Rect), typeof(Bounds), typeof(LayerMask) };

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object);
		}

		// Public instance fields and [SerializeField] non-public ones (every field for the engine's own types), of serializable types.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] found;
			if (s_fields.TryGetValue(type, out found)) return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type k = type; k != null && !IsEngineBase(k); k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					bool marked = f.IsDefined(typeof(SerializeField), false);
					if (!marked && f.Name.IndexOf('<') >= 0) continue;
					if (!engine && !f.IsPublic && !marked) continue;
					if (!IsSerializable(f.FieldType, true)) continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_fields[type] = found;
			return found;
		}

		internal static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || s_engineStructs.Contains(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
			if (IsList(t)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
			return IsSerializableClass(t);
		}
		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		static bool IsSerializableClass(Type t)
		{
			return (t.IsClass || (t.IsValueType && !t.IsPrimitive)) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
				&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly;
		}

		// Arrays and lists are never null, nested serializable classes are created.
		internal static void FillDefaults(object target) { FillDefaults(target, 0); }
		static void FillDefaults(object target, int depth)
		{
			if (target == null || depth > MaxDepth) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object v = f.GetValue(target);
				if (v == null)
				{
					if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
					else if (IsSerializableClass(t) && t.IsClass && depth < MaxDepth)
					{
						object inner = Activator.CreateInstance(t, true);
						FillDefaults(inner, depth + 1);
						f.SetValue(target, inner);
					}
				}
				else if (IsSerializableClass(t) && t.IsClass) FillDefaults(v, depth + 1);
				else if (v is IList && depth < MaxDepth)
				{
					Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
					if (!IsSerializableClass(e) || !e.IsClass) continue;
					IList items = (IList)v;
					for (int i = 0; i < items.Count; i++)
					{
						if (items[i] == null) items[i] = Activator.CreateInstance(e, true);
						FillDefaults(items[i], depth + 1);
					}
				}
			}
		}

		// A type named in data ("Unit", "ScenarioDescription+Reinforcement", "TMPro.TextMeshPro"): the game's, the kits' or the engine's.
		internal static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Type found;
			if (s_types.TryGetValue(name, out found)) return found;
			found = Search(name);
			if (found == null)
			{
				LoadReferences();
				found = Search(name);
			}
			if (found != null) s_types[name] = found;
			return found;
		}

		static Type Search(string name)
		{
			string dotted = name.Replace('+', '.');
			Type found = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (IsPlatform(a.GetName().Name)) continue;
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				foreach (Type t in types)
				{
					if (t.FullName == null) continue;
					if (t.FullName == name || t.FullName.Replace('+', '.') == dotted) return t;
					if (t.Name == name && (found == null || !typeof(Object).IsAssignableFrom(found))) found = t;
				}
			}
			return found;
		}

		static bool IsPlatform(string assembly)
		{
			return assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly == "mscorlib" || assembly == "netstandard"
				|| assembly.StartsWith("Newtonsoft") || assembly.StartsWith("xunit");
		}

		// The game's assemblies load lazily: load everything the loaded ones reference, so their types can be named.
		static void LoadReferences()
		{
			HashSet<string> seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !IsPlatform(a.GetName().Name)));
			while (queue.Count > 0)
			{
				foreach (AssemblyName r in queue.Dequeue().GetReferencedAssemblies())
				{
					if (IsPlatform(r.Name) || !seen.Add(r.Name)) continue;
					try { queue.Enqueue(Assembly.Load(r)); }
					catch (Exception) { }
				}
			}
		}

		// ---- Instantiate

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go != null || comp != null)
			{
				GameObject src = go ?? comp.gameObject;
				Dictionary<Object, Object> map = new Dictionary<Object, Object>();
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				GameObject copy = CloneTree(src, map, pairs);
				copy.name = src.name + "(Clone)";
				copy.transform.localPosition = position ?? src.transform.position;
				copy.transform.localRotation = rotation ?? src.transform.rotation;
				foreach (KeyValuePair<Component, Component> p in pairs)
				{
					CopyFields(p.Key, p.Value, map, 0);
					if (p.Key is Behaviour) ((Behaviour)p.Value).enabledFlag = ((Behaviour)p.Key).enabledFlag;
				}
				Engine.Adopt(copy);
				return go != null ? (Object)copy : (Object)map[comp];
			}
			Object clone;
			if (original is Material) clone = new Material((Material)original);
			else if (original is ScriptableObject)
			{
				clone = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, clone, new Dictionary<Object, Object>(), 0);
			}
			else
			{
				clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				clone.destroyed = false;
			}
			clone.name = original.name + "(Clone)";
			if (clone is ScriptableObject) Engine.CallMessage(clone, "OnEnable");
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.gameObjectRef = dst;
				dst.components.Add(d);
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			foreach (Transform child in src.transform.children)
			{
				if (child.gameObject.destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map, pairs);
				cc.transform.parentRef = dst.transform;
				dst.transform.children.Add(cc.transform);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
			if (depth == 0) FillDefaults(dst);
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || s_engineStructs.Contains(t)) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (IsList(t))
			{
				IList list = (IList)Activator.CreateInstance(t);
				Type e = t.GetGenericArguments()[0];
				foreach (object item in (IList)v) list.Add(CopyValue(item, e, map, depth + 1));
				return list;
			}
			if (depth >= MaxDepth) return null;
			object inner = Activator.CreateInstance(t, true);
			CopyFields(v, inner, map, depth + 1);
			return inner;
		}
	}

	// Reads Resources/<path>.json (or .txt) from the output folder: a ScriptableObject or other asset ("$type" at the root),
	// a prefab ("$type": "GameObject"), otherwise a TextAsset holding the whole file.
	internal static class AssetReader
	{
		class Context
		{
			public string path;
			public GameObject root;
		}

		internal static Object Read(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Path.Combine(dir, path + ".json");
			if (!File.Exists(file)) file = Path.Combine(dir, path + ".txt");
			if (!File.Exists(file)) file = Path.Combine(dir, path + ".bytes");
			if (!File.Exists(file)) return null;
			string text = File.ReadAllText(file);
			string name = Path.GetFileName(path);
			JObject root = null;
			if (file.EndsWith(".json"))
			{
				try { root = JToken.Parse(text) as JObject; }
				catch (JsonException) { root = null; }
			}
			if (root == null || root["$type"] == null) return new TextAsset(text) { name = name };

			Context ctx = new Context { path = path };
			Type type = Cloner.FindType((string)root["$type"]);
			if (type == null)
			{
				Warn(ctx, "unknown type " + root["$type"]);
				return null;
			}
			if (type == typeof(GameObject))
			{
				List<KeyValuePair<Object, JObject>> pending = new List<KeyValuePair<Object, JObject>>();
				GameObject go = BuildNode(root, name, pending, ctx);
				ctx.root = go;
				foreach (KeyValuePair<Object, JObject> p in pending) Fill(p.Key, p.Value, ctx);
				foreach (KeyValuePair<Object, JObject> p in pending) Cloner.FillDefaults(p.Key);
				return go;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			Fill(asset, root, ctx);
			Cloner.FillDefaults(asset);
			if (asset is ScriptableObject) Engine.CallMessage(asset, "OnEnable");
			return asset;
		}

		static void Warn(Context ctx, string message)
		{
			Console.Error.WriteLine("Resources/" + ctx.path + ": " + message);
		}

		static GameObject BuildNode(JObject j, string defaultName, List<KeyValuePair<Object, JObject>> pending, Context ctx)
		{
			GameObject go = new GameObject((string)j["name"] ?? defaultName, false);
			if (j["layer"] != null) go.layer = (int)j["layer"];
			if (j["tag"] != null && (string)j["tag"] != "") go.tag = (string)j["tag"];
			if (j["active"] != null) go.activeSelfFlag = (bool)j["active"];
			JToken pos = j["localPosition"] ?? j["position"];
			if (pos != null) go.transform.localPosition = (Vector3)ReadValue(pos, typeof(Vector3), ctx);
			if (j["localScale"] != null) go.transform.localScale = (Vector3)ReadValue(j["localScale"], typeof(Vector3), ctx);
			JToken rot = j["localRotation"] ?? j["rotation"];
			if (rot != null) go.transform.localRotation = (Quaternion)ReadValue(rot, typeof(Quaternion), ctx);
			JArray comps = j["components"] as JArray;
			if (comps != null)
			{
				foreach (JObject cj in comps.OfType<JObject>())
				{
					Type t = Cloner.FindType((string)cj["$type"]);
					if (t == null || !typeof(Component).IsAssignableFrom(t))
					{
						Warn(ctx, "unknown component type " + cj["$type"]);
						continue;
					}
					Component c = t == typeof(Transform) ? go.transform : go.GetComponent(t);
					if (c == null || c.GetType() != t)
					{
						c = (Component)Activator.CreateInstance(t, true);
						c.gameObjectRef = go;
						go.components.Add(c);
					}
					pending.Add(new KeyValuePair<Object, JObject>(c, cj));
				}
				foreach (Component c in go.components.ToArray())
				{
					foreach (RequireComponent rc in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
						foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
						{
							if (req == null || go.GetComponent(req) != null) continue;
							Component added = (Component)Activator.CreateInstance(req, true);
							added.gameObjectRef = go;
							go.components.Add(added);
							pending.Add(new KeyValuePair<Object, JObject>(added, new JObject()));
						}
				}
			}
			JArray children = j["children"] as JArray;
			if (children != null)
			{
				foreach (JObject ch in children.OfType<JObject>())
				{
					GameObject child = BuildNode(ch, "GameObject", pending, ctx);
					child.transform.parentRef = go.transform;
					go.transform.children.Add(child.transform);
				}
			}
			return go;
		}

		// Sets fields (the serialized ones; else a settable property) from a JSON object.
		static void Fill(object target, JObject j, Context ctx)
		{
			Type type = target.GetType();
			FieldInfo[] fields = Cloner.SerializedFields(type);
			foreach (JProperty p in j.Properties())
			{
				if (p.Name.StartsWith("$")) continue;
				if (p.Name == "enabled" && target is Behaviour)
				{
					((Behaviour)target).enabledFlag = (bool)p.Value;
					continue;
				}
				FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name);
				if (f != null)
				{
					f.SetValue(target, ReadValue(p.Value, f.FieldType, ctx));
					continue;
				}
				// Unity's serializer fills only serialized fields, but this stub also sets a
				// public, writable, non-indexed property of the same name when no serialized field
				// matches.
				PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
				{
					prop.SetValue(target, ReadValue(p.Value, prop.PropertyType, ctx));
					continue;
				}
				Warn(ctx, type.Name + " has no serialized field '" + p.Name + "'");
			}
		}

		static object ReadValue(JToken t, Type type, Context ctx)
		{
			if (t == null || t.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			JObject o = t as JObject;
			if (o != null && o["$ref"] != null)
			{
				if (ctx.root == null) { Warn(ctx, "$ref outside a prefab"); return null; }
				string path = (string)o["$ref"];
				Transform tr = path == "" ? ctx.root.transform : ctx.root.transform.Find(path);
				if (tr == null) { Warn(ctx, "$ref not found: " + path); return null; }
				if (type == typeof(GameObject)) return tr.gameObject;
				if (type.IsAssignableFrom(typeof(Transform))) return tr;
				return tr.gameObject.GetComponent(type);
			}
			if (o != null && o["$resource"] != null)
			{
				Object r = Resources.Load((string)o["$resource"]);
				if (r == null) Warn(ctx, "$resource not found: " + o["$resource"]);
				return Resources.As(r, type);
			}
			if (o != null && o["$placeholder"] != null)
			{
				Type pt = o["$type"] != null ? Cloner.FindType((string)o["$type"]) : type;
				string name = (string)o["$placeholder"];
				Object placeholder;
				if (pt == typeof(GameObject)) placeholder = new GameObject(name, false);
				else if (typeof(Component).IsAssignableFrom(pt))
				{
					GameObject holder = new GameObject(name, false);
					Component c = (Component)Activator.CreateInstance(pt, true);
					c.gameObjectRef = holder;
					holder.components.Add(c);
					Cloner.FillDefaults(c);
					placeholder = c;
				}
				else placeholder = (Object)Activator.CreateInstance(pt, true);
				placeholder.name = name;
				Fill(placeholder, o, ctx);
				return placeholder;
			}
			if (type == typeof(string)) return t.Type == JTokenType.String ? (string)t : t.ToString(Formatting.None);
			if (type.IsEnum)
			{
				if (t.Type == JTokenType.String) return Enum.Parse(type, (string)t, true);
				return Enum.ToObject(type, (long)t);
			}
			if (type.IsPrimitive) return t.ToObject(type);
			if (type == typeof(Color) && o != null)
				return new Color(Num(o, "r", 0f), Num(o, "g", 0f), Num(o, "b", 0f), Num(o, "a", 1f));
			if (type == typeof(Quaternion) && o != null && o["w"] == null)
				return Quaternion.Euler(Num(o, "x", 0f), Num(o, "y", 0f), Num(o, "z", 0f));
			if (type == typeof(LayerMask)) return (LayerMask)(o != null ? (int)(o["value"] ?? 0) : (int)t);
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				JArray arr = t as JArray ?? new JArray();
				Array a = Array.CreateInstance(e, arr.Count);
				for (int i = 0; i < arr.Count; i++) a.SetValue(ReadValue(arr[i], e, ctx), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JToken item in t as JArray ?? new JArray()) list.Add(ReadValue(item, e, ctx));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type)) { Warn(ctx, "cannot read a " + type.Name + " from " + t.ToString(Formatting.None)); return null; }
			if (o != null)
			{
				object inner = Activator.CreateInstance(type, true);
				if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
				{
					// The engine's structs: public fields by name (x, y, z, w, r, g, b, a, width, height).
					foreach (JProperty p in o.Properties())
					{
						FieldInfo f = type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
						if (f != null) f.SetValue(inner, p.Value.ToObject(f.FieldType));
					}
					return inner;
				}
				Fill(inner, o, ctx);
				return inner;
			}
			return t.ToObject(type);
		}

		static float Num(JObject o, string key, float fallback) { return o[key] != null ? (float)o[key] : fallback; }
	}
}
