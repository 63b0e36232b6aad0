/*
 * Drives one idol card on a quiz result screen: Init binds child sprites, the icon button and the
 * fan-count text by child name, applies textures from the idol data and starts the icon floating.
 * InitPrevState shows the previous fan count and clears the completed flags, so it belongs before
 * a result run. GrowGenre bounces the two genre objects once per counted answer, spawns timed
 * effects and counts the fan text up from prevFan to fan. ComboPop bounces the icon when combo is
 * above zero. Each reports completion through its Action via iTween oncomplete callbacks, and the
 * Skip methods stop tweens, snap scales back and destroy live effects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class IdolCats2Idol : MonoBehaviour {

	#region private parameter.

	// スケール．
	private const float SCALE_FAN_UP = 1.4f;
	// 数値スケール．
	private const float SCALE_FAN_TEXT_UP = 1.5f;

	// 時間．
	private const float TIME_FAN_UP = 0.2f;
	private const float TIME_GENRE_BOUNDS = 0.2f;
	/// <summary>
	/// A genre bounce is TIME_GENRE_BOUNDS up plus the same down, 0.4 s in all, which equals
	/// TIME_COMBO_BOUNDS; GrowGenre spaces bounces by TIME_COMBO_BOUNDS so they run back to back.
	/// </summary>
	private const float TIME_COMBO_BOUNDS = 0.4f;

	// 浮遊動作パラメータ．
	private const float LENGTH_ICON_FLOAT = 5.0f;
	/// <summary>
	/// The icon drifts LENGTH_ICON_FLOAT units up over this many seconds and back again, repeating.
	/// </summary>
	private const float TIME_ICON_FLOAT = 1.0f;

	public const float TIME_FAN_COUNT_UP = 0.5f;

	#endregion

	#region private parts name.

	// パーツ名前．
	private readonly string NAME_PARTS_CONDITION = "Base";
	private readonly string NAME_PARTS_ICON = "Icon";
	private readonly string NAME_PARTS_FAN_ROOT = "fanRoot";
	private readonly string NAME_PARTS_FAN = "fan";
	/// <summary>
	/// Format pattern for genre children; quiz index i gives condition_0, condition_1 and so on.
	/// </summary>
	private readonly string NAME_CONDITION = "condition_{0}";

	/// <summary>
	/// Effects take x and y from the object they celebrate and z (-5) from this vector.
	/// </summary>
	private readonly Vector3 POSITION_GENRE_EFF = new Vector3(-45.0f, 0, -5);
	/// <summary>
	/// Local position restored by StopFlowAnimation, since stopping the ping-pong leaves the icon
	/// mid-swing.
	/// </summary>
	private readonly Vector3 POSITION_DEFAULT_IDOL_ICON = new Vector3(0, 0, -2.0f);

	/// <summary>
	/// Fan-text colour set by ComboPop.
	/// </summary>
	private readonly Color COLOR_FAN_TEXT_COMBO = new Color(0.0f, 215f / 255f, 56f / 255f, 1.0f);

	#endregion

	#region private members.

	/* 土台メニューのオブジェクト. */
	private Transform m_conditionMenu;

	/* ファンオブジェクト. */
	private Transform m_fanRoot;

	/* アイドル情報群. */
	private IdolCats2IdolData m_data;

	/* アイドルアイコンボタンオブジェクト. */
	private EX2D_Button m_IdolIcon;

	/* ファン数値テキスト. */
	private SysFontText m_fanText;

	/* ジャンルオブジェクト配列. */
	private List<GameObject> m_genreObjList;

	private Action m_onCompGenreAction;

	private Action m_onCompComboAction;

	/// <summary>
	/// True when prevFan differs from fan; FanUp animates nothing when false.
	/// </summary>
	private bool m_isExistFanUp;

	/// <summary>
	/// Set when GrowGenre runs with no answers but a nonzero combo; completion then comes from the
	/// fan count-up or at once, since no genre tween exists to call OnCompleteGrowGenre.
	/// </summary>
	private bool m_isFanUpOnlyCombo;

	/// <summary>
	/// Effects spawned by the coroutines and still alive; the Skip methods and OpenDetailDialog
	/// destroy whatever is left here.
	/// </summary>
	private List<GameObject> m_effList;

	/// <summary>
	/// Once true, genre effect coroutines whose delay ends afterwards spawn nothing; set on skip or
	/// when the genre chain finishes, cleared by InitPrevState.
	/// </summary>
	private bool m_isResultGenreAnimationCompleted = false;

	private bool m_isResultComboAnimationCompleted = false;

	// 詳細表示
	public delegate void RequestShowDetailDelegate(IdolCats2IdolData data);
	private RequestShowDetailDelegate	m_requestDetailShowDelegate = null;

	// エフェクト
	public delegate GameObject RequestShowFanUpEffectDelegate();
	private RequestShowFanUpEffectDelegate m_requestShowFanUpEffectDelegate = null;
	#endregion

	#region public method.
	public void SetRequestShowFanUpEffect(RequestShowFanUpEffectDelegate action)
	{
		m_requestShowFanUpEffectDelegate = action;
	}
	/// <summary>
	/// アイドル初期化．
	/// </summary>
	/// <param name="data">アイドルデータ群</param>
	public void Init(IdolCats2IdolData data, RequestShowDetailDelegate onDetailShowDelegate = null) {
		m_data = data;

		m_requestDetailShowDelegate = onDetailShowDelegate;

		// 土台メニュー．
		Transform tmpTransform = transform.FindChild (NAME_PARTS_CONDITION);
		m_conditionMenu = tmpTransform;

		// The base sprite takes the fan texture only when both the Base child and a fan texture
		// exist.
		if(m_conditionMenu != null && m_data.imgFanTexture != null) {
			exSprite spr = m_conditionMenu.gameObject.GetComponent<exSprite>();
			spr.renderer.material.mainTexture = m_data.imgFanTexture;
		}

		// アイドルアイコン．
		Transform idolIconTransform = transform.FindChild (NAME_PARTS_ICON);
		if (idolIconTransform != null && idolIconTransform.GetComponent<EX2D_Button> () != null) {
			m_IdolIcon = idolIconTransform.GetComponent<EX2D_Button>();
			m_IdolIcon.CallBackClass = gameObject;

			m_IdolIcon.gameObject.renderer.material.mainTexture = m_data.imgTexture;
		}

		// ジャンルオブジェクト群．
		m_genreObjList = new List<GameObject>();
		for (int i = 0; i < m_data.quizList.Length; i++) {
			// A child without an exSprite is skipped, so later entries move down and list index i
			// need not match condition_i; GrowGenre reads entries 0 and 1.
			Transform tmpCondition = this.transform.FindChild (string.Format (NAME_CONDITION, i));
			if (tmpCondition != null && tmpCondition.gameObject.GetComponent<exSprite> () != null) {
				exSprite condition = tmpCondition.gameObject.GetComponent<exSprite> ();

				// When any genre textures exist, the list needs an entry for every quiz index.
				if (m_data.imgGenreTextures.Count > 0) {
					condition.renderer.material.mainTexture = m_data.imgGenreTextures [i];
				}
				m_genreObjList.Add (tmpCondition.gameObject);
			}
		}
		 
		// ファンエリア．
		Transform tmpFanRoot = m_conditionMenu.FindChild (NAME_PARTS_FAN_ROOT);
		if (tmpFanRoot != null) {
			m_fanRoot = tmpFanRoot;

			// ファン数値．
			Transform fanText = tmpFanRoot.FindChild (NAME_PARTS_FAN);
			if(fanText != null && fanText.GetComponent<SysFontText>()){
				m_fanText = fanText.gameObject.GetComponent<SysFontText>();
				// {0:#,0} adds group separators, e.g. 1234567 shows as 1,234,567 with the current
				// culture's separator; Init shows the final fan count.
				m_fanText.Text = String.Format("{0:#,0}",m_data.fan);
			}
		}
			
		// アイドルを浮遊させる．
		StartFlowAnimation ();

	}

	public void StartFlowAnimation(){

		// The ping-pong loop runs until iTween.Stop is called on the icon, which StopFlowAnimation
		// and SkipComboAnimation both do.
		iTween.MoveTo(m_IdolIcon.gameObject, iTween.Hash("y",m_IdolIcon.gameObject.transform.position.y + LENGTH_ICON_FLOAT,
			"time",TIME_ICON_FLOAT,
			"looptype",iTween.LoopType.pingPong,
			"easetype",iTween.EaseType.easeInOutQuad));

	}

	public void StopFlowAnimation(){

		iTween flowAnimation = m_IdolIcon.gameObject.GetComponent<iTween> ();
		if(flowAnimation != null){
			iTween.Stop(m_IdolIcon.gameObject);
		}

		m_IdolIcon.transform.localPosition = POSITION_DEFAULT_IDOL_ICON;
	}

	public void UpdateIdolData(IdolCats2IdolData _data){
		m_data = _data;
	}

	/// <summary>
	/// 事前ステータスに更新する．
	/// </summary>
	public void InitPrevState(){
		// A negative prevFan means there is no previous value, so the final count is shown
		// instead.
		if(m_data.prevFan >= 0){
			m_fanText.Text = String.Format("{0:#,0}",m_data.prevFan);
		}else{
			m_fanText.Text = String.Format("{0:#,0}",m_data.fan);
		}

		// Clearing the flags lets a new run's effect coroutines spawn again.
		m_isResultGenreAnimationCompleted = false;
		m_isResultComboAnimationCompleted = false;
	}

	/// <summary>
	/// アイドルジャンル条件成長処理．
	/// </summary>
	/// <param name="_quiz1Count">正解数.</param>
	/// <param name="_quiz2Count">不正解数.</param>
	public void GrowGenre(int _quiz1Count, int _quiz2Count, Action onComp = null){ 

		// 増加が何もない場合．
		if (_quiz1Count == 0 && _quiz2Count == 0 && m_data.combo == 0) {
			// Nothing to animate: completion is reported at once and no tween or effect is
			// started.
			m_isExistFanUp = false;
			if(onComp != null){
				onComp();
			}
			return;
		}

		m_isFanUpOnlyCombo = _quiz1Count == 0 && _quiz2Count == 0;

		m_isExistFanUp = !(m_data.prevFan == m_data.fan);

		m_onCompGenreAction = onComp;

		// ジャンルアニメーション（大きく→小さく）の合計時間.
		int maxQuizCount = Mathf.Max(_quiz1Count, _quiz2Count);
		// Example: counts 3 and 1 give 3 × 0.4 = 1.2 s, the length of the longer bounce chain,
		// which becomes the fan count-up time.
		float totalGenreTime = maxQuizCount * (TIME_GENRE_BOUNDS * 2);

		// サイズの変更．
		for (int i = 0; i < 2; i++) {

			// Index 0 bounces genre object 0 for _quiz1Count and index 1 bounces object 1 for
			// _quiz2Count; each needs its list entry whenever its count is above zero.
			int quizCount = (i == 0? _quiz1Count: _quiz2Count);
			for(int count = 0; count < quizCount; count++){
				
				// ディレイ．
				float delayTime = TIME_COMBO_BOUNDS * count;
				
				// 拡大．
				iTween.ScaleTo(m_genreObjList[i], iTween.Hash("scale",new Vector3(SCALE_FAN_UP,SCALE_FAN_UP,1),
				                                              "time",TIME_GENRE_BOUNDS,
				                                              "delay",delayTime,
				                                              "easetype",iTween.EaseType.easeOutCubic));

				Hashtable tmpHashTable = iTween.Hash();
				tmpHashTable.Add("scale",Vector3.one);
				tmpHashTable.Add("time",TIME_GENRE_BOUNDS);
				// The shrink starts when the grow ends; with count 2 the grow runs 0.8–1.0 s and
				// the shrink 1.0–1.2 s.
				tmpHashTable.Add("delay",TIME_GENRE_BOUNDS + delayTime);
				tmpHashTable.Add("easetype",iTween.EaseType.easeInCubic);
				// Only the last shrink of the longer chain carries the completion callback; on a
				// tie only object 0 gets it, because i == 1 also needs _quiz1Count < _quiz2Count.
				// Example: counts 1 and 3 attach it to object 1's third shrink.
				if(quizCount == Mathf.Max(_quiz1Count,_quiz2Count) && count == quizCount - 1 && (i == 0 || _quiz1Count < _quiz2Count)){
					tmpHashTable.Add("oncomplete","OnCompleteGrowGenre");
					tmpHashTable.Add("oncompletetarget",gameObject);
				}
				
				// 縮小．
				iTween.ScaleTo(m_genreObjList[i], tmpHashTable);

				// The sound plays only for the longer chain (both chains on a tie), while every
				// bounce still spawns an effect.
				StartCoroutine( PlayGenreEffect(delayTime, m_genreObjList[i].transform.localPosition, (quizCount == Mathf.Max(_quiz1Count,_quiz2Count)) ) );
			}
		} 

		// ファン数値増加．
		FanUp ((m_isFanUpOnlyCombo)? TIME_GENRE_BOUNDS : totalGenreTime);

		// アニメーションが何も無い場合は即完了．
		if(m_isFanUpOnlyCombo && !m_isExistFanUp && onComp != null){
			onComp();
		}
	}

	private IEnumerator PlayGenreEffect(float delay, Vector3 pos, bool isPlaySE)
	{
		yield return new WaitForSeconds(delay);
		// Skipped or finished runs spawn nothing after the delay.
		if(m_isResultGenreAnimationCompleted == false)
		{	// 効果音を鳴らす
			if(isPlaySE)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet1);
			}
			// The effect delegate has to be set through SetRequestShowFanUpEffect before any
			// effect plays.
			GameObject upEff = m_requestShowFanUpEffectDelegate();
			if(upEff != null){
				upEff.transform.parent = transform;
				upEff.transform.localPosition = new Vector3(pos.x, pos.y, POSITION_GENRE_EFF.z);
				upEff.layer = LayerMask.NameToLayer("QuizUI");
				upEff.transform.localScale = Vector3.one;
				if(m_effList == null){
					m_effList = new List<GameObject>();
				}
				m_effList.Add(upEff);
			}
			// Each effect lives 0.8 s; a skip may destroy it first, and a destroyed Unity object
			// compares equal to null, so it is not destroyed again here.
			yield return new WaitForSeconds(0.8f);
			if(upEff != null){
				m_effList.Remove(upEff);
				GameObject.Destroy(upEff);
			}
		}
	}
	/// <summary>
	/// Same spawn-and-expire sequence as PlayGenreEffect, gated by the combo flag instead.
	/// </summary>
	private IEnumerator PlayComboEffect(float delay, Vector3 pos, bool isPlaySE)
	{
		yield return new WaitForSeconds(delay);
		if(m_isResultComboAnimationCompleted == false)
		{	// 効果音を鳴らす
			if(isPlaySE)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet1);
			}
			GameObject upEff = m_requestShowFanUpEffectDelegate();
			if(upEff != null){
				upEff.transform.parent = transform;
				upEff.transform.localPosition = new Vector3(pos.x, pos.y, POSITION_GENRE_EFF.z);
				upEff.layer = LayerMask.NameToLayer("QuizUI");
				upEff.transform.localScale = Vector3.one;
				if(m_effList == null){
					m_effList = new List<GameObject>();
				}
				m_effList.Add(upEff);
			}
			yield return new WaitForSeconds(0.8f);
			if(upEff != null){
				m_effList.Remove(upEff);
				GameObject.Destroy(upEff);
			}
		}
	}

	/// <summary>
	/// ジャンルアニメーションの完了コールバック．
	/// </summary>
	private void OnCompleteGrowGenre(){

		// The flag is set before the callback so any effect coroutine still waiting spawns
		// nothing.
		m_isResultGenreAnimationCompleted = true;

		if(m_onCompGenreAction != null){
			m_onCompGenreAction();
		}
	}

	#endregion

	#region fan animation.

	/// <summary>
	/// ファン数値増加．
	/// </summary>
	private void FanUp(float time){

		if(m_isExistFanUp){

			// ファン数値アニメーション．
			Hashtable hashtable = new Hashtable();
			// Both ends are capped at 999999999, keeping the counter to nine digits.
			hashtable.Add("from",Mathf.Min(m_data.prevFan,999999999));
			hashtable.Add("to",Mathf.Min(m_data.fan,999999999));
			hashtable.Add("time",time);
			hashtable.Add("onupdate","OnUpdateFanValue");
			hashtable.Add("onupdatetarget",	gameObject);
			hashtable.Add("oncomplete","OnCompleteGrewFanUp");
			hashtable.Add("oncompletetarget",gameObject);
			iTween.ValueTo(m_fanText.gameObject,hashtable);


			// スケール変更．
			iTween.ScaleTo(m_fanRoot.gameObject,iTween.Hash("scale",new Vector3(SCALE_FAN_TEXT_UP,SCALE_FAN_TEXT_UP,1),
			                                                 "time",TIME_FAN_UP,
			                                                 "easetype",iTween.EaseType.easeOutQuad));

			// The shrink starts TIME_FAN_UP before the count-up ends and lasts 0.25 s; with time
			// 1.2 the text grows over 0–0.2 s and shrinks over 1.0–1.25 s.
			iTween.ScaleTo(m_fanRoot.gameObject,iTween.Hash("scale",Vector3.one,
			                                                "time",TIME_FAN_UP * 1.25f,
			                                                "delay",time - TIME_FAN_UP,
			                                                "easetype",iTween.EaseType.easeInQuad));	
		}
	}

	/// <summary>
	/// ファンアップアニメーションの完了処理．
	/// </summary>
	private void OnCompleteGrewFanUp(){

		// iTween情報．
		iTween tween = m_fanText.gameObject.GetComponent<iTween>();
		// Stops any tween still on the text and writes the capped final value, so the text ends on
		// it whatever the last update showed.
		if(tween != null){
			iTween.Stop(m_fanText.gameObject);
		}
		m_fanText.Text = String.Format("{0:#,0}",Mathf.Min(m_data.fan,999999999));

		// In the combo-only case no genre tween calls OnCompleteGrowGenre, so completion is
		// reported from here instead.
		if(m_isFanUpOnlyCombo && m_onCompGenreAction != null){
			m_onCompGenreAction();
		}
	}

	/// <summary>
	/// ファンアップアニメーションの更新処理．
	/// </summary>
	/// <param name="value">Value.</param>
	private void OnUpdateFanValue(int value){
		m_fanText.Text = String.Format("{0:#,0}",Mathf.Min(value,999999999));
	}

	#endregion

	#region combo.

	/// <summary>
	/// コンボ時のエフェクト．
	/// </summary>
	/// <param name="onComp">On comp.</param>
	public void ComboPop(Action onComp){
		// The icon grows for 0.4 s and then shrinks for 0.4 s; the shrink's oncomplete reports
		// completion at 0.8 s.
		if(m_data.combo > 0){
			m_onCompComboAction = onComp;

			// 拡大．
			iTween.ScaleTo(m_IdolIcon.gameObject,iTween.Hash("scale",new Vector3(SCALE_FAN_UP,SCALE_FAN_UP,1),
			                                                                     "time",TIME_COMBO_BOUNDS,
			                                                                     "easetype",iTween.EaseType.easeOutCubic));
			// 縮小．
			iTween.ScaleTo(m_IdolIcon.gameObject,iTween.Hash("scale",Vector3.one,
			                                                                     "time",TIME_COMBO_BOUNDS,
			                                                                     "delay",TIME_COMBO_BOUNDS,
			                                                                     "easetype",iTween.EaseType.easeInCubic,
			                                                                     "oncomplete","OnCompleteGrowCombo",
			                                                                     "oncompletetarget",gameObject));
			// ファンテキストの色の変更．
			m_fanText.FontColor = COLOR_FAN_TEXT_COMBO;
			// The effect starts at once, with sound, at the icon's local position.
			StartCoroutine(PlayComboEffect(0,m_IdolIcon.gameObject.transform.localPosition,true));
						
		}else{
			if(onComp != null){
				onComp();
			}
		}
	}

	/// <summary>
	/// コンボアニメーションの完了コールバック．
	/// </summary>
	private void OnCompleteGrowCombo(){
		if(m_onCompComboAction != null){
			m_onCompComboAction();
		}
	}

	/// <summary>
	/// ジャンルアニメーションをスキップ．
	/// </summary>
	public void SkipGenreAnimation(){
		
		m_isResultGenreAnimationCompleted = true;
		
		// ジャンルアニメーションを停止．
		for(int i = 0;i < m_genreObjList.Count;i++){
			GameObject tweenObj = m_genreObjList[i];
			iTween tween = tweenObj.GetComponent<iTween>();
			if(tween != null){
				iTween.Stop(tweenObj);
				
			}
			
			// スケール値を初期化．
			iTween.ScaleTo(tweenObj,Vector3.one,0);
		}
		
		// 演出オブジェクトがある場合
		if(m_effList != null && m_effList.Count > 0)
		{
			// Iterating backwards keeps Remove from shifting entries not yet visited.
			for(int i = m_effList.Count - 1; i >= 0; --i)
			{
				GameObject upEff = m_effList[i];
				m_effList.Remove(upEff);
				GameObject.Destroy(upEff);
			}
		}
		
		// ファンアニメーションを停止．		
		// iTween情報．
		iTween tween2 = m_fanText.gameObject.GetComponent<iTween>();
		// The final count is written only when a count-up tween was still on the text.
		if(tween2 != null){
			iTween.Stop(m_fanText.gameObject);
			m_fanText.Text = String.Format("{0:#,0}",m_data.fan);
		}
		
		// iTween情報．
		iTween tween3 = m_fanRoot.gameObject.GetComponent<iTween>();
		if(tween3 != null){
			iTween.Stop(m_fanRoot.gameObject);
			iTween.ScaleTo(m_fanRoot.gameObject,Vector3.one,0);
		}
	}
	
	/// <summary>
	/// コンボアニメーションをスキップ．
	/// </summary>
	public void SkipComboAnimation(){
		
		m_isResultComboAnimationCompleted = true;
		
		// アイコン．
		iTween tween = m_IdolIcon.gameObject.GetComponent<iTween>();
		// iTween.Stop halts every tween on the icon, so the floating animation stops too and needs
		// StartFlowAnimation to resume.
		if(tween != null){
			// コンボアニメーションを止める．
			iTween.Stop(m_IdolIcon.gameObject);
			
			// スケール値を初期化.
			iTween.ScaleTo(m_IdolIcon.gameObject,Vector3.one,0);
		}
		
		// 演出オブジェクトがある場合
		if(m_effList != null && m_effList.Count > 0)
		{
			for(int i = 0; i < m_effList.Count; ++i)
			{
				GameObject upEff = m_effList[i];
				GameObject.Destroy(upEff);
			}
			m_effList.Clear();
		}

	}
	
	#endregion

	#region tap listener
	
	/// <summary>
	/// 詳細ウィンドウ表示.
	/// </summary>
	private void OpenDetailDialog(){
		if(m_requestDetailShowDelegate != null){
			m_requestDetailShowDelegate(m_data);
		}

		// Opening the details discards any effects still playing.
		if(m_effList != null && m_effList.Count > 0)
		{
			for(int i = 0; i < m_effList.Count; ++i)
			{
				GameObject upEff = m_effList[i];
				GameObject.Destroy(upEff);
			}
			m_effList.Clear();
		}
	}

	#endregion
	
	#region callback.
	
	// 解説の表示．
	private void OnPushIdol(EX2D_Button sender){

		// Details open only when the idol has a non-empty description.
		if(string.IsNullOrEmpty(m_data.description) == false){
			OpenDetailDialog();
		}
	}
	
	#endregion
}
