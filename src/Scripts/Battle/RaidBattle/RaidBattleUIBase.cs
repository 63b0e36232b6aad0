/*
 * Drives the per-enemy overlay UI of a raid battle. Init builds one RaidEnemyUI per enemy from a
 * prefab and keeps them in a list. Most other calls take an enemy index and forward HP, attribute,
 * timer, angry-mode, stun, parts and visibility changes to the entry at that index. Each frame's
 * position update projects the enemy's world position through the battle camera and back out
 * through the UI camera. A lazily created skill-name label can close itself after a timer.
 * Multi-play hooks are empty virtuals for subclasses, and the reward-drop section shows one row
 * per card, then clears them and fires a single callback once every row reports done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// レイドクエストUI共通化のためのクラス
/// </summary>
public class RaidBattleUIBase : MonoBehaviour {

	public static readonly Vector3 ENEMY_UI_POSITION = new Vector3(180f, 292f, 590f);
	[SerializeField]
		protected GameObject m_logoClear;
	/// <summary>
	/// Indexed by the enemy index that callers read from RaidEnemyCtrl.enemyIndex, so order must
	/// match the enemy order passed to Init. Only UpdateEnemyUIPos, ChangeRaidEnemyPartsUI and
	/// DeactivateRaidEnemyUI check the range; the other index methods expect a valid index.
	/// </summary>
	protected List<RaidEnemyUI>	m_raidEnemyUiList = new List<RaidEnemyUI>();
	/// <summary>
	/// Created on the first non-empty OpenSkillText call and reused afterwards by toggling its
	/// active state.
	/// </summary>
	protected RaidSkillName		m_raidSkillName;			// スキル名(切り抜き)
	/// <summary>
	/// Filled only through RegisterPartsUI and never emptied by Init, so registered parts survive a
	/// re-init; SetActiveEnemyUI shows and hides them together with the enemy UIs.
	/// </summary>
	protected List<RaidEnemyPartsUI> m_partsUIList = new List<RaidEnemyPartsUI>();

	/// <summary>
	/// ボスの状態異常エフェクトを出すバフ
	/// RaidEnemyUIの子に作る親オブジェクト
	/// </summary>
	/// <param name="index">Enemyのインデックス</param>
	/// <returns></returns>
	public Transform GetRaidBuffRoot(int index)
	{
		if(m_raidEnemyUiList == null)
		{
			return null;
		}

		return m_raidEnemyUiList[index].GetBuffRoot();
	}

	public RaidEnemyUI GetEnemyUI(int index)
	{
		return m_raidEnemyUiList[index];
	}

	public virtual void UpdateUI(Enemy raidEnemy) {
		// Both values are cast to float before dividing so the ratio is fractional: 300 HP of 1200
		// gives 0.25 instead of integer 0.
		SetEnemyHPGauge(raidEnemy.RaidEnemyCtrl.enemyIndex, (float)raidEnemy.GetHP() / (float)raidEnemy.GetMaxHP());
		UpdateEnemyUIPos(raidEnemy.RaidEnemyCtrl.enemyIndex, raidEnemy.RaidEnemyCtrl.GetEnemyStatusDisplayPosition());
	}
	public void UpdateUIPosition(Enemy raidEnemy) {
		UpdateEnemyUIPos(raidEnemy.RaidEnemyCtrl.enemyIndex, raidEnemy.RaidEnemyCtrl.GetEnemyStatusDisplayPosition());
	}

	/// <summary>
	/// モンスターの属性のUI変更
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="attr">Attr.</param>
	public void ChangeAttr(int index, int attr, float _time) {
		if(m_raidEnemyUiList != null) {
			m_raidEnemyUiList[index].ChangeAttr(attr, _time);
		}
	}
	/// <summary>
	/// 属性を変えずにモンスターの属性のUI変更
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="attr">Attr.</param>
	public void SetAttr(int index, int attr) {
		if(m_raidEnemyUiList != null) {
			m_raidEnemyUiList[index].SetAttr(attr);
		}
	}

	/// <summary>
	/// モンスターのHPをセット
	/// </summary>
	/// <param name="ratio"></param>
	protected void SetEnemyHPGauge(int index, float ratio){
		if(m_raidEnemyUiList != null){
			m_raidEnemyUiList[index].SetHpGauge(ratio);
		}
	}

	/// <summary>
	/// モンスターの攻撃までの時間をセットする
	/// </summary>
	/// <param name="time"></param>
	public void SetAttackTimer(int index, int time) {
		if(m_raidEnemyUiList != null) {
			m_raidEnemyUiList[index].SetTimer(time);
		}
	}

	/// <summary>
	/// ピンチ演出用
	/// </summary>
	public void SetAngryMode(int index, bool isAngry, bool isChangeAttr = true) {
		if(m_raidEnemyUiList != null) {
			// The label depends only on isChangeAttr, not on isAngry; with the default true the
			// raid-specific label replaces the generic one. No timer is passed, so the text stays
			// until CloseSkillText.
			string str = GameString.GetString("ENEMY_ANGRY_MODE");
			if(isChangeAttr)
			{
				str = GameString.GetString("RAID_BATTLE_ANGRY_LABEL");
			}
			OpenSkillText(str);

			m_raidEnemyUiList[index].SetAngryMode(isAngry);
		}
	}

	/// <summary>
	/// ゲージ色を変更
	/// </summary>
	/// <param name="index"></param>
	public void ChangeRaidAngryHPGauge(int index)
	{
		if(m_raidEnemyUiList != null)
		{
			// Same gauge change as SetAngryMode(index, true) but without opening any skill text.
			m_raidEnemyUiList[index].SetAngryMode(true);
		}
	}

	/// <summary>
	/// 怒りモードでスケール拡大
	/// </summary>
	public void ChangeRaidEnemyUiScale(int index, bool isBig) {
		if(m_raidEnemyUiList != null) {
			if(isBig) {
				// Grows only x and y to 1.5 after a 1-second delay, bouncing over 1 second; z
				// scale is left untouched.
				iTween.ScaleTo(m_raidEnemyUiList[index].gameObject, 
				iTween.Hash("x", 1.5f,
				            "y", 1.5f,
				            "delay",1f,
				            "time",1f,
				            "easetype",iTween.EaseType.easeOutBounce));	
			}
			else {
				// Shrinking back to 1 has no delay and takes 0.5 seconds.
				iTween.ScaleTo(m_raidEnemyUiList[index].gameObject, 
				iTween.Hash("x", 1f,
				            "y", 1f,
				            "time",0.5f,
				            "easetype",iTween.EaseType.easeOutQuad));
			}
		}
	}
	/// <summary>
	/// マルチクエストUIの初期化
	/// </summary>
	/// <param name="enemyCount"></param>
	public virtual void Init(int enemyCount) {
		// Old UIs are destroyed before the list is cleared so that calling Init again does not
		// leave duplicate overlays in the scene.
		m_logoClear.SetActive(false);
		for(int i=0; i<m_raidEnemyUiList.Count; i++){
			if(m_raidEnemyUiList[i] != null){
				Destroy(m_raidEnemyUiList[i].gameObject);
			}
		}

		m_raidEnemyUiList.Clear();

		for(int i=0; i<enemyCount; i++){
			// Each entry is parented here and reset to the local origin; its real position is set
			// later by UpdateEnemyUIPos.
			RaidEnemyUI UI = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidEnemyUI2D"))).GetComponent<RaidEnemyUI>();
			UI.transform.parent = transform;
			UI.transform.localPosition = Vector3.zero;
			UI.transform.localScale = Vector3.one;
			m_raidEnemyUiList.Add(UI);
		}

		// Every gauge starts full; entries beyond enemyCount do not exist after Init.
		for(int i=0; i<enemyCount; i++) {
			SetEnemyHPGauge(i, 1f);
		}
	}

	protected void UpdateEnemyUIPos(int index, Vector3 emPos) {
		if(m_raidEnemyUiList != null && m_raidEnemyUiList.Count > index){
			// The enemy's world point becomes a screen point in the battle camera, and z is zeroed
			// so only the screen x and y are carried into the UI camera's world space.
			Vector3 enemyScreenPos = GameManager.GetInstance().BattleCamera.WorldToScreenPoint(emPos);
			enemyScreenPos.z = 0.0f;
			m_raidEnemyUiList[index].transform.position = GameManager.GetInstance().UICamera.ScreenToWorldPoint(enemyScreenPos);
			// Depth is then forced to 370 in world space, whatever the UI camera returned.
			m_raidEnemyUiList[index].transform.position = new Vector3 (m_raidEnemyUiList[index].transform.position.x,
			                                                          m_raidEnemyUiList[index].transform.position.y, 370f);
		}
	}
	
	public void SetActiveEnemyUI(bool isEnable){
		if(m_raidEnemyUiList != null){
			for(int i=0; i<m_raidEnemyUiList.Count; i++){
				// SetEnable also receives the list index.
				m_raidEnemyUiList[i].SetEnable(isEnable, i);
			}
		}
		foreach(var partsUI in m_partsUIList)
		{
			partsUI.gameObject.SetActive(isEnable);
		}
	}
	/// <summary>
	/// 敵ライフバーを消して再表示
	/// 瀕死ムービー後のライフバー再表示用
	/// </summary>
	public void RefreshActiveEnemyUI()
	{
		// Turning everything off and back on re-runs each SetEnable path, which redraws the bars
		// after the near-death movie.
		SetActiveEnemyUI(false);
		SetActiveEnemyUI(true);
	}

	public void SetActiveLogoClear(){
		m_logoClear.SetActive(true);
		// Plays the legacy Animation component on the clear logo and starts the quest-clear jingle
		// without looping.
		m_logoClear.animation.Play();
		SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.QuestClear, false);
	}

	/// <summary>
	/// スキル文を表示させる
	/// </summary>
	public void OpenSkillText(string _skillName, float _time=0.0f){
		// Null or empty text is ignored; the label keeps its current state and any pending close
		// timer keeps running.
		if( string.IsNullOrEmpty(_skillName) ){ return; }
		if( m_raidSkillName == null ){
			// A freshly instantiated label is parented 258 units above this object's origin and
			// keeps the prefab's active state.
			m_raidSkillName = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidSkillName"))).GetComponent<RaidSkillName>();
			m_raidSkillName.transform.parent = transform;
			m_raidSkillName.transform.localPosition = new Vector3(0.0f, 258.0f, 0.0f);
			m_raidSkillName.SetText(_skillName);
		}
		else{
			m_raidSkillName.SetText(_skillName);
			m_raidSkillName.gameObject.SetActive(true);
		}
		if(_time > 0.0f){
			// Only a positive time schedules an automatic close; with 0 the label stays open.
			StartCoroutine("_OpenSkillText", _time);
		}
	}
	/// <summary>
	/// スキル文を消す
	/// </summary>
	public void CloseSkillText(){
		if( m_raidSkillName != null ){
			m_raidSkillName.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Waits the given seconds, then hides the label through CloseSkillText.
	/// </summary>
	protected IEnumerator _OpenSkillText(float _time){
		yield return new WaitForSeconds(_time);
		CloseSkillText();
	}

	/// <summary>
	/// 全キャラスタンゲージの表示非表示を切り替える
	/// </summary>
	///  <param name="isActive">スタンゲージを表示する場合はtrue</param>
	protected void SetStunGaugeSetActive(bool isActive)
	{
		if(m_raidEnemyUiList == null)
		{
			return;
		}

		for(int i = 0; i < m_raidEnemyUiList.Count; i++)
		{
			m_raidEnemyUiList[i].SetStunGaugeActive(isActive);
		}
	}

	/// <summary>
	/// イベントでパーツを変更させるボスのUIの登録
	/// </summary>
	public void RegisterPartsUI(RaidEnemyPartsUI partsUI)
	{
		// The parts UI is reparented under this object and reset to the local origin and unit
		// scale before being tracked.
		Transform trans = partsUI.transform;
		trans.parent = this.transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;

		m_partsUIList.Add(partsUI);
	}

	/// <summary>
	/// イベントでパーツを変更させるボスのUIをパーツを切替える状態に変更させる
	/// </summary>
	/// <param name="index"></param>
	public void ChangeRaidEnemyPartsUI(int index)
	{
		if(m_raidEnemyUiList == null)
		{
			return;
		}

		// Out-of-range indexes, negative ones included, are ignored instead of throwing.
		if(index < 0 || index >= m_raidEnemyUiList.Count)
		{
			return;
		}

		m_raidEnemyUiList[index].ChangeRaidEnemyPartsUI();
	}

	/// <summary>
	/// Enemyが画面外に出た際にUIを非表示にする
	/// </summary>
	/// <param name="index"></param>
	public void DeactivateRaidEnemyUI(int index)
	{
		if(m_raidEnemyUiList == null)
		{
			return;
		}

		if(index < 0 || index >= m_raidEnemyUiList.Count)
		{
			return;
		}

		// Only deactivates the GameObject; the entry stays in the list, so SetActiveEnemyUI(true)
		// can show it again.
		m_raidEnemyUiList[index].gameObject.SetActive(false);
	}

	#region - Multi Play (討伐マルチのUIが実装する)

	/// <summary>感情表現コントローラ</summary>
	public virtual RaidEmoCtrl GetRaidComCtrl() { return null; }
	/// <summary>感情表現の強制クローズ</summary>
	public virtual void ForceCloseEmo() {}
	/// <summary>感情表現(旧ふき出し)の強制オープン/クローズ</summary>
	public virtual void ForceOpenOldShout(bool isOpen) {}
	/// <summary>感情表現の表示</summary>
	public virtual void SetActiveEmo(bool isActive) {}
	/// <summary>ジャンル選択用タイマーの表示</summary>
	public virtual void SetActiveGenreSelectTimer(bool isActive) {}
	/// <summary>パーティリストの出し入れ</summary>
	public virtual void MovePartyList(bool isAppear) {}
	/// <summary>他のメンバー待ちの表示</summary>
	public virtual void ShowWaitMember(bool isShow) {}

	/// <summary>演出：早押し1位</summary>
	public virtual void ShowFastCorrect()
	{
		StartCoroutine(PlayTextEffect("Prefabs/Battle/RaidBattle/eff_txt_fast_answer"));
	}

	/// <summary>演出：全員正解</summary>
	public virtual void ShowAllCorrect()
	{
		StartCoroutine(PlayTextEffect("Prefabs/Battle/RaidBattle/eff_txt_all_correct"));
	}

	/// <summary>演出：一人だけ正解</summary>
	public virtual void ShowSingleCorrect()
	{
		StartCoroutine(PlayTextEffect("Prefabs/Battle/RaidBattle/eff_txt_single_correct"));
	}

	private IEnumerator PlayTextEffect(string path)
	{
		// The effect is parented here at the local origin and unit scale so it appears centred on
		// this UI.
		GameObject effectObj = (GameObject)Instantiate(Resources.Load(path));
		effectObj.transform.parent = transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.transform.localScale = Vector3.one;

		// アニメーションがはけるまで
		Animation anim = effectObj.GetComponentInChildren<Animation>();
		// Polls once per frame until the first child Animation stops; with no Animation the loop
		// is skipped and the effect is destroyed on the first run.
		while (anim != null && anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		Destroy(effectObj);
	}

	#endregion

	#region - Additional Reward Drop Things
	
	[SerializeField]
	private GameObject m_additionalRewardDropUIRoot;
	private List<RaidAdditionalRewardDropInfo> m_additionalRewardDropInfoList;
	private int m_doneShowAdditionalRewardInfoNum;
	private Action m_onCompleteShowAllAdditionalRewardInfo;

	/// <summary>
	/// レイドボス撃破時の追加報酬を表示
	/// </summary>
	public void ShowAdditionalRewardDropInfo(List<CardData> addRewardDropCardList, Action onCompleteAllInfoShow)
	{
		// Stored before the empty check so the callback still runs when there is nothing to show.
		m_onCompleteShowAllAdditionalRewardInfo = onCompleteAllInfoShow;

		// 表示する情報が無いときは引数のコールバック実行
		if (m_additionalRewardDropUIRoot == null || addRewardDropCardList == null || addRewardDropCardList.Count <= 0)
		{
			if (m_onCompleteShowAllAdditionalRewardInfo != null)
			{
				// Cleared right after calling so the callback runs at most once per show request.
				m_onCompleteShowAllAdditionalRewardInfo();
				m_onCompleteShowAllAdditionalRewardInfo = null;
			}

			return;
		}
		
		// The completion counter restarts with each new batch, and the rows left from an earlier
		// call are destroyed below before the new ones are added.
		m_doneShowAdditionalRewardInfoNum = 0;

		// 表示中の情報を消す
		// (複数回ここに来ると二重表示になるための対策)
		if (m_additionalRewardDropInfoList != null)
		{
			if (m_additionalRewardDropInfoList.Count > 0)
			{
				int infoNum = m_additionalRewardDropInfoList.Count;
				for (int i = 0; i < infoNum; i++)
				{
					Destroy(m_additionalRewardDropInfoList[i].gameObject);
				}

				m_additionalRewardDropInfoList.Clear();
			}
		}
		else
		{
			m_additionalRewardDropInfoList = new List<RaidAdditionalRewardDropInfo>();
		}

		// 新しい追加報酬情報の表示
		int cardNum = addRewardDropCardList.Count;
		for(int i = 0; i < cardNum; i++)
		{
			CardData card = addRewardDropCardList[i];

			// 一つ情報を表示
			GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidAdditionalRewardDropInfo"));
			obj.transform.parent = m_additionalRewardDropUIRoot.transform;
			// Rows stack 50 units apart downwards: the third card (i = 2) sits at y = -100.
			obj.transform.localPosition = new Vector3(0.0f, -i * 50.0f, 0.0f);
			RaidAdditionalRewardDropInfo script = obj.GetComponent<RaidAdditionalRewardDropInfo>();
			// Each row reports back through OnCompleteShowSingleAdditionalRewardDropInfo when its
			// display finishes.
			script.Setup(card, 1, OnCompleteShowSingleAdditionalRewardDropInfo);

			// 直列に情報を並べて演出させる 
			script.StartTweenAnim(i * 0.2f);

			m_additionalRewardDropInfoList.Add(script);
		}
	}
	
	/// <summary>
	/// 報酬一つの表示が完了した時に呼ばれるメソッド
	/// </summary>
	private void OnCompleteShowSingleAdditionalRewardDropInfo()
	{
		// With three cards, the third completion makes the count equal the list size, which clears
		// every row and fires the stored callback once.
		m_doneShowAdditionalRewardInfoNum++;

		// 全ての表示が完了したか？
		if (m_doneShowAdditionalRewardInfoNum == m_additionalRewardDropInfoList.Count)
		{
			// 全ての報酬の表示を消す
			int rewardNum = m_additionalRewardDropInfoList.Count;
			for (int i = 0; i < rewardNum; i++)
			{
				Destroy(m_additionalRewardDropInfoList[i].gameObject);
			}

			m_additionalRewardDropInfoList.Clear();

			// コールバック実行
			if (m_onCompleteShowAllAdditionalRewardInfo != null)
			{
				m_onCompleteShowAllAdditionalRewardInfo();
				m_onCompleteShowAllAdditionalRewardInfo = null;
			}
		}
	}

	#endregion
}
