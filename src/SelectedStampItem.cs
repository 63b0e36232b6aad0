/*
 * Lets the player drag one selected stamp icon and drop it onto another slot. Setup must run
 * first, because it caches the icon transform and the original icon scale that SetTexture and the
 * press handlers use. A press records how far the touch is from the icon, moves keep that grab
 * point under the finger, and release raycasts along +z from the adjusted point. The callback then
 * receives this entry number with the hit SelectedStampItem, or with null when the hit has no such
 * component or nothing is hit. After any handled release the icon returns to its local origin.
 */
using System;
using UnityEngine;

/// <summary>
/// 選択したスタンプを移動させるアイテム
/// </summary>
public class SelectedStampItem : MonoBehaviour
{

	[SerializeField]
	private Renderer m_renderer;

	private Transform m_iconTransform;

	private int m_entryNo;

	public int EntryNo
	{
		get {return m_entryNo;}
	}

	private Transform m_transform;

	private float m_originScale;

	private Action<int, SelectedStampItem> m_onRelease;

	private bool m_isPressed;

	/// <summary>
	/// Cleared by SetEnable(false); while false, move and release input is ignored.
	/// </summary>
	private bool m_isEnable = true;

	private const float FLICK_KNOB_UP_POSITION = 7.0f;
	private const float FLICK_KNOB_DOWN_POSITION = -40.0f;

	private Vector3 m_currentPosition = Vector3.zero;

	private Vector3 positionOffset = Vector3.zero;

	private Vector3 originPosition = new Vector3(0.0f, 0.0f, -1.0f);

	private const float REMOVE_MOVE_VALUE = 31.0f;

	/// <summary>
	/// The local x scale read here becomes the target size for every later SetTexture call, so it
	/// must be read before any texture rescales the renderer.
	/// </summary>
	public void Setup(int entryNo, Texture2D texture, Action<int, SelectedStampItem> onRelease = null)
	{
		if (m_transform == null)
		{
			m_transform = gameObject.GetComponent<Transform>();
		}

		m_entryNo = entryNo;
		m_onRelease = onRelease;

		m_originScale = m_renderer.transform.localScale.x;
		m_iconTransform = m_renderer.transform;
		SetTexture(texture);
	}

	/// <summary>
	/// Also drops any drag in progress: no callback fires and the icon stays wherever it was
	/// dragged.
	/// </summary>
	public void SetEnable(bool enable)
	{
		m_isEnable = enable;
		m_renderer.enabled = enable;
		m_isPressed = false;
	}

	public void SetTexture(Texture2D texture)
	{
		// A null texture only hides the renderer; the press state and the scale are left
		// unchanged.
		if (texture == null)
		{
			m_renderer.enabled = false;
			return;
		}

		m_isPressed = false;

		//	UI側でtransform.rotation = Quaternion.Euler(-90, 0, 0);してる関係でScaleはZで調整
		Utils.SetRendererMainTexture(m_renderer, texture, true);

		//	extend to target size;
		float scalingRate = m_originScale / Mathf.Max(m_renderer.transform.localScale.x, m_renderer.transform.localScale.y);

		Vector3 scale = m_renderer.transform.localScale;
		scale.x *= scalingRate;
		scale.y *= scalingRate;

		m_renderer.transform.localScale = scale;
	}

	private void OnItemPressed(Vector3 pos)
	{
		m_currentPosition = pos;
		m_isPressed = true;
		// The z component is not an offset: it stores the icon's z minus 10, which every move then
		// writes back as the dragged icon's depth.
		positionOffset = pos - m_iconTransform.position;
		positionOffset.z = m_iconTransform.position.z - 10f;
	}

	private void OnItemMoved(Vector3 pos)
	{
		if (!m_isEnable || !m_isPressed)
		{
			return;
		}
		m_currentPosition = pos;

		//	タップ地点から半分させる
		pos -= positionOffset;
		pos.z = positionOffset.z;	//	zが迷子になるので戻してやる
		m_iconTransform.position = pos;
	}

	private void OnItemReleased(Vector3 pos)
	{
		if (!m_isEnable || !m_isPressed)
		{
			return;
		}
		m_isPressed = false;


		//	タップ地点から半分のところから判定する．
		Vector3 awayFromFingerPos = pos - positionOffset;
		awayFromFingerPos.z = pos.z;

		var hitGO = TryRaycast(awayFromFingerPos);
		if (m_onRelease == null)
		{
		}
		else if (hitGO != null)
		{
			SelectedStampItem item = hitGO.GetComponent<SelectedStampItem>();
			if (item != null)
			{
				// Dropping onto its own slot reports nothing.
				if (item.EntryNo != m_entryNo)
				{
					//	スワップ
					m_onRelease(this.m_entryNo, item);
				}
			}
			else
			{
				m_onRelease(this.m_entryNo, null);
			}
		}
		else
		{
			m_onRelease(this.m_entryNo, null);
		}

		// 操作完了後、アイコンの位置を戻す
		m_iconTransform.localPosition = originPosition;
	}

	//	あるならgameobjectが，なければnullが返る
	private GameObject TryRaycast(Vector3 rayOrigin)
	{
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(rayOrigin, Vector3.forward, out hit))
		{
			return hit.transform.gameObject;
		}

		return null;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// If the app is paused mid-drag, the drag is finished at the last known touch position;
		// when nothing is pressed, the release guard makes this a no-op.
		if (pauseStatus)
		{
			OnItemReleased(m_currentPosition);
		}
	}

}
