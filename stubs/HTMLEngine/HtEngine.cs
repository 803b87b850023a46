// Replaces the HTMLEngine library's core: the engine entry points (device and logger registration,
// link colours, compiling html into text runs, laying runs out in lines), HtColor, and the device,
// font and logger bases a host implements.
// Supported html: text (entities decoded, line ends read as spaces), <font color=#rrggbb>...</font>,
// <br>, <a href=...>...</a>. Other tags are skipped with a warning.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HTMLEngine.Representation;

namespace HTMLEngine
{
	public enum HtLogLevel { Warning }

	public abstract class HtLogger
	{
		public abstract void Log(HtLogLevel level, string message);
	}

	// A font at one size, measured by the device that made it.
	public abstract class HtFont
	{
		public readonly int Size;

		protected HtFont(string face, int size)
		{
			Size = size;
		}

		public abstract int LineHeight { get; }

		public abstract int Measure(string text);
	}

	public abstract class HtDevice
	{
		public abstract HtFont LoadFont(string face, int size);
	}

	public struct HtColor
	{
		public byte R, G, B, A;

		public HtColor(byte r, byte g, byte b, byte a)
		{
			R = r; G = g; B = b; A = a;
		}

		// "#RRGGBB", opaque; anything else throws FormatException.
		public static HtColor Parse(string text)
		{
			if (text == null || text.Length != 7 || text[0] != '#')
				throw new FormatException("Not a #RRGGBB colour: " + text);
			int rgb = Convert.ToInt32(text.Substring(1), 16);
			return new HtColor((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
		}
	}

	public static class HtEngine
	{
		static HtLogger Logger;
		static HtDevice Device;
		// Kept for hosts that show hover and pressed states; nothing here has a pointer to hover.
		public static HtColor LinkHoverColor;
		public static float LinkPressedFactor;
		// Text outside any <font> tag: white, in the device's "default" face at size 16.
		static readonly HtColor DefaultColor = new HtColor(255, 255, 255, 255);
		const string DefaultFontFace = "default";
		const int DefaultFontSize = 16;

		public static void RegisterLogger(HtLogger logger) { Logger = logger; }

		public static void RegisterDevice(HtDevice device) { Device = device; }

		internal static void Log(HtLogLevel level, string message)
		{
			if (Logger != null) Logger.Log(level, message);
		}

		// Runs in document order; a <br> gives a run with Break set and no text.
		public static List<HtRun> Compile(string html)
		{
			List<HtRun> runs = new List<HtRun>();
			Stack<HtColor> colors = new Stack<HtColor>();
			HtColor color = DefaultColor;
			string href = null;
			StringBuilder text = new StringBuilder();
			html = html ?? string.Empty;
			for (int i = 0; i < html.Length; i++)
			{
				int end = html[i] == '<' ? html.IndexOf('>', i) : -1;
				if (end < 0)
				{
					text.Append(html[i] == '\n' || html[i] == '\r' ? ' ' : html[i]);
					continue;
				}
				AddText(runs, text, color, href);
				string tag = html.Substring(i + 1, end - i - 1).Trim();
				string name = Regex.Match(tag, @"^/?\w*").Value.ToLowerInvariant();
				i = end;
				if (name == "br")
					runs.Add(new HtRun { Text = string.Empty, Break = true, Color = color, Size = DefaultFontSize });
				else if (name == "font")
				{
					colors.Push(color);
					string value = Attribute(tag, "color");
					try { if (value != null) color = HtColor.Parse(value); }
					catch (FormatException e) { Log(HtLogLevel.Warning, e.Message); }
				}
				else if (name == "/font") { if (colors.Count > 0) color = colors.Pop(); }
				else if (name == "a") href = Attribute(tag, "href") ?? string.Empty;
				else if (name == "/a") href = null;
				else Log(HtLogLevel.Warning, "Unsupported html tag <" + tag + ">");
			}
			AddText(runs, text, color, href);
			return runs;
		}

		static void AddText(List<HtRun> runs, StringBuilder text, HtColor color, string href)
		{
			if (text.Length == 0) return;
			runs.Add(new HtRun { Text = System.Net.WebUtility.HtmlDecode(text.ToString()), Color = color, Href = href, Size = DefaultFontSize });
			text.Length = 0;
		}

		static string Attribute(string tag, string name)
		{
			Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""']+))", RegexOptions.IgnoreCase);
			if (!m.Success) return null;
			for (int g = 1; g <= 3; g++)
				if (m.Groups[g].Success) return m.Groups[g].Value;
			return null;
		}

		// Greedy layout, character by character: a run is split where the next character would pass
		// maxLineWidth (<= 0: no limit; a line always takes at least one character), and a <br> starts
		// a new line. Lines past maxLineCount (> 0) are dropped. Each piece of a run gets its font, X
		// and Width; a line's Height is the tallest line height in it, its Width the sum of pieces.
		public static List<HtLine> Layout(List<HtRun> runs, int maxLineWidth, int maxLineCount)
		{
			if (Device == null) throw new InvalidOperationException("No HtDevice registered");
			List<HtLine> lines = new List<HtLine>();
			HtLine line = new HtLine();
			lines.Add(line);
			foreach (HtRun run in runs)
			{
				HtFont font = Device.LoadFont(DefaultFontFace, run.Size);
				line.Height = Math.Max(line.Height, font.LineHeight);
				if (run.Break)
				{
					if ((line = NewLine(lines, maxLineCount)) == null) break;
					line.Height = font.LineHeight;
					continue;
				}
				int start = 0, width = 0;
				for (int k = 0; k < run.Text.Length && line != null; k++)
				{
					int w = font.Measure(run.Text.Substring(k, 1));
					if (maxLineWidth > 0 && line.Width + width + w > maxLineWidth && (line.Width > 0 || k > start))
					{
						AddPiece(line, run, font, start, k);
						if ((line = NewLine(lines, maxLineCount)) == null) break;
						line.Height = font.LineHeight;
						start = k;
						width = 0;
					}
					width += w;
				}
				if (line == null) break;
				AddPiece(line, run, font, start, run.Text.Length);
			}
			if (lines.Count > 1 && lines[lines.Count - 1].Runs.Count == 0) lines.RemoveAt(lines.Count - 1);
			return lines;
		}

		static HtLine NewLine(List<HtLine> lines, int maxLineCount)
		{
			if (maxLineCount > 0 && lines.Count >= maxLineCount) return null;
			HtLine line = new HtLine();
			lines.Add(line);
			return line;
		}

		static void AddPiece(HtLine line, HtRun run, HtFont font, int start, int end)
		{
			if (end <= start) return;
			string text = run.Text.Substring(start, end - start);
			HtRun piece = new HtRun { Text = text, Color = run.Color, Href = run.Href, Size = run.Size,
				Font = font, X = line.Width, Width = font.Measure(text) };
			line.Runs.Add(piece);
			line.Width += piece.Width;
		}
	}
}
