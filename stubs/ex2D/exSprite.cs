// Stands in for the ex2D plug-in's exSprite, exSpriteBorder and exSpriteFont (plain stand-ins: see exPlane.cs).
using UnityEngine;

public class exSprite : exSpriteBase
{
	[SerializeField] protected exAtlas atlas_;
	[SerializeField] protected int index_ = -1;
	[SerializeField] protected bool customSize_ = false;
	[SerializeField] protected Color color_ = Color.white;

	public exAtlas atlas
	{
		get { return atlas_; }
	}

	public int index
	{
		get { return index_; }
	}

	public bool customSize
	{
		get { return customSize_; }
		set { customSize_ = value; }
	}

	public Color color
	{
		get { return color_; }
		set { color_ = value; }
	}

	public void SetSprite(exAtlas atlas, int index, bool useTextureOffset = true)
	{
		atlas_ = atlas;
		index_ = index;
	}
}

public class exSpriteBorder : exSpriteBase
{
	[SerializeField] protected exGUIBorder guiBorder_;
	[SerializeField] protected exAtlas atlas_;
	[SerializeField] protected int index_ = -1;
	[SerializeField] protected Color color_ = Color.white;

	public exGUIBorder guiBorder
	{
		get { return guiBorder_; }
	}

	public exAtlas atlas
	{
		get { return atlas_; }
	}

	public int index
	{
		get { return index_; }
	}

	public Color color
	{
		get { return color_; }
		set { color_ = value; }
	}

	public void SetBorder(exGUIBorder guiBorder, exAtlas atlas, int index)
	{
		guiBorder_ = guiBorder;
		atlas_ = atlas;
		index_ = index;
	}
}

public class exSpriteFont : exSpriteBase
{
	[SerializeField] protected exBitmapFont fontInfo_;
	[SerializeField] protected string text_ = "";
	[SerializeField] protected float tracking_ = 0f;
	[SerializeField] protected Color topColor_ = Color.white;
	[SerializeField] protected Color botColor_ = Color.white;
	[SerializeField] protected bool useOutline_ = false;
	[SerializeField] protected float outlineWidth_ = 1f;
	[SerializeField] protected Color outlineColor_ = Color.black;
	[SerializeField] protected bool useShadow_ = false;
	[SerializeField] protected Color shadowColor_ = Color.black;

	public exBitmapFont fontInfo
	{
		get { return fontInfo_; }
		set { fontInfo_ = value; }
	}

	public string text
	{
		get { return text_; }
		set { text_ = value; }
	}

	public float tracking
	{
		get { return tracking_; }
		set { tracking_ = value; }
	}

	public Color topColor
	{
		get { return topColor_; }
		set { topColor_ = value; }
	}

	public Color botColor
	{
		get { return botColor_; }
		set { botColor_ = value; }
	}

	public bool useOutline
	{
		get { return useOutline_; }
		set { useOutline_ = value; }
	}

	public float outlineWidth
	{
		get { return outlineWidth_; }
		set { outlineWidth_ = value; }
	}

	public Color outlineColor
	{
		get { return outlineColor_; }
		set { outlineColor_ = value; }
	}

	public bool useShadow
	{
		get { return useShadow_; }
		set { useShadow_ = value; }
	}

	public Color shadowColor
	{
		get { return shadowColor_; }
		set { shadowColor_ = value; }
	}

	// the size of the text as the font lays it out: each line's x offset and width, and the box round all the
	// lines, placed by the anchor and scaled by scale (a character the font lacks takes no room)
	public void CalculateSize(out float[] lineOffsetX, out float[] lineWidths, out float minX, out float minY, out float maxX, out float maxY)
	{
		string[] lines = (text_ ?? "").Split('\n');
		lineOffsetX = new float[lines.Length];
		lineWidths = new float[lines.Length];
		float lineHeight = fontInfo_ != null ? fontInfo_.lineHeight : 0f;
		float maxWidth = 0f;
		for(int i = 0; i < lines.Length; i++)
		{
			float w = 0f;
			for(int c = 0; c < lines[i].Length; c++)
			{
				exBitmapFont.CharInfo info = fontInfo_ != null ? fontInfo_.GetCharInfo(lines[i][c]) : null;
				if(info == null) continue;
				w += info.xadvance + (c < lines[i].Length - 1 ? tracking_ : 0f);
			}
			lineWidths[i] = w * scale_.x;
			if(lineWidths[i] > maxWidth) maxWidth = lineWidths[i];
		}
		float totalHeight = lines.Length * lineHeight * scale_.y;
		int col = (int)anchor_ % 3;
		int row = (int)anchor_ / 3;
		for(int i = 0; i < lines.Length; i++)
		{
			lineOffsetX[i] = (maxWidth - lineWidths[i]) * col * 0.5f;
		}
		minX = -maxWidth * col * 0.5f + offset_.x;
		maxX = minX + maxWidth;
		maxY = totalHeight * row * 0.5f + offset_.y;
		minY = maxY - totalHeight;
	}
}
