// The start: boots the game in the engine stand-in and runs script commands (../shared/DESIGN.md, "The start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Game
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// Unity's launch: a fresh player loop whose first scene is `scene`.
	public static void Boot(string scene = "PreShell")
	{
		StaticState.RecordOnce();
		EngineLoop.Reset();          // the old objects go first: their OnDisable/OnDestroy may still touch the game's statics
		StaticState.Restore();
		EngineLoop.SceneBuilder = Scenes.Build;
		EngineLoop.LoadScene(scene);
	}

	// Runs the commands of a script, one a line; returns everything they printed, log lines included.
	public static string Run(string scriptText)
	{
		TextWriter console = Console.Out;
		StringWriter captured = new StringWriter();
		Console.SetOut(new Tee(console, captured));
		try
		{
			foreach (string raw in scriptText.Split('\n'))
				Command(raw);
		}
		finally
		{
			Console.Out.Flush();
			Console.SetOut(console);
		}
		return captured.ToString();
	}

	static void Command(string raw)
	{
		string line = raw;
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		line = line.Trim();
		if (line.Length == 0) return;
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (a[0])
			{
			case "frames": Frames(int.Parse(a[1], Inv)); break;
			case "seconds": Frames((int)Math.Round(float.Parse(a[1], Inv) * 60f)); break;
			case "tap": Tap(new Vector2(F(a[1]), F(a[2]))); break;
			case "touch": Input.SetTouch(int.Parse(a[1], Inv), Phase(a[2]), new Vector2(F(a[3]), F(a[4]))); break;
			case "key": Input.SetKey(Key(a[1]), Down(a[2])); break;
			case "press": Input.SetKey(Key(a[1]), true); EngineLoop.Frame(); Input.SetKey(Key(a[1]), false); EngineLoop.Frame(); break;
			case "tilt": Input.SetAcceleration(new Vector3(F(a[1]), F(a[2]), F(a[3]))); break;
			case "click": Click(line.Substring(5).Trim()); break;
			case "screen": Print(Screens.Text() + Sound.Drawn()); break;   // and what is drawn
			case "state": Print(Screens.State()); break;
			case "audio": Print(Screens.Audio()); break;
			case "tool": Print(Tools.Run(a[1..])); break;
			default: Print("unknown command: " + line); break;
			}
		}
		catch (IndexOutOfRangeException)
		{
			Print("missing argument: " + line);
		}
		catch (FormatException)
		{
			Print("bad argument: " + line);
		}
		catch (Exception e)
		{
			// what escaped the player loop; the script goes on, as a player would
			Print("exception in \"" + line + "\": " + e);
		}
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Frame();
	}

	// A finger down on one frame and up on the next, at the same place.
	static void Tap(Vector2 p)
	{
		Input.SetTouch(0, TouchPhase.Began, p);
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Ended, p);
		EngineLoop.Frame();
	}

	public static void Click(string name)
	{
		Vector2? p = Screens.CentreOf(name);
		if (p == null && Array.IndexOf(GUI.DrawnTexts(), name) >= 0)
		{
			// a GUI button of that text: pressed in the next frame's OnGUI
			GUI.SetButtonPress(name);
			EngineLoop.Frame();
			return;
		}
		if (p == null)
		{
			Print("click: no enabled UI element or GUI text \"" + name + "\"");
			return;
		}
		Tap(p.Value);
	}

	static float F(string s) { return float.Parse(s, Inv); }

	static bool Down(string s)
	{
		if (s == "down") return true;
		if (s == "up") return false;
		throw new FormatException();
	}

	static TouchPhase Phase(string s)
	{
		switch (s)
		{
		case "down": return TouchPhase.Began;
		case "move": return TouchPhase.Moved;
		case "up": return TouchPhase.Ended;
		}
		throw new FormatException();
	}

	static KeyCode Key(string s)
	{
		KeyCode k;
		if (s.Length == 1 && Enum.TryParse("Alpha" + s, out k)) return k;
		if (Enum.TryParse(s, true, out k)) return k;
		throw new FormatException();
	}

	static void Print(string text)
	{
		if (text.Length > 0) Console.Out.WriteLine(text);
	}

	// Writes to the console and to the text that Run returns.
	class Tee : TextWriter
	{
		readonly TextWriter a, b;
		public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
		public override Encoding Encoding { get { return a.Encoding; } }
		public override void Write(char value) { a.Write(value); b.Write(value); }
		public override void Write(string value) { a.Write(value); b.Write(value); }
		public override void WriteLine(string value) { a.WriteLine(value); b.WriteLine(value); }
		public override void Flush() { a.Flush(); b.Flush(); }
	}
}
