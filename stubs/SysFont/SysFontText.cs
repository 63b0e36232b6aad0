// Stands in for the SysFont plug-in (text drawn by the device's own fonts into a texture), written from the calls
// that src/ makes. A plain stand-in: it draws nothing and keeps what is set (text, colour, size, limits, alignment,
// pivot). The measures are computed from the text, the font size and the limits: a half-width character (ASCII,
// half-width kana) is half the font size wide, any other character the font size; a line is the font size high;
// a multi-line text wraps at MaxWidthPixels and breaks at '\n'; the height stops at MaxHeightPixels.
using System.Collections.Generic;
using UnityEngine;

public static class SysFont
{
	public enum Alignment
	{
		LEFT = 0,
		MIDDLE_CENTER = 1,
		RIGHT = 2,
	}
}

public class SysFontText : MonoBehaviour
{
	public enum PivotAlignment
	{
		TopLeft, TopCenter, TopRight,
		MiddleLeft, Middle, MiddleRight,
		BottomLeft, BottomCenter, BottomRight,
		// the other names that the files give the same pivots
		UpperLeft = TopLeft,
		MIDDLE_LEFT = MiddleLeft,
		RIGHT_ALIGNMENT = MiddleRight,
		LowerCenter = BottomCenter,
	}

	[SerializeField] protected string _text = "";
	[SerializeField] protected int _fontSize = 16;
	[SerializeField] protected Color _fontColor = Color.white;
	[SerializeField] protected int _maxWidthPixels = 2048;
	[SerializeField] protected int _maxHeightPixels = 2048;
	[SerializeField] protected bool _isMultiLine = true;
	[SerializeField] protected SysFont.Alignment _alignment = SysFont.Alignment.LEFT;
	[SerializeField] protected PivotAlignment _pivot = PivotAlignment.Middle;

	public string Text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public int FontSize
	{
		get { return _fontSize; }
		set { _fontSize = value; }
	}

	public Color FontColor
	{
		get { return _fontColor; }
		set { _fontColor = value; }
	}

	public int MaxWidthPixels
	{
		get { return _maxWidthPixels; }
		set { _maxWidthPixels = value; }
	}

	public int MaxHeightPixels
	{
		get { return _maxHeightPixels; }
		set { _maxHeightPixels = value; }
	}

	public bool IsMultiLine
	{
		get { return _isMultiLine; }
		set { _isMultiLine = value; }
	}

	public SysFont.Alignment Alignment
	{
		get { return _alignment; }
		set { _alignment = value; }
	}

	public PivotAlignment Pivot
	{
		get { return _pivot; }
		set { _pivot = value; }
	}

	public int TextWidthPixels
	{
		get { int w, h; GetPreBoundsSize(_text, out w, out h); return w; }
	}

	public int TextHeightPixels
	{
		get { int w, h; GetPreBoundsSize(_text, out w, out h); return h; }
	}

	// the size that a text would take with this object's font size and limits
	public void GetPreBoundsSize(string text, out int width, out int height)
	{
		List<float> lines = new List<float>();
		foreach(string paragraph in (text ?? "").Split('\n'))
		{
			float line = 0f;
			foreach(char c in paragraph)
			{
				float w = (c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F)) ? _fontSize * 0.5f : _fontSize;
				if(_isMultiLine && _maxWidthPixels > 0 && line > 0f && line + w > _maxWidthPixels)
				{
					lines.Add(line);
					line = 0f;
				}
				line += w;
			}
			lines.Add(line);
		}
		float maxLine = 0f;
		foreach(float l in lines) maxLine = Mathf.Max(maxLine, l);
		width = Mathf.CeilToInt(maxLine);
		height = string.IsNullOrEmpty(text) ? 0 : lines.Count * _fontSize;
		if(_maxWidthPixels > 0) width = Mathf.Min(width, _maxWidthPixels);
		if(_maxHeightPixels > 0) height = Mathf.Min(height, _maxHeightPixels);
	}

	// drawing the text into its texture: nothing is drawn here
	public void UpdateText()
	{
	}

	public void Redraw()
	{
	}

	public void RefleshMaterialColor()
	{
	}

	public void UpdateScale()
	{
	}
}

// a SysFontText whose quad the caller sizes (the height that its text is drawn to fit)
public class SysFontText_exDiv : SysFontText
{
	float m_vertexHeight;

	public bool IsUserVertex { get; set; }

	public void ReCalcVertex(float height)
	{
		m_vertexHeight = height;
	}
}
