using System;
using System.Collections.Generic;
using HTMLEngine.Representation;
using UnityEngine;

namespace HTMLEngine.Custom
{
	// Html text shown as child UILabels. Setting html compiles it and queues this page on
	// HTMLEngineManager, which calls RenderContent on a later frame. The page's origin is its
	// top-left corner at this object's position; lines go down.
	public class CustomHTML : MonoBehaviour
	{
		public int depth;

		public int maxLineWidth;

		// 0 means no limit.
		public int maxLineCount;

		public Action<CustomHTML> onContentUpdated;

		public Action<CustomHTML, string> onLinkClicked;

		private string _html = string.Empty;

		private List<HtRun> _runs = new List<HtRun>();

		private List<GameObject> _labels = new List<GameObject>();

		private int _pageWidth;

		private int _pageHeight;

		public int pageWidth
		{
			get { return _pageWidth; }
		}

		public int pageHeight
		{
			get { return _pageHeight; }
		}

		public string html
		{
			get { return _html; }
			set
			{
				_html = value ?? string.Empty;
				_runs = HtEngine.Compile(_html);
				HTMLEngineManager.instance.AddFinishedLoadHtml(this);
			}
		}

		// Replaces the labels of the previous render with one label per laid-out piece of text; a
		// link piece gets a collider and calls onLinkClicked with its href when clicked.
		public void RenderContent()
		{
			foreach (GameObject old in _labels)
			{
				if (old != null)
				{
					old.SetActive(false);
					Destroy(old);
				}
			}
			_labels.Clear();

			int top = 0;
			int width = 0;
			foreach (HtLine line in HtEngine.Layout(_runs, maxLineWidth, maxLineCount))
			{
				foreach (HtRun run in line.Runs)
				{
					AddLabel(run, top, line.Height);
				}
				top += line.Height;
				width = Mathf.Max(width, line.Width);
			}
			_pageWidth = width;
			_pageHeight = top;

			if (onContentUpdated != null)
			{
				onContentUpdated(this);
			}
		}

		private void AddLabel(HtRun run, int top, int lineHeight)
		{
			GameObject go = NGUITools.AddChild(gameObject);
			go.name = "htmlText" + _labels.Count;
			// A widget's rect is centred on its transform.
			go.transform.localPosition = new Vector3(run.X + run.Width / 2f, -(top + lineHeight / 2f), 0f);

			UILabel label = go.AddComponent<UILabel>();
			label.text = run.Text;
			label.fontSize = run.Size;
			label.width = run.Width;
			label.height = lineHeight;
			label.depth = depth;
			label.color = new Color(run.Color.R / 255f, run.Color.G / 255f, run.Color.B / 255f, run.Color.A / 255f);
			CustomFont font = run.Font as CustomFont;
			if (font != null)
			{
				label.trueTypeFont = font.font;
			}

			if (run.Href != null)
			{
				BoxCollider box = go.AddComponent<BoxCollider>();
				box.size = new Vector3(run.Width, lineHeight, 0f);
				string href = run.Href;
				UIEventListener.Get(go).onClick = (clicked) =>
				{
					if (onLinkClicked != null)
					{
						onLinkClicked(this, href);
					}
				};
			}
			_labels.Add(go);
		}
	}
}
