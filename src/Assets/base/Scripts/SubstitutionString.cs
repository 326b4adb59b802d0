using System.Collections.Generic;
using System.Text;

// The {Key} markers of a text element: substitutions[i] is the key of the i-th marker, subobjects[i] the value shown in its place.
public class SubstitutionString
{
	public delegate object GetDataCallback (string key);

	public string[] substitutions;	// null when the text has no markers
	public object[] subobjects;

	private SubstitutionString () {
	}

	public SubstitutionString (ref string text) {
		List<int> markers = FindMarkers (text ?? string.Empty);
		if (markers.Count == 0) {
			return;
		}
		this.substitutions = new string[markers.Count / 2];
		this.subobjects = new object[this.substitutions.Length];
		for (int i = 0; i < this.substitutions.Length; i++) {
			int open = markers [2 * i];
			this.substitutions [i] = text.Substring (open + 1, markers [2 * i + 1] - open - 1);
		}
	}

	public string GetFullString (ref string text) {
		if (text == null) {
			return string.Empty;
		}
		List<int> markers = FindMarkers (text);
		StringBuilder full = new StringBuilder ();
		int last = 0;
		for (int i = 0; i < markers.Count / 2; i++) {
			if (this.subobjects == null || i >= this.subobjects.Length) {
				break;
			}
			full.Append (text, last, markers [2 * i] - last);
			if (this.subobjects [i] != null) {
				full.Append (this.subobjects [i].ToString ());
			}
			last = markers [2 * i + 1] + 1;
		}
		full.Append (text, last, text.Length - last);
		return full.ToString ();
	}

	public string Update (GetDataCallback getData, ref string text) {
		if (this.substitutions != null) {
			for (int i = 0; i < this.substitutions.Length; i++) {
				object val = getData (this.substitutions [i]);
				if (val != null) {
					this.subobjects [i] = val;
				}
			}
		}
		return this.GetFullString (ref text);
	}

	public SubstitutionString Clone () {
		SubstitutionString copy = new SubstitutionString ();
		if (this.substitutions != null) {
			copy.substitutions = (string[])this.substitutions.Clone ();
			copy.subobjects = (object[])this.subobjects.Clone ();
		}
		return copy;
	}

	// index pairs (open, close) of every "{Key}" with a non-empty key holding no brace
	private static List<int> FindMarkers (string text) {
		List<int> markers = new List<int> ();
		int open = -1;
		for (int i = 0; i < text.Length; i++) {
			if (text [i] == '{') {
				open = i;
			} else if (text [i] == '}' && open != -1) {
				if (i > open + 1) {
					markers.Add (open);
					markers.Add (i);
				}
				open = -1;
			}
		}
		return markers;
	}
}
