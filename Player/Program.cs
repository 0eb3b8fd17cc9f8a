using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The start: does the engine player's part. Registers a builder per scene name, loads the first scene,
	/// runs frames and reads one command a line from standard input until "quit" or the end of input:
	///   click &lt;object&gt; · call &lt;object&gt; &lt;Component&gt;.&lt;Method&gt; [args] · key &lt;name&gt; · type &lt;object&gt; &lt;text&gt;
	///   · wait &lt;seconds&gt; · screen · quit
	/// Tests use the same code (Run, Boot, Execute).
	/// </summary>
	public static class Program
	{
		/// <summary>The scenes the code loads, by name, and their builders (Player/Scenes/*Scene.cs).</summary>
		public static readonly (string Name, Action Build)[] Scenes =
		{
			("intro", IntroScene.Build),
			("mainmenu", MainMenuScene.Build),
			("test1", BattleScene.Build),
			("tutorial", TutorialScene.Build),
		};

		public const string FirstScene = "intro";
		/// <summary>Frames run after each command so its result shows.</summary>
		public const int SettleFrames = 5;

		public static int Main(string[] args)
		{
			return Run(Console.In, Console.Out);
		}

		/// <summary>Boots, then runs the commands of the input; the log goes to the output too. Returns the exit code.</summary>
		public static int Run(TextReader input, TextWriter output)
		{
			Engine.Log = output;
			Boot();
			string line;
			while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
			{
				if (!Execute(line, output)) break;
			}
			output.Flush();
			return 0;
		}

		/// <summary>Registers the scene builders (again is harmless).</summary>
		public static void RegisterScenes()
		{
			foreach (var scene in Scenes) Engine.RegisterScene(scene.Name, scene.Build);
		}

		/// <summary>Registers the scenes, loads the first one and runs a few frames.</summary>
		public static void Boot()
		{
			RegisterScenes();
			Engine.LoadLevel(FirstScene);
			Engine.Steps(SettleFrames);
		}

		/// <summary>Runs one command line. Returns false on quit (or when the game asked to quit).</summary>
		public static bool Execute(string line, TextWriter output)
		{
			line = (line ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			output.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			try
			{
				switch (verb)
				{
					case "quit": return false;
					case "click": Click(rest, output); break;
					case "call": Call(rest, output); break;
					case "key": Key(rest); break;
					case "type": TypeText(rest, output); break;
					case "wait": Wait(rest, output); break;
					case "screen": output.Write(ScreenText()); break;
					default: output.WriteLine("unknown command: " + verb); break;
				}
			}
			catch (Exception e)
			{
				output.WriteLine("error: " + e.Message);
			}
			return !Engine.QuitRequested;
		}

		// ---------------------------------------------------------------- commands

		static GameObject Require(string name, TextWriter output)
		{
			GameObject go = SceneKit.Find(Unquote(name));
			if (go == null) output.WriteLine("no object: " + name);
			return go;
		}

		/// <summary>A left click: NGUI objects get OnPress(true), OnPress(false), OnClick; world objects a mouse press
		/// at their screen point for one frame, released the next.</summary>
		public static void Click(string name, TextWriter output)
		{
			GameObject go = Require(name, output);
			if (go == null) return;
			if (IsUI(go))
			{
				// As the kit's ray would: a label or sprite without a collider passes the click to its button.
				for (Transform t = go.transform; t != null; t = t.parent)
				{
					if (t.GetComponent<Collider>() == null && t.GetComponent<UIButton>() == null) continue;
					go = t.gameObject;
					break;
				}
				UICamera.hoveredObject = go;
				UICamera.Notify(go, "OnPress", true);
				Engine.Step();
				UICamera.Notify(go, "OnPress", false);
				UICamera.Notify(go, "OnClick", null);
				Engine.Step();
				UICamera.hoveredObject = null;
			}
			else
			{
				Camera cam = Camera.main;
				Collider col = go.GetComponent<Collider>();
				Vector3 point = col != null && col.enabled ? col.bounds.center : go.transform.position;
				if (cam != null) Input.SetMousePosition(cam.WorldToScreenPoint(point));
				Input.SetMouseButton(0, true);
				Engine.Step();
				Input.SetMouseButton(0, false);
				Engine.Step();
			}
			Engine.Steps(SettleFrames);
		}

		// An NGUI object: a widget or button itself, or a collider under a panel.
		static bool IsUI(GameObject go)
		{
			if (go.GetComponent<UIWidget>() != null || go.GetComponent<UIButton>() != null) return true;
			if (go.GetComponent<Collider>() == null) return false;
			return go.GetComponentInParent<UIPanel>() != null;
		}

		/// <summary>call &lt;object&gt; &lt;Component&gt;.&lt;Method&gt; [args]: what a button's wiring would call.</summary>
		public static void Call(string rest, TextWriter output)
		{
			List<string> tokens = Tokenize(rest);
			int at = -1;
			GameObject go = null;
			for (int i = 1; i < tokens.Count && go == null; i++)
			{
				if (!IsMemberToken(tokens[i])) continue;
				go = SceneKit.Find(string.Join(" ", tokens.Take(i)));
				at = i;
			}
			if (go == null)
			{
				output.WriteLine("no object or Component.Method in: " + rest);
				return;
			}
			string[] member = tokens[at].Split('.');
			string[] args = tokens.Skip(at + 1).ToArray();
			Component comp = go.GetComponents<Component>().FirstOrDefault(c => TypeNames(c.GetType()).Contains(member[0]));
			if (comp == null)
			{
				output.WriteLine("no component " + member[0] + " on " + go.name);
				return;
			}
			MethodInfo method = null;
			object[] values = null;
			for (Type k = comp.GetType(); k != null && method == null; k = k.BaseType)
			{
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (m.Name != member[1]) continue;
					object[] converted = ConvertArgs(m.GetParameters(), args);
					if (converted == null) continue;
					method = m;
					values = converted;
					break;
				}
			}
			if (method == null)
			{
				output.WriteLine("no method " + member[0] + "." + member[1] + " taking " + args.Length + " argument(s)");
				return;
			}
			object result = null;
			try { result = method.Invoke(comp, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			if (result is IEnumerator && comp is MonoBehaviour) ((MonoBehaviour)comp).StartCoroutine((IEnumerator)result);
			Engine.Steps(SettleFrames);
		}

		static bool IsMemberToken(string token)
		{
			string[] parts = token.Split('.');
			return parts.Length == 2 && parts.All(p => p.Length > 0 && p.All(ch => char.IsLetterOrDigit(ch) || ch == '_'));
		}

		static IEnumerable<string> TypeNames(Type t)
		{
			for (; t != null; t = t.BaseType) yield return t.Name;
		}

		// Object names become the GameObject (or its component of the parameter's type); literals the parameter's type.
		static object[] ConvertArgs(ParameterInfo[] ps, string[] args)
		{
			int required = ps.Count(p => !p.IsOptional);
			if (args.Length < required || args.Length > ps.Length) return null;
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (i >= args.Length) { values[i] = ps[i].DefaultValue; continue; }
				object v;
				if (!TryConvert(args[i], ps[i].ParameterType, out v)) return null;
				values[i] = v;
			}
			return values;
		}

		static bool TryConvert(string arg, Type type, out object value)
		{
			value = null;
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (arg == "null" && !type.IsValueType) return true;
			if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				GameObject go = SceneKit.Find(arg);
				if (go == null) return false;
				if (type == typeof(GameObject) || type == typeof(UnityEngine.Object)) value = go;
				else value = go.GetComponent(type);
				return value != null;
			}
			try
			{
				if (type == typeof(string) || type == typeof(object)) value = arg;
				else if (type.IsEnum) value = Enum.Parse(type, arg, true);
				else if (type == typeof(bool)) value = bool.Parse(arg);
				else if (type == typeof(Vector3))
				{
					float[] f = arg.Split(',').Select(s => float.Parse(s, inv)).ToArray();
					value = new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0f);
				}
				else value = System.Convert.ChangeType(arg, type, inv);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>The named key or button held for one frame (released the next).</summary>
		public static void Key(string name)
		{
			Input.Tap(Unquote(name));
			Engine.Step();
			Engine.Step();
			Engine.Steps(SettleFrames);
		}

		/// <summary>type &lt;object&gt; &lt;text&gt;: sets a UIInput's value, a popup list's choice or a slider's value (a number).</summary>
		public static void TypeText(string rest, TextWriter output)
		{
			List<string> tokens = Tokenize(rest);
			for (int i = 1; i <= tokens.Count; i++)
			{
				GameObject go = SceneKit.Find(string.Join(" ", tokens.Take(i)));
				UIInput input = go != null ? go.GetComponent<UIInput>() : null;
				UIPopupList popup = go != null ? go.GetComponent<UIPopupList>() : null;
				UISlider slider = go != null ? go.GetComponent<UISlider>() : null;
				if (input == null && slider != null)
				{
					// As moving the slider to that value does (its onChange runs).
					float v;
					string text = string.Join(" ", tokens.Skip(i));
					if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
					{
						output.WriteLine("not a number: " + text);
						return;
					}
					slider.value = v;
					Engine.Steps(SettleFrames);
					return;
				}
				if (input == null && popup != null)
				{
					// A popup list's choice, as picking one of its items sets it.
					popup.value = string.Join(" ", tokens.Skip(i));
					Engine.Steps(SettleFrames);
					return;
				}
				if (input == null) continue;
				input.value = string.Join(" ", tokens.Skip(i));
				Engine.Steps(SettleFrames);
				return;
			}
			output.WriteLine("no input field in: " + rest);
		}

		public static void Wait(string seconds, TextWriter output)
		{
			float s;
			if (!float.TryParse(seconds, NumberStyles.Float, CultureInfo.InvariantCulture, out s))
			{
				output.WriteLine("not a number: " + seconds);
				return;
			}
			Engine.Run(s);
		}

		/// <summary>The renderer's stand-in: the active objects in some camera's view as an indented tree, with their
		/// visible text and sprite, disabled buttons marked and clickable world objects (tiles, units) with their place.</summary>
		public static string ScreenText()
		{
			StringBuilder sb = new StringBuilder();
			List<Camera> cameras = Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Camera>())
				.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
			foreach (GameObject root in Engine.Roots())
				if (root.activeInHierarchy) Print(root.transform, 0, sb, cameras);
			return sb.ToString();
		}

		// An orthographic camera sees orthographicSize * 2 high and that times its aspect wide around itself.
		static bool InView(Vector3 position, List<Camera> cameras)
		{
			foreach (Camera cam in cameras)
			{
				Vector3 p = cam.WorldToScreenPoint(position);
				if (p.x >= 0f && p.x <= Screen.width && p.y >= 0f && p.y <= Screen.height) return true;
			}
			return false;
		}

		// An object is printed when something of it is seen or heard, or when it holds such an object.
		static void Print(Transform t, int depth, StringBuilder sb, List<Camera> cameras)
		{
			if (!InView(t.position, cameras)) return;
			// A widget or panel faded out (alpha 0) is not seen, nor is what it holds.
			UIRect rect = t.GetComponent<UIRect>();
			if (rect != null && rect.enabled && rect.alpha <= 0f) return;
			StringBuilder line = new StringBuilder();
			foreach (Component c in t.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled) continue;
				if (c is UILabel) line.Append(" \"").Append(OneLine(((UILabel)c).text)).Append('"');
				else if (c is TMPro.TextMeshPro && ((TMPro.TextMeshPro)c).color.a > 0f) line.Append(" \"").Append(OneLine(((TMPro.TextMeshPro)c).text)).Append('"');
				else if (c is UISprite && !string.IsNullOrEmpty(((UISprite)c).spriteName)) line.Append(" [").Append(((UISprite)c).spriteName).Append(']');
				else if (c is tk2dSprite && ((tk2dSprite)c).CurrentSprite.name != null) line.Append(" [").Append(((tk2dSprite)c).CurrentSprite.name).Append(']');
				else if (c is Awesomium.Unity.WebUIComponent && ((Awesomium.Unity.WebUIComponent)c).Source != null)
				{
					Awesomium.Unity.WebUIComponent web = (Awesomium.Unity.WebUIComponent)c;
					line.Append(" <").Append(web.Source.IsFile ? web.Source.LocalPath : web.Source.ToString()).Append(web.PageText == null ? " (no page)>" : ">");
				}
				else if (c is UIButton && !((UIButton)c).isEnabled) line.Append(" (disabled)");
				else if (c is AudioSource && ((AudioSource)c).isPlaying && ((AudioSource)c).clip != null) line.Append(" (playing ").Append(((AudioSource)c).clip.name).Append(')');
			}
			// A clickable world object (not under the UI's camera): where it is, so units show on their tiles.
			bool ui = t.root.GetComponentsInChildren<UICamera>(true).Length > 0;
			if (t.GetComponent<Collider>() != null && !IsUI(t.gameObject) && !ui)
				line.Append(" @").Append((int)Math.Round(t.position.x)).Append(',').Append((int)Math.Round(t.position.y));
			StringBuilder children = new StringBuilder();
			// The UI's objects as they stand on the screen, top to bottom.
			foreach (Transform child in ui ? t.Cast<Transform>().OrderByDescending(c => c.position.y) : t.Cast<Transform>())
				if (child.gameObject.activeSelf) Print(child, depth + 1, children, cameras);
			if (line.Length == 0 && children.Length == 0) return;
			sb.Append(' ', depth * 2).Append(t.name).Append(line).AppendLine();
			sb.Append(children);
		}

		static string OneLine(string text)
		{
			return (text ?? "").Replace("\r", "").Replace("\n", "\\n");
		}

		// ---------------------------------------------------------------- parsing

		static string Unquote(string s)
		{
			s = s.Trim();
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
		}

		// Words split at spaces; "double quotes" keep spaces in one word.
		static List<string> Tokenize(string s)
		{
			List<string> tokens = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in s)
			{
				if (ch == '"') { quoted = !quoted; any = true; continue; }
				if (ch == ' ' && !quoted)
				{
					if (any) tokens.Add(cur.ToString());
					cur.Clear();
					any = false;
					continue;
				}
				cur.Append(ch);
				any = true;
			}
			if (any) tokens.Add(cur.ToString());
			return tokens;
		}
	}
}
