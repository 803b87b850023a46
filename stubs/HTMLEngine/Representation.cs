// Replaces the HTMLEngine library's representation classes: the compiled text runs and the lines
// the layout puts them in.
using System.Collections.Generic;

namespace HTMLEngine.Representation
{
	// Text in one colour, font and link (Href null when not a link). Break marks a <br>.
	// Font, X (from the line's left) and Width are set on the pieces a layout makes.
	public class HtRun
	{
		public string Text;
		public HtColor Color;
		public string Href;
		public int Size;
		public bool Break;
		public HtFont Font;
		public int X;
		public int Width;
	}

	public class HtLine
	{
		public readonly List<HtRun> Runs = new List<HtRun>();
		public int Width;
		public int Height;
	}
}
