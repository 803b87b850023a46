// Replaces NGUI's UILabel: text in a widget rect, with [url=...]...[/url] links found by position.
//
// Layout rule used by GetUrlAtPosition (nothing is drawn):
// - Markup is not shown: "[url=X]", "[/url]", "[-]" and colour codes "[rrggbb]" / "[rrggbbaa]" are
//   removed; every other character (spaces included) is one visible character.
// - Each visible character fills a cell fontSize wide and fontSize tall. Cells run left to right from
//   the label's top-left corner (local x = -width/2, y = +height/2); a line ends at '\n' or when the
//   next cell would pass the right edge (width <= 0: no wrapping). Lines go down by fontSize.
// - The world position is brought into the label's local space; the cell under it gives the
//   character, and the url around that character is the answer (null when none).
using UnityEngine;

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public Font trueTypeFont;

	// Would add the characters to the dynamic font's glyph cache; nothing is drawn, so there is none.
	public void ExtendFont(string content)
	{
	}

	public string GetUrlAtPosition(Vector3 worldPos)
	{
		if (string.IsNullOrEmpty(text) || fontSize <= 0) return null;
		Vector3 local = transform.InverseTransformPoint(worldPos);
		float fx = local.x + width * 0.5f, fy = height * 0.5f - local.y;
		if (fx < 0f || fy < 0f) return null;
		int col = (int)(fx / fontSize), row = (int)(fy / fontSize);
		int perLine = width > 0 ? Mathf.Max(1, width / fontSize) : int.MaxValue;

		string url = null;
		int line = 0, x = 0;
		for (int i = 0; i < text.Length; )
		{
			int skip = MarkupLength(i, ref url);
			if (skip > 0) { i += skip; continue; }
			char c = text[i++];
			if (c == '\n') { line++; x = 0; continue; }
			if (x >= perLine) { line++; x = 0; }
			if (line == row && x == col) return url;
			if (line > row) return null;
			x++;
		}
		return null;
	}

	// Length of the markup tag at i (0 when none); a url tag sets or clears the current url.
	int MarkupLength(int i, ref string url)
	{
		if (text[i] != '[') return 0;
		int end = text.IndexOf(']', i);
		if (end < 0) return 0;
		string tag = text.Substring(i + 1, end - i - 1);
		if (tag.StartsWith("url=")) url = tag.Substring(4);
		else if (tag == "/url") url = null;
		else if (tag != "-" && !IsColour(tag)) return 0;
		return end - i + 1;
	}

	static bool IsColour(string tag)
	{
		if (tag.Length != 6 && tag.Length != 8) return false;
		foreach (char c in tag)
			if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}
}
