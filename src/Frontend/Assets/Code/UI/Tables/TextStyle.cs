/*
 * Serializable text-style record. It has a copy constructor and a helper that formats the first
 * three color components as a six-digit hex string.
 */
using System;

[Serializable]
public class TextStyle
{
	public TextStyle ()
	{
	}

	/// <summary>
	/// Copies field by field. The color array is duplicated element by element, so the copy never
	/// shares the source's array. A source with no color gets a new three-element array of zeros.
	/// </summary>
	public TextStyle (TextStyle style)
	{
		this.from = style.from;
		this.to = style.to;
		this.font = style.font;
		this.size = style.size;
		if (style.color != null) {
			this.color = new float[style.color.Length];
			for (int i = 0; i < this.color.Length; ++i) {
				this.color [i] = style.color [i];
			}
		} else {
			this.color = new float[3];
		}

		this.leading = style.leading;
		this.tracking = style.tracking;
		this.baselineShift = style.baselineShift;
		this.allCaps = style.allCaps;
		this.scaleHorz = style.scaleHorz;
		this.scaleVert = style.scaleVert;
	}

	/// <summary>
	/// Truncates each of the first three components to int and formats it as two uppercase hex
	/// digits, so components are expected in 0–255: {255, 128.7, 0} gives "FF8000". A null or
	/// shorter array gives "000000".
	/// </summary>
	public String GetColorHex ()
	{
		if (color != null && color.Length > 2) {
			return ((int)color [0]).ToString ("X2") + ((int)color [1]).ToString ("X2") + ((int)color [2]).ToString ("X2");
		}

		return "000000";
	}

	public int from;
	public int to;
	public string font;
	public string trueFont;
	public float size;
	public float[] color;
	public float leading;
	public int tracking;
	public float baselineShift;
	public bool allCaps;
	/// <summary>
	/// Horizontal and vertical scale both default to 100.
	/// </summary>
	public float scaleHorz = 100;
	public float scaleVert = 100;
}
