/*
 * Serializable plain data holding two integer bounds, from and to, and an integer alignment value.
 */
using System;

[Serializable]
public class ParagraphStyle
{
	public ParagraphStyle ()
	{
	}

	public int from;
	public int to;
	public int alignment;
}
