using System.Collections.Generic;
using UnityEngine;

namespace HTMLEngine.Custom
{
	// The game's HTML device: fonts use the UI font (UIManager.instance.uiFont) when one is loaded and
	// are measured from their size, since the engine's Font carries no glyph metrics.
	public class CustomDevice : HtDevice
	{
		private Dictionary<string, CustomFont> _fonts = new Dictionary<string, CustomFont>();

		public override HtFont LoadFont(string face, int size)
		{
			Font uiFont = UIManager.instance.uiFont;
			if (uiFont != null)
			{
				face = uiFont.name;
			}
			string key = face + "/" + size;
			CustomFont font;
			if (!_fonts.TryGetValue(key, out font))
			{
				font = new CustomFont(face, size, uiFont);
				_fonts[key] = font;
			}
			return font;
		}
	}

	// Every character advances by the font size and a line is one font size tall, the same cells a
	// UILabel lays its characters in.
	public class CustomFont : HtFont
	{
		public readonly Font font;

		public CustomFont(string face, int size, Font font) : base(face, size)
		{
			this.font = font;
		}

		public override int LineHeight
		{
			get { return Size; }
		}

		public override int Measure(string text)
		{
			return string.IsNullOrEmpty(text) ? 0 : text.Length * Size;
		}
	}
}
