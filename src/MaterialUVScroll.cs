/*
 * Scrolls the main texture offset of the shared material by speedX and speedY per second and wraps
 * each axis into 0 to 1; every object using that material sees the change.
 */
using UnityEngine;

public class MaterialUVScroll : MonoBehaviour 
{
	[SerializeField]
	private float speedY = 1.0f;
	[SerializeField]
	private float speedX = 1.0f;

	// Update is called once per frame
	void Update ()
	{
		Vector2 pos = renderer.sharedMaterial.mainTextureOffset;

		pos.x = Mathf.Repeat(pos.x + speedX * Time.deltaTime, 1.0f);
		pos.y = Mathf.Repeat(pos.y + speedY * Time.deltaTime, 1.0f);

		renderer.sharedMaterial.mainTextureOffset = pos;
	}
}
