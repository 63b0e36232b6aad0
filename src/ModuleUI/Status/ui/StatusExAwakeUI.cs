/*
 * Shows a row of awake skill balls after a title sprite and leaves the evolution row empty.
 * CreateAwakeBalls either hides the ex-awake root or builds one CardAwakeBall for each entry in
 * info.awakeSkills under m_exAwakeBase, centers the title and balls horizontally and widens the
 * base to fit them. DestroyAwakeBalls removes every CardAwakeBall under the base, so call it
 * before building again or the old balls stay. SetActiveAwake and SetActiveBreedAndEvol control
 * whether the whole row is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatusExAwakeUI : StatusNewUI {
	[SerializeField] protected GameObject m_exAwakeRootObj;
	[SerializeField] protected exSpriteBorder m_exAwakeBase;
	[SerializeField] protected exSprite m_exAwakeTitle;

	/// <summary>
	/// Builds no evolution balls and clears the evolution references, so later code finds null for
	/// each of them.
	/// </summary>
	public override void createEvolBalls(int elemType, int evolNum, int evolMax){
		m_EvolBall 	= null;
		m_EvolBase 	= null;
		m_EvolCtrl 	= null;
		m_EvolText 	= null;
	}

	public override void SetActiveBreedAndEvol(bool flag) {
		m_Breed.SetActive(flag);
		m_exAwakeRootObj.SetActive(flag);
	}

	protected void DestroyExAwakeBalls() {
		foreach (CardAwakeBall ball in m_exAwakeBase.GetComponentsInChildren<CardAwakeBall>()) {
			GameObject.Destroy(ball.gameObject);
		}
	}

	/// <summary>
	/// Returns without touching the root when info is null or has no skills, so the root keeps
	/// whatever active state it had.
	/// </summary>
	protected void CreateExAwakeBalls(SetupInfo info) {
		//  超覚醒ボール
		if (info == null || (info.awakeSkills == null || info.awakeSkills.Length <= 0)) 
			return;

		SkillData[] datas = info.awakeSkills;
		//	タイトル位置
		Vector3 pos = m_exAwakeTitle.transform.localPosition;
		pos.x = -135;
		m_exAwakeTitle.transform.localPosition = pos;
		List<GameObject> targets = new List<GameObject>();
		List<float> widths = new List<float>();
		float width = 0;

		//	追加
		targets.Add(m_exAwakeTitle.gameObject);
		// The title goes first in the centering list, so it sits to the left of the balls.
		widths.Add(m_exAwakeTitle.width);
		width += m_exAwakeTitle.width;

		//  超醒オブジェクトの配置
		for (int i = 0; i < datas.Length; ++i) {
			bool enabled = true;	//	有効
			
			// Each pass loads and instantiates a new ball prefab; balls already under the base are
			// not reused.
			CardAwakeBall ball = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"))).GetComponent<CardAwakeBall>();
			SkillData data = datas[i];
			
			ball.SetBall(data, enabled);
			ball.transform.parent = m_exAwakeBase.transform;
			ball.transform.localPosition = new Vector3(0, 0, -1);

			//	追加
			targets.Add(ball.gameObject);
			// Each ball counts as 27 units wide. With a title of width W and 3 skills, width is W
			// + 81 and the base becomes W + 96 after the 15 units of padding.
			widths.Add(27);
			width += 27;
		}
		//	センタリング
		CenteringObjects(targets.ToArray(), widths.ToArray(), 0);
		m_exAwakeBase.width = width + 15;
		m_exAwakeBase.Commit();
	}

	protected void SetActiveExAwake(bool flag) {
		m_exAwakeRootObj.SetActive(flag);
	}
	
	public override void DestroyAwakeBalls(){
		DestroyExAwakeBalls();
	}
	
	public override void CreateAwakeBalls(SetupInfo info , bool isTransMode = false){
		//	超覚醒外経験コア不使用
		if(info.exceedAwakeSkillSlotNum <= 0 && (info.awakeSkills == null || info.awakeSkills.Length <= 0))
		{
			SetActiveExAwake(false);
		}
		else
		{
			CreateExAwakeBalls(info);
		}
	}
	
	public override void SetActiveAwake(bool flag) {
		SetActiveExAwake(flag);
	}
}
