// What the host shows of the game as text: the visible UI (`screen`), one state line (`state`), the playing sounds
// (`audio`), and where a UI element sits on the screen (`click`).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

static class Screens
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// ---- UI elements ----

	static List<UIElement> Roots()
	{
		UISystem ui = (UISystem)UnityEngine.Object.FindObjectOfType(typeof(UISystem));
		if (ui == null) return new List<UIElement>();
		return new List<UIElement>(UISystem.instance.elements);
	}

	// Every element shown now: enabled with all its ancestors, depth-first in the order the UI was loaded.
	static void Visible(UIElement e, List<UIElement> into)
	{
		if (e == null || e.isDummy || !e.enabled) return;
		into.Add(e);
		if (e.children != null)
			foreach (UIElement c in e.children) Visible(c, into);
	}

	static List<UIElement> VisibleElements()
	{
		List<UIElement> list = new List<UIElement>();
		foreach (UIElement root in Roots()) Visible(root, list);
		return list;
	}

	static string Shown(UIElement e)
	{
		string text = e.text ?? "";
		if (e.subString != null && e.subString.substitutions != null)
		{
			string copy = text;
			text = e.subString.GetFullString(ref copy);
		}
		text = Regex.Replace(text, "<#[0-9A-Fa-f]{6}>|</?#>", "");
		return text.Replace("\r", "").Replace("\n", "\\n").Trim();
	}

	public static string Text()
	{
		StringBuilder sb = new StringBuilder();
		foreach (UIElement e in VisibleElements())
		{
			ShellScene.Bar(e, sb);   // stat bars
			if (!e.isFont) continue;
			string t = Shown(e);
			if (t.Length > 0) sb.Append(e.name).Append(": ").Append(t).Append('\n');
		}
		GuiTexts(sb);   // the immediate-mode GUI
		foreach (BitmapTextRenderer r in (BitmapTextRenderer[])UnityEngine.Object.FindObjectsOfType(typeof(BitmapTextRenderer)))
		{
			if (string.IsNullOrEmpty(r.text)) continue;
			sb.Append(Path(r.transform)).Append(": ").Append(r.text.Replace("\n", "\\n")).Append('\n');
		}
		string s = sb.ToString().TrimEnd('\n');
		return s.Length > 0 ? s : "(nothing on screen)";
	}

	// The texts that the last frame's OnGUI drew (GUI Label, Box, Button, Window), in the order drawn.
	public static void GuiTexts(StringBuilder sb)
	{
		foreach (string t in GUI.DrawnTexts()) sb.Append("GUI: ").Append(t.Replace("\n", "\\n")).Append('\n');
	}

	static string Path(Transform t)
	{
		string p = t.name;
		for (t = t.parent; t != null; t = t.parent) p = t.name + "/" + p;
		return p;
	}

	// The centre of the top-most shown element of that name, in screen pixels from the bottom left.
	static readonly FieldInfo rectField = typeof(UIElement).GetField("rect", BindingFlags.Instance | BindingFlags.NonPublic);

	public static Vector2? CentreOf(string name)
	{
		UIElement best = null;
		foreach (UIElement e in VisibleElements())
			if (e.name == name && !e.disabled && (best == null || e.depth < best.depth)) best = e;
		if (best == null) return null;

		// UIElement.GetAt: a child's rect is tested in its parent's frame, shifted by each ancestor's x, y (y down)
		Rect r = (Rect)rectField.GetValue(best);
		float gx = r.x + r.width / 2f, gy = r.y + r.height / 2f;
		for (UIElement p = best.parent; p != null; p = p.parent)
		{
			gx += p.x;
			gy += p.y;
		}

		// UISystem.ScreenToGUIPoint inverted: GUI y is up from the bottom of the GUI area
		UISystem ui = UISystem.instance;
		float s = Math.Min(Screen.width / ui.guiWidth, Screen.height / ui.guiHeight);
		float sx = gx * s + (Screen.width - s * ui.guiWidth) / 2f;
		float sy = (ui.guiHeight - gy) * s + (Screen.height - s * ui.guiHeight) / 2f;
		return new Vector2(sx, sy);
	}

	// ---- state ----

	public static string State()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("scene=").Append(Application.loadedLevelName);
		ShellManager shell = ShellManager.instance;
		sb.Append(" page=").Append(shell != null && shell.currentPage != null ? shell.currentPage.name : "-");
		sb.Append(" game=").Append(PersistentData.instance != null ? PersistentData.gameState.ToString() : "-");
		Rider(sb);
		ShellScene.State(sb);   // camera spot, boarder
		SaveData save = SaveDataInterface.curSaveData;
		sb.Append(" money=").Append(save != null ? save.money.ToString(Inv) : "-");
		sb.Append(" medals=").Append(save != null ? save.medals.ToString(Inv) : "-");
		return sb.ToString();
	}

	// The rider of a run (the shell's boarder is not one).
	static void Rider(StringBuilder sb)
	{
		if (MainStage.instance == null) return;
		GameObject player = MainStage.instance.GetLocalPlayer();
		Skater sk = player != null ? player.GetComponent<Skater>() : null;
		if (sk == null) return;
		Vector3 p = sk.transform.position;
		sb.Append(" rider=").Append(sk.lState);
		sb.Append(" pos=").Append(string.Format(Inv, "({0:F1},{1:F1},{2:F1})", p.x, p.y, p.z));
		sb.Append(" speed=").Append(sk.speed.ToString("F1", Inv));
		if (sk.tracker != null)
		{
			sb.Append(" score=").Append(sk.tracker.GetTotalScore());
			sb.Append(" combo=").Append(sk.tracker.currentComboScore);
		}
		RunItem run = PersistentData.instance != null ? PersistentData.instance.currentRunItem : null;
		if (run != null) sb.Append(" timeLeft=").Append(run.GetRunTimer());
	}

	// ---- audio ----

	public static string Audio()
	{
		StringBuilder sb = new StringBuilder();
		foreach (AudioSource a in (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)))
		{
			if (!a.isPlaying) continue;
			sb.Append(Path(a.transform)).Append(": ").Append(a.clip != null ? a.clip.name : "-");
			sb.Append(string.Format(Inv, " volume={0:F2} pitch={1:F2}", a.volume, a.pitch));
			sb.Append(a.loop ? " loop" : "").Append(Sound.Filters(a)).Append('\n');   // filters
		}
		string s = sb.ToString().TrimEnd('\n');
		return s.Length > 0 ? s : "(no sound playing)";
	}
}
