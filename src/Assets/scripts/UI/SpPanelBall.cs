/*
 * Moves a power-panel ball along a path with iTween while a LineRenderer trail follows it, then
 * applies that panel's effect when the move ends. Setup stores the panel type and ratio values,
 * puts the ball and every trail point at the path start, picks the icon and scale, and starts the
 * tween. iTween then calls OnUpdate on each update to shift the trail, and OnComplete at the end.
 * OnComplete applies the effect through the singleton managers, sets isEnd and may destroy the
 * object, which also destroys the ball and line through Cleanup.
 */
using UnityEngine;

public class SpPanelBall : MonoBehaviour
{
	public GameObject ball;
	public LineRenderer line;
	public Card card;

	public int lineVertexNum = 4;
	public int _contructDamage = -1;
	public int contructDamage
	{
		get { return _contructDamage; }
		set { _contructDamage = value; }
	}
	public int damageAttr = -1;
	protected Object completeParam = null;
	/// <summary>
	/// Past ball positions, newest at index 0; one fewer than the vertex count because the last
	/// vertex is always the live ball position.
	/// </summary>
	Vector3[] posOld;
	public bool isEnd = false;

	public Object _target;
	private SPPANELTYPE m_spPanelType;
	private int m_spPanelRatioType;
	private int m_spPanelRatioValue;
	private bool m_isAutoDestroy;

	/// <summary>
	/// path needs at least one point because path[0] is read; a vertex_num of zero or less leaves
	/// the trail untouched and makes OnUpdate return at once.
	/// </summary>
	public void Setup(int vertex_num, Vector3[] path, float time, SPPANELTYPE panelType, int ratioType, int ratioValue, bool isAutoDestroy, bool overrideEaseType = false)
	{
		m_isAutoDestroy = isAutoDestroy;

		Color start_color = Color.white;
		start_color.a = 0.9f;

		Color end_color = Color.white;
		end_color.a = 0.4f;

		SetLineColors(start_color, end_color);

		m_spPanelType = panelType;
		m_spPanelRatioType = ratioType;
		m_spPanelRatioValue = ratioValue;

		Utils.DeactivateChildren(gameObject, true);

		ball.transform.localPosition = Vector3.zero;
		ball.transform.localRotation = Quaternion.Euler(0, 0, 0);
		ball.transform.localScale = new Vector3(32, 32, 32);
		ball.transform.position = path[0];
		ball.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, 1), new Vector3(0, 1, 0));

		iTween.EaseType easeType = iTween.EaseType.easeInOutQuad;
		// NumChainUp moves at a constant speed unless overrideEaseType is set; all other types
		// ease in and out.
		if(!overrideEaseType && panelType == SPPANELTYPE.NumChainUp) {
			easeType = iTween.EaseType.linear;
		}
		
		iTween.MoveTo(ball.gameObject, iTween.Hash(new object[]{"path", path,
										"movetopath", true,
										 "time", time,
										 "easetype", easeType,
										 "onupdate", "OnUpdate",
										 "onupdatetarget", this.gameObject,
										 "oncomplete", "OnComplete",
										 "oncompletetarget", this.gameObject,
										 "absoluteapply", true,
										 "absolutecomplete", true}));
		lineVertexNum = vertex_num;

		if(lineVertexNum > 0) {
			line.SetVertexCount(lineVertexNum);
			for(int i = 0; i < lineVertexNum; ++i) {
				line.SetPosition(i, path[0]);
			}

			// With vertex_num 1 this array is empty and only the ball vertex is drawn.
			posOld = new Vector3[lineVertexNum - 1];
			for(int i = 0; i < lineVertexNum - 1; ++i) {
				posOld[i] = path[0];
			}
		}

		exSprite icon = ball.GetComponent<exSprite>();
		if(icon != null) {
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
			}

			if(string.IsNullOrEmpty(spriteName) == false) {
				Utils.ReplaceSpriteByName(icon, spriteName);
			}
		}

		// Replaces the 32 set above: 16 for most panels, 22 for NumChainUp.
		float scale = 16.0f;

		if(panelType == SPPANELTYPE.NumChainUp) {
			scale = 22.0f;
		}

		ball.transform.localScale = Vector3.one * scale;

		SetLineWidth(40.0f, 40.0f);

		isEnd = false;
	}

	public void OnUpdate()
	{
		if(lineVertexNum < 1) {
			return;
		}

		int i = 0;

		// With 4 vertices, vertices 0, 1 and 2 take posOld[2], posOld[1] and posOld[0], so the
		// oldest point comes first and vertex 3 is the ball.
		for(i = 0; i < lineVertexNum - 1; ++i) {
			line.SetPosition(i, posOld[lineVertexNum - 2 - i]);
		}


		line.SetPosition(lineVertexNum - 1, ball.transform.position);

		// Shifts the history one slot older before the current position is stored at index 0.
		for(i = lineVertexNum - 2; i > 0; --i) {
			posOld[i] = posOld[i - 1];
		}

		if(lineVertexNum > 1) {
			posOld[0] = ball.transform.position;
		}
	}

	void OnComplete()
	{
		Utils.DeactivateChildren(gameObject, false);
		
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();

		// In two-player co-op after game over no effect is applied, isEnd stays false and the
		// object is not auto-destroyed.
		if(EL_Singleton<GameManager>.GetInstance().IsCoop2P() && instance.IsGameOver())
		{
			return;
		}

		switch(m_spPanelType) {
		case SPPANELTYPE.AtkUp:
			// Card effects are skipped when card is null or dead; NumChainUp does not use card.
			if(card != null && !card.IsDead()) {
				card.AttackUpEffect();
			}
			break;
		case SPPANELTYPE.GuardUp:
			if(card != null && !card.IsDead()) {
				// パーティ対象の被ダメージ軽減パネル
				instance.SpPanelGuardUpPartyEffect(card);
			}
			break;
		case SPPANELTYPE.RecoverHp:
			if(card != null && !card.IsDead()) {
				instance.Recover(card, m_spPanelRatioType, m_spPanelRatioValue, 65535, true);
			}
			break;
		case SPPANELTYPE.NumChainUp:
			if(EL_Singleton<FieldBuffManager>.GetInstance().IsExistsFieldBuff(FieldBuff.BuffType.ChainStun)) {
				//フィールドバフ状態異常確認
				EL_Singleton<QuizManager>.GetInstance().PlayChainBlockEffect();
			}
			else {
				QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
				// Adds the ratio value to the combo count, so combo 5 with ratio value 2 becomes
				// 7.
				questManager.SetComboNum(questManager.comboNum + m_spPanelRatioValue, true);
			}
			break;
		case SPPANELTYPE.SkillBoost:
			// Cards whose skill is already charged get no boost.
			if(card != null && !card.IsDead() && !card.param.isSkillCharged) {
				// スキルブーストパネルはスキルをチャージするタイミングが異なるため分離
				card.PlaySSHaste();
				EL_Singleton<QuizManager>.GetInstance().SetIsBoostSkill(true);
			}
			break;
		}

		isEnd = true;

		if(m_isAutoDestroy) {
			// Destroying the object runs OnDestroy, which removes the ball and line objects.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Nulls each reference after destroying it, so further calls do nothing.
	/// </summary>
	public void Cleanup()
	{
		if(ball != null) {
			Destroy(ball);
			ball = null;
		}

		if(line != null) {
			Destroy(line.gameObject);
			line = null;
		}

	}

	void OnDestroy()
	{
		Cleanup();
	}

	public void SetLineColors(Color startColor, Color endColor)
	{
		if(line != null) {
			line.SetColors(startColor, endColor);
		}
	}

	public void SetLineWidth(float startWidth, float endWidth)
	{
		if(line != null) {
			line.SetWidth(startWidth, endWidth);
		}
	}

	public bool IsEnd
	{
		get { return isEnd; }
		set { isEnd = value; }
	}
}
