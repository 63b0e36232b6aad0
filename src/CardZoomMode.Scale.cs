using UnityEngine;

public partial class CardZoomMode
{
	public abstract partial class ZoomModeCameraBase
	{
		/// <summary>
		/// カード全体が画面に収まる拡大率（カードの四隅のアンカーを画面座標にして求める）
		/// </summary>
		public void CalcCardScale(out Vector3 scale)
		{
			Vector3 leftBottom = this.m_camera.WorldToScreenPoint(this.m_cardAnchorLeftBottom.position);
			Vector3 rightTop = this.m_camera.WorldToScreenPoint(this.m_cardAnchorRightTop.position);
			float width = Mathf.Abs(rightTop.x - leftBottom.x);
			float height = Mathf.Abs(rightTop.y - leftBottom.y);
			// Screen size over card size on the tighter axis; a zero-sized card gives 1. A 400x800
			// card on a 1080x1920 screen gives min(2.7, 2.4) = 2.4.
			float rate = (width <= 0f || height <= 0f) ? 1f : Mathf.Min((float)Screen.width / width, (float)Screen.height / height);
			scale = new Vector3(rate, rate, 1f);
		}
	}
}
