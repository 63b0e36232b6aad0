/*
 * Builds .png image paths under fixed folders and sets the colour or alpha of renderer materials
 * and exSprite instances.
 */
using UnityEngine;

public static class DieEventUtils
{
	/// <summary>
	/// Joins prefix, name and extension; for example "abc" gives "event/dietrich/team/abc.png". The
	/// banner, emblem and leader paths use this same folder, while GetDImagePath leaves out
	/// "team/".
	/// </summary>
	public static string GetBannerPath(string imgName)
	{
		const string flag_path = "event/dietrich/team/";
		return flag_path + imgName + ".png";
	}
	
	public static string GetDImagePath(string imgName)
	{
		const string flag_path = "event/dietrich/";
		return flag_path + imgName + ".png";
	}

    public static string GetEmblemImagePath(string imgName)
    {
        const string emblem_path = "event/dietrich/team/";
        return emblem_path + imgName + ".png";
    }

    public static string GetLeaderImagePath(string imgName)
    {
        const string leader_path = "event/dietrich/team/";
        return leader_path + imgName + ".png";
    }
	
	public static void SetRendererColor(Renderer renderer, Color color)
	{
		// In Unity, reading renderer.material gives that renderer its own material instance, so
		// the colour change affects only this renderer.
		Material mat = renderer.material;
		if (mat == null) {
			return;
		}
		mat.color = color;
	}
	
	public static void SetRendererAlpha(Renderer renderer, float val)
	{
		Material mat = renderer.material;
		if (mat == null) {
			return;
		}
		// Only alpha is replaced; for example (1, 0.2, 0.2, 1) with val 0.5 becomes (1, 0.2, 0.2,
		// 0.5).
		mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, val);
	}

	public static void SetSpriteColor(exSprite spr, Color color)
	{
		// A null sprite is skipped without any error.
		if (spr == null) {
			return;
		}
		spr.color = color;
	}
	
	public static void SetSpriteAlpha(exSprite spr, float val)
	{
		if (spr == null) {
			return;
		}
		spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, val);
	}
}
