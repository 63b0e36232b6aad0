/*
 * Adds awakening-skill balls and evolution balls to the inherited status panel, each drawn as a
 * row of prefab instances. CreateAwakeBalls and createEvolBalls load ball prefabs from Resources
 * and parent them under m_AwakeBase or m_EvolCtrl. They then pass every row object and its width
 * to the inherited CenteringObjects to lay the row out horizontally. CreateAwakeBalls only adds
 * balls, so DestroyAwakeBalls must run first to clear an earlier set. Attach and
 * IsEnabledButtonCollider control the detail button.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusNewUI : StatusUI {

	//----------------------------------------------------------

	public GameObject m_AwakeRootObj;
	public exSpriteBorder m_AwakeBase;
	public exSprite m_AwakeTitle;

	protected const float AWAKE_SKILL_TITLE_X = -135;
	protected const float ADVANCED_AWAKE_SKILL_TITLE_X = -100;

	//==========================================================

	//	アタッチ
	public virtual void Attach(GameObject _parent){
		if(m_ex2D_Button != null){
			m_ex2D_Button.CallBackClass = _parent;
		}
	}
	
	[SerializeField] protected EX2D_Button m_ex2D_Button;
	
	//----------------------------------------------------------
	
	/**
	 * 詳細ようボタンのコライダーの状態を取得
	 */
	public virtual bool IsEnabledButtonCollider{
		get{
			// Reports true when no button is assigned; otherwise it reflects the collider's
			// current state.
			return !(m_ex2D_Button != null) || m_ex2D_Button.collider.enabled;
		}
		set{
			// The write is dropped while the button component is disabled, so the getter can
			// afterwards disagree with the value just set.
			if(m_ex2D_Button != null && m_ex2D_Button.enabled){
				m_ex2D_Button.collider.enabled = value;
			}
		}
	}

	//----------------------------------------------------------

	//  輪廻・限界突破部分を有効無効
	public virtual void SetActiveBreedAndEvol(bool flag) {
		m_Breed.SetActive(flag);
		m_EvolCtrl.SetActive(flag);
	}

	//  輪廻・限界突破の文言の配置を整える
	public virtual void CenteringBreedText() {
		//	輪廻文言配置
		GameObject[] objects = { m_BreedTitle.gameObject, m_BreedText.gameObject };
		float spriteFontWidth = GetSpriteFontWidth(m_BreedText);
		float[] widths = { m_BreedTitle.width, spriteFontWidth };

		CenteringObjects(objects, widths, 2);
	}

	public virtual void DestroyAwakeBalls(){
		foreach (CardAwakeBall ball in m_AwakeBase.GetComponentsInChildren<CardAwakeBall>()) {
			GameObject.Destroy(ball.gameObject);
		}
	}
	
	public virtual void CreateAwakeBalls(SetupInfo info , bool isTransMode = false){
		// Transcended mode swaps both the skill list and the title sprite.
		SkillData[] datas = isTransMode ? info.advancedAwakeSkills : info.awakeSkills;
		var spirteName = !isTransMode ? "awake_senzai" : "awake_senzai_advanced";
		
		//	タイトル位置
		m_AwakeTitle.SetSprite(m_AwakeTitle.atlas,m_AwakeTitle.atlas.GetIndexByName(spirteName), false);
		m_AwakeTitle.Commit();
		Vector3 pos;
		// The two sprites differ in width, so the title's x is reset each call.
		if(isTransMode)
		{
			pos = m_AwakeTitle.transform.localPosition;
			pos.x = ADVANCED_AWAKE_SKILL_TITLE_X;
			m_AwakeTitle.transform.localPosition = pos;
		}
		else
		{
			pos = m_AwakeTitle.transform.localPosition;
			pos.x = AWAKE_SKILL_TITLE_X;
			m_AwakeTitle.transform.localPosition = pos;
		}


		List<GameObject> targets = new List<GameObject>();
		List<float> widths = new List<float>();
		float width = 0;

		//	追加
		targets.Add(m_AwakeTitle.gameObject);
		widths.Add(m_AwakeTitle.width);
		width += m_AwakeTitle.width;

		//	データがなかったら絶対に抜ける。
		if(datas == null)
		{
			// With no skills, the title is positioned but nothing is centred and m_AwakeBase keeps
			// its old width.
			return;
		}

		//  超醒オブジェクトの配置
		for (int i = 0; i < datas.Length; ++i) {
			// Transcended skills are all lit; otherwise only the first awakeSkillLevel are, e.g.
			// level 2 with 4 skills lights balls 0 and 1.
			bool enabled = isTransMode || (i < info.awakeSkillLevel);	//	有効

			CardAwakeBall ball = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"))).GetComponent<CardAwakeBall>();
			SkillData data = datas[i];
			
			ball.SetBall(data, enabled);
			ball.transform.parent = m_AwakeBase.transform;
			ball.transform.localPosition = new Vector3(0, 0, -1);

			//	追加
			targets.Add(ball.gameObject);
			// Each ball is counted as 27 units wide.
			widths.Add(27);
			width += 27;
		}
		//	センタリング
		CenteringObjects(targets.ToArray(), widths.ToArray(), 0);
		// A margin of 15 is added, e.g. title width 60 plus 3 balls gives 60 + 81 + 15 = 156.
		m_AwakeBase.width = width + 15;
		m_AwakeBase.Commit();
	}
	
	public virtual void SetActiveAwake(bool flag) {
		m_AwakeBase.gameObject.SetActive(flag);
	}


	/// <summary>
	/// For evolMax of zero or less nothing is built and m_EvolBall keeps its previous array.
	/// </summary>
	public override void createEvolBalls(int elemType, int evolNum, int evolMax){
		// evol元素ボール追加.
		if (evolMax > 0) {
			m_EvolBall = new CardEvolBall[evolMax];
			List<GameObject> targets = new List<GameObject>();
			List<float> widths = new List<float>();
			targets.Add(m_EvolText.gameObject);
			widths.Add(m_EvolText.width);
			
			// ボール表示  
			for( int i=0; i<evolMax; i++ ){
				// ボールプレハブからインスタンス化.
				m_EvolBall[i] = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardEvolBall"))).GetComponent<CardEvolBall>();
				m_EvolBall[i].transform.parent = m_EvolCtrl.transform;
				m_EvolBall[i].transform.localPosition = new Vector3(0, 0, -1);
				
				// ボールの色設定.
				if(i < evolNum){
					m_EvolBall[i].setElement(elemType);
				}else{
					m_EvolBall[i].setBlack();
				}
				
				// そろったらエフェクトつける.
				targets.Add(m_EvolBall[i].gameObject);
				widths.Add(27);
				// Only a full set gets sweep effects, staggered 0.02 s per ball: ball 0 starts at
				// 1.0 s and ball 2 at 1.04 s.
				if(evolMax == evolNum){
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/PanelSweepAnalog"));
					LoopAnimCtrl anim = obj.GetComponent<LoopAnimCtrl>();
					obj.transform.parent = m_EvolBall[i].transform;
					obj.transform.localPosition = new Vector3(0, 0, -1);
					obj.transform.localScale = new Vector3(0.33f, 0.33f, 1);
					anim.setStartTime(1.0f + i * 0.02f);
					anim.setPerTime(2.0f);
				}
			}
			
			CenteringObjects(targets.ToArray(), widths.ToArray(), 0);
		}
	}
}
