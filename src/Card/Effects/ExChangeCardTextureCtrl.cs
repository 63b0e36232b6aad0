using UnityEngine;

/// <summary>
/// カードの絵を差し替えた(特定カードの別絵)ときに付ける.
/// 長方形の絵を正方形の面に貼るときは中央を切り出す.
/// </summary>
public class ExChangeCardTextureCtrl : MonoBehaviour
{
	private bool m_isConvertRectangleToSquare = false;

	public void SetConvertRectangleToSquareFlag(bool flag)
	{
		m_isConvertRectangleToSquare = flag;
		Apply();
	}

	private void Start()
	{
		Apply();
	}

	private void Apply()
	{
		if (!m_isConvertRectangleToSquare) {
			return;
		}
		Renderer r = GetComponent<Renderer>();
		if (r == null || r.material == null || r.material.mainTexture == null) {
			return;
		}
		Texture tex = r.material.mainTexture;
		int w = tex.width;
		int h = tex.height;
		if (w <= 0 || h <= 0 || w == h) {
			return;
		}
		int side = Mathf.Min(w, h);
		Vector2 scale = new Vector2((float)side / w, (float)side / h);
		Vector2 offset = new Vector2((1f - scale.x) * 0.5f, (1f - scale.y) * 0.5f);
		r.material.mainTextureScale = scale;
		r.material.mainTextureOffset = offset;
	}
}
