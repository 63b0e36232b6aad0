// Stands in for the ex2D plug-in (a 2D sprite renderer): its planes and sprites, written from the calls that
// src/ makes. A plain stand-in: it draws nothing, and keeps what is set (text, colours, sizes, atlas and index,
// anchor, offset, scale) and gives it back. The mesh of a sprite is built from what is set; with nothing drawn
// there is no mesh, so Commit() has nothing pending left to apply.
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public enum Anchor
	{
		TopLeft, TopCenter, TopRight,
		MidLeft, MidCenter, MidRight,
		BotLeft, BotCenter, BotRight,
		// the other names that the files give the same anchors
		TOP_CENTER = TopCenter,
		MIDDLE_LEFT = MidLeft,
		MID_CENTER = MidCenter,
		MID_RIGHT = MidRight,
		MIDDLE_RIGHT = MidRight,
		BOTTOM_CENTER = BotCenter,
	}

	[SerializeField] protected Anchor anchor_ = Anchor.MidCenter;
	[SerializeField] protected Vector2 offset_ = Vector2.zero;
	[SerializeField] protected float width_ = 0f;
	[SerializeField] protected float height_ = 0f;
	[SerializeField] protected Camera renderCamera_;

	public Anchor anchor
	{
		get { return anchor_; }
		set { anchor_ = value; }
	}

	public Vector2 offset
	{
		get { return offset_; }
		set { offset_ = value; }
	}

	public virtual float width
	{
		get { return width_; }
		set { width_ = value; }
	}

	public virtual float height
	{
		get { return height_; }
		set { height_ = value; }
	}

	public Camera renderCamera
	{
		get { return renderCamera_; }
		set { renderCamera_ = value; }
	}

	public virtual void Commit()
	{
	}
}

public class exSpriteBase : exPlane
{
	[SerializeField] protected Vector2 scale_ = Vector2.one;

	public Vector2 scale
	{
		get { return scale_; }
		set { scale_ = value; }
	}
}
