/*
 * Moves one ball along a path with iTween, draws a short LineRenderer trail behind it, and
 * destroys the object when it arrives. Setup must be called first. It places the object on the
 * path's first point, starts the move, seeds the trail, and picks the icon, easing and size from
 * the panel type. iTween then calls OnUpdate on each frame of the move to advance the trail, and
 * calls OnComplete at the end.
 */
using UnityEngine;

public class SpPanelBallEffect : MonoBehaviour
{
	[SerializeField]
	private LineRenderer m_line;
	[SerializeField]
	private exSprite m_sprite;

	private int m_lineVertexNum = 4;
	
	/// <summary>
	/// Holds the last m_lineVertexNum - 1 positions, newest at index 0; OnUpdate reads it before
	/// shifting it.
	/// </summary>
	private Vector3[] m_posOld;

	public void Setup(Vector3[] path, float time, SPPANELTYPE panelType)
	{
		Color start_color = Color.white;
		start_color.a = 0.9f;

		Color end_color = Color.white;
		end_color.a = 0.4f;

		SetLineColors(start_color, end_color);

		Utils.DeactivateChildren(gameObject, true);

		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
		// Overwritten by the final scale at the end of Setup.
		gameObject.transform.localScale = new Vector3(32, 32, 32);
		gameObject.transform.position = path[0];
		gameObject.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), new Vector3(0, 1, 0));

		iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
		if(panelType == SPPANELTYPE.NumChainUp) {
			easeType = iTween.EaseType.linear;
		}

		iTween.MoveTo(gameObject, iTween.Hash(new object[]{"path", path,
			"movetopath", true,
			"time", time,
			"easetype", easeType,
			"onupdate", "OnUpdate",
			"onupdatetarget", gameObject,
			"oncomplete", "OnComplete",
			"oncompletetarget", gameObject}));
		
		if(m_lineVertexNum > 0) {
			m_line.SetVertexCount(m_lineVertexNum);
			for(int i = 0; i < m_lineVertexNum; ++i) {
				// Every point starts on the first path point, so the trail has zero length until
				// the first update.
				m_line.SetPosition(i, path[0]);
			}

			m_posOld = new Vector3[m_lineVertexNum - 1];
			for(int i = 0; i < m_lineVertexNum - 1; ++i) {
				m_posOld[i] = path[0];
			}
		}

		if(m_sprite != null) {
			string spriteName = string.Empty;
			switch(panelType) {
				case SPPANELTYPE.AtkUp:
					spriteName = "ico_PowerPanel_ATK";
					break;
				case SPPANELTYPE.GuardUp:
					spriteName = "ico_PowerPanel_Defence";
					break;
				case SPPANELTYPE.NumChainUp:
					spriteName = "ico_PowerPanel_Chain";
					break;
				case SPPANELTYPE.RecoverHp:
					spriteName = "ico_PowerPanel_HP";
					break;
				case SPPANELTYPE.SkillBoost:
					spriteName = "ico_PowerPanel_SPcharge";
					break;
				case SPPANELTYPE.AddRemainTime:
					spriteName = "ico_AddRemainTime";
					break;
			}

			// Panel types without a case leave the name empty and keep the current sprite.
			if(string.IsNullOrEmpty(spriteName) == false) {
				Utils.ReplaceSpriteByName(m_sprite, spriteName);
			}
		}

		float scale = 16.0f;

		if(panelType == SPPANELTYPE.NumChainUp) {
			scale = 22.0f;
		}

		gameObject.transform.localScale = Vector3.one * scale;

		// Width 40 at both ends.
		SetLineWidth(40.0f, 40.0f);
	}

	public void OnUpdate()
	{
		// With 4 vertices, vertex 0 gets the oldest entry (index 2) and vertex 2 the newest, so
		// the tail is at vertex 0, which takes the 0.9-alpha start color.
		for(int i = 0; i < m_lineVertexNum - 1; ++i) {
			m_line.SetPosition(i, m_posOld[m_lineVertexNum - 2 - i]);
		}

		m_line.SetPosition(m_lineVertexNum - 1, gameObject.transform.position);

		// The history is read before it shifts, so vertex 2 holds last frame's position while
		// vertex 3 holds this frame's. Example: the positions p1, p2, p3 are stored as [p3, p2,
		// p1], and adding p4 gives [p4, p3, p2].
		for(int i = m_lineVertexNum - 2; i > 0; --i) {
			m_posOld[i] = m_posOld[i - 1];
		}

		m_posOld[0] = gameObject.transform.position;
	}

	void OnComplete()
	{
		Utils.DeactivateChildren(gameObject, false);

		Destroy(gameObject);
	}

	private void SetLineColors(Color startColor, Color endColor)
	{
		if(m_line != null) {
			m_line.SetColors(startColor, endColor);
		}
	}

	private void SetLineWidth(float startWidth, float endWidth)
	{
		if(m_line != null) {
			m_line.SetWidth(startWidth, endWidth);
		}
	}
}
