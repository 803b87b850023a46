/*
 * Wraps a CustomHTML component added in Awake and passes it depth, line width and text. The text
 * becomes its HTML by running a Lua face-replacement function and wrapping the result in a black
 * font tag. When CustomHTML reports updated content, the stored callback finds this component on
 * the same GameObject and records the page size and the completion flag. It then notifies
 * onContentUpdateListener.
 */
using UnityEngine;
using System;
using HTMLEngine.Custom;
using HTMLEngine;
using HTMLEngine.Representation;

public class UICustomHTML : MonoBehaviour
{
	private string _text = string.Empty;
	
	private bool _needParse = true;
	
	private CustomHTML customHtml;
	
	public int depth;
	
	private int _maxLineWidth;
	
	private int _htmlWidth;
	
	private int _htmlHeight;
	
	private bool _parseComplete = false;
	
	public System.Action<UICustomHTML> onContentUpdateListener;
	
	/// <summary>
	/// The lambda captures no instance, so it locates the wrapper through GetComponent on the
	/// CustomHTML's GameObject.
	/// </summary>
	private System.Action<CustomHTML> onContentUpdated = (cHtml)=>{
		UICustomHTML uiCHtml = cHtml.GetComponent<UICustomHTML>();
		if(uiCHtml != null)
		{
			uiCHtml.parseComplete = true;
			uiCHtml.htmlWidth = cHtml.pageWidth;
			uiCHtml.htmlHeight = cHtml.pageHeight;
			
			if(uiCHtml.onContentUpdateListener != null)
			{
				uiCHtml.onContentUpdateListener(uiCHtml);
			}
		}
	};
	
	private System.Action<CustomHTML, string> onLinkClicked = (cHtml, linkText)=>{};

	public int maxLineWidth
	{
		set
		{
			this._maxLineWidth = value;
			// Before Awake the width is only stored; InitCustomHTML applies it later.
			if (customHtml != null)
			{
				customHtml.maxLineWidth = _maxLineWidth;
			}
		}
		
		get
		{
			return this._maxLineWidth;
		}
	}

	public string text
	{
		get
		{
			return this._text;
		}
		set
		{
			// The setter uses customHtml without a check, so Awake must have run first.
			this.parseComplete = false;
			this._text = value;
			if(needParse)
			{
				customHtml.html = this.ParseHtml(_text);
			}
			else
			{
				customHtml.html = this._text;
			}
		}
	}
	
	public bool needParse
	{
		get
		{
			return this._needParse;
		}
		set
		{
			this._needParse = value;
		}
	}
	
	public int htmlWidth
	{
		set
		{
			this._htmlWidth = value;
		}
		
		get
		{
			return this._htmlWidth;
		}
	}
	
	public int htmlHeight
	{
		set
		{
			this._htmlHeight = value;
		}
		
		get
		{
			return this._htmlHeight;
		}
	}
	
	public bool parseComplete
	{
		get
		{
			return this._parseComplete;
		}
		
		set
		{
			this._parseComplete = value;
		}
	}
	
	public int maxLineCount
	{
		get
		{
			// Before Awake, reads return 0 and writes are dropped.
			return (this.customHtml != null) ? this.customHtml.maxLineCount : 0;
		}
		set
		{
			if (this.customHtml != null)
			{
				this.customHtml.maxLineCount = value;
			}
		}
	}

	private void Awake()
	{
		this.InitCustomHTML();
	}

	private void InitCustomHTML()
	{
		this.customHtml = this.gameObject.AddComponent<CustomHTML>();
		this.customHtml.depth = this.depth;
		this.customHtml.maxLineWidth = this.maxLineWidth;
		// Awake always parses, whatever needParse holds, because only the text setter reads that
		// flag.
		this.customHtml.html = this.ParseHtml(text);
		this.customHtml.onContentUpdated = onContentUpdated;
		this.customHtml.onLinkClicked = onLinkClicked;
	}
	
	/// <summary>
	/// 讲文字转换为NGUI文字格式
	/// </summary>
	/// <param name="text">文字</param>
	/// <returns>NGUI文字格式</returns>
	private string ParseHtml(string text)
	{
		//替换表情符号
		object[] faceText = Singleleton<LuaManager>.instance.CallLuaFunction("ChatUtils.RepFace",1,1,text);
		return "<font color=#000000>" + faceText[0] + "</font>";
	}
}
