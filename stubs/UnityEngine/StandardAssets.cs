// Stands in for the Unity engine's Standard Assets (Image Effects): a plain stand-in, not the engine. Nothing is drawn.
using UnityEngine;

public static class ImageEffects
{
	public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius) { }
}
