/*
 * Moves one attack effect from a start point to an end point over a set time, then spawns a hit
 * effect and notifies the caller. RequestMoveEx (or RequestMoveForQTE, which forwards to it)
 * stores the endpoints, the timing and the callback, builds the ball from a given prefab or from a
 * Resources prefab chosen by attribute, and turns on per-frame movement. Each Update interpolates
 * the straight line, adds the curve's height on y, and feeds a short LineRenderer trail from
 * recent positions. When normalized time reaches 1, OnMoveComplete stops movement, hides the
 * children, spawns the hit effect and fires the callback. Initialize must set the attribute before
 * a request, because the legacy prefab paths depend on it.
 */
using UnityEngine;

// 攻撃するボールの情報
public class RaidAttackBall : MonoBehaviour {
	private LineRenderer m_line = null;
	private GameObject m_ball = null;
	private GameObject m_assetHit = null;

    private GameObject m_completeArg; // 終了通知関数の引数
    private System.Action<GameObject> m_onComplete;
	private Vector3[] m_prevPosList;
	private bool m_isFinishMove = false;

	// ボールのアニメーション一覧
	private AnimationCurve m_curve = null;
	private Vector3 m_startPos;
	private Vector3 m_endPos;
	private float m_nowTime = 0.0f;
	private bool m_isActivateBallEffect = false;

	/// <summary>
	/// -1 matches no attribute case, so without Initialize the legacy paths fall to their default
	/// branches.
	/// </summary>
	private int m_ballAttr = -1;

	/// <summary>
	/// Trail length: one vertex for the ball itself plus m_numLineVertex-1 remembered positions.
	/// </summary>
	private int m_numLineVertex = 4;
	private float m_finishTime = 0.2f;

    /// <summary>
    /// Once set to false by RequestMoveForQTE, nothing shown here sets it back to true.
    /// </summary>
    private bool m_isNeedHitEffect = true;  // QTE 用にヒットエフェクトを再生しないフラグ

    /// <summary>
    /// 初期化
    /// </summary>
	/// <param name="ballAttr">属性</param>
	public void Initialize( int ballAttr )
	{
		m_ballAttr = ballAttr;
	}//func

	/// <summary>
	/// 破棄
	/// </summary>
	public void Cleanup()
	{
		//シーン遷移などの強制クリーンアップのための破棄
		Destroy( this.gameObject );
	}//func

	void OnDestroy()
	{
		Cleanup();
	}

	void Update() 
    {
		UpdateBallEffect();
	}

    /// <summary>
    /// 投球(カーブ攻撃対応版)
    /// </summary>
	/// <param name="exCurve">投球の移動カーブ</param>
	/// <param name="startPos">始点</param>
	/// <param name="endPos">終点</param>
	/// <param name="time">移動時間</param>
    /// <param name="completeArg">終了通知関数の引数</param>
    /// <param name="onComplete">終了通知関数</param>
	public void RequestMoveEx(AnimationCurve exCurve,
	                          Vector3 startPos, 
	                          Vector3 endPos, 
	                          float time,
                              GameObject completeArg,
                              System.Action<GameObject> _onComplete,
							  GameObject assetAttack,
							  GameObject assetHit)
	{
		m_completeArg = completeArg;
		m_onComplete = _onComplete;
		m_assetHit = assetHit;

		m_startPos = startPos;
		m_endPos = endPos;

		m_finishTime = time;
		m_nowTime = 0.0f;

		m_isActivateBallEffect = true;
		m_isFinishMove = false;

		// エフェクト初期化
		if( assetAttack != null ) {
			m_ball = (GameObject)Instantiate( assetAttack );
			m_line = m_ball.GetComponentInChildren<LineRenderer>();
		}
		else {
			// The legacy path leaves m_line untouched, so unless an earlier request set it, the
			// trail step below does nothing.
			CreateLegacyAttackEffect();
		}
		
		// Must follow ball creation, because it reads the m_line that was just found in the attack
		// prefab.
		PrepareLineRenderer(startPos);

		// 親設定
		Transform ballTrans = m_ball.transform;
		ballTrans.parent      = this.transform;
		ballTrans.localScale = Vector3.one;
		ballTrans.position   = startPos;
		// Forward +z with up +y is the identity rotation, which clears any rotation carried by the
		// prefab.
		ballTrans.rotation   = Quaternion.LookRotation(new Vector3(0, 0, 1), new Vector3(0, 1, 0));

		// 軌道は自由に設定できるようにする
		m_curve = exCurve;

		// 既存実装では外部から設定されていないためデフォルト値で水平投球
		if( m_curve == null ){
			// With no curve given, the ball follows the default arc instead of a straight line.
			m_curve = MakeDefaultBallAnimationCurve ();
		}//if
	}//func

    /// <summary>
    /// 投球(QTE死亡攻撃用)
    /// </summary>
	public void RequestMoveForQTE(AnimationCurve exCurve,
	                              Vector3 startPos,
	                              Vector3 endPos,
	                              float time,
	                              GameObject completeArg,
	                              System.Action<GameObject> _onComplete,
	                              GameObject assetAttack)
	{
        // Together with the null hit asset passed below, this guarantees no hit effect at all for
        // the QTE throw.
        m_isNeedHitEffect = false;

		//投球処理はカーブ攻撃対応版に任せる
		RequestMoveEx (exCurve, startPos, endPos, time, completeArg, _onComplete, assetAttack, null);
	}//func

	//標準ボール軌道のアニメーションカーブを作成
	private AnimationCurve MakeDefaultBallAnimationCurve()
	{
		// Value 0 at both ends with tangents +4 and -4 gives the Hermite curve 4t - 4t², so the
		// ball rises to a height of 1 at t = 0.5 and lands back on the line at t = 1.
		Keyframe outKey = new Keyframe(0, 0.0f, 0, 4);			//4 辺りで安定
		Keyframe inKey = new Keyframe(1, 0, -4, 0);

		AnimationCurve anim = new AnimationCurve();
		anim.AddKey(outKey);
		anim.AddKey(inKey);

		return anim;
	}//func

	void UpdateBallEffect() 
    {
		// ボール動く
		if( m_isActivateBallEffect == false ) {
			return;
		}

		// The trail is updated before the ball moves, so it lags the ball by one frame.
		UpdateLineRenderer();

		m_nowTime += Time.deltaTime;
		if( m_nowTime >= m_finishTime ) {
			// Clamping makes time land exactly on 1.0. With m_finishTime 0.2 and 0.06-second
			// frames, the sequence 0.06, 0.12, 0.18, 0.24 becomes 0.2, so completion fires on the
			// fourth frame.
			m_nowTime = m_finishTime;
		}

		float time = (m_nowTime/m_finishTime);

		// ボール位置
        float pos_y  = m_curve.Evaluate (time);
		Vector3 ballPos = Vector3.Lerp(m_startPos, m_endPos, time);
        // The curve value is added on top of the straight-line y, so it acts as a height offset,
        // not an absolute height.
        ballPos.y += pos_y;
		m_ball.transform.position = ballPos;
        
		// 終了検知
		if( time >= 1.0f ) {
			OnMoveComplete ();
		}
	}

	private void OnMoveComplete()
	{
		// Hides the ball and trail while keeping this object alive as the parent of the hit
		// effect.
		Utils.DeactivateChildren( this.gameObject, false );			//子オブジェクトを非アクティブにする
		this.gameObject.SetActive( true );
		
		m_isActivateBallEffect = false;
		m_isFinishMove = true;

		if( m_assetHit != null ){
			GameObject hitEffect = (GameObject)Instantiate( m_assetHit );
			Transform hitTrans = hitEffect.transform;
			hitTrans.parent      = this.transform;
			// The hit effect is placed 0.2 units toward -z from where the ball stopped.
			hitTrans.position   = m_ball.transform.position + new Vector3(0, 0, -0.2f);
			hitTrans.localScale = Vector3.one;
		}
		else if (m_isNeedHitEffect)
		{
			CreateLegacyHitEffect();
		}

		if (m_onComplete != null) {
			m_onComplete(m_completeArg);
			// Nulled after the call, so the caller is notified once per request.
			m_onComplete = null;
		}
	}

	private void PrepareLineRenderer(Vector3 emitPos)
	{
		// ラインが無ければ何もしない
		if( m_line == null ){
			return;
		}

		if( m_numLineVertex <= 0 ){
			return;
		}

		// 発射口位置で設定しておく
		m_line.SetVertexCount(m_numLineVertex);
		for (int i=0; i<m_numLineVertex; i++) {
			m_line.SetPosition(i, emitPos);
		}

		// 過去の数はラインの先頭分減らす
		m_prevPosList = new Vector3[m_numLineVertex-1];
		for (int i=0; i<m_numLineVertex-1; i++) {
			m_prevPosList[i] = emitPos;
		}
	}

	private void SetupColorForLineRenderer()
	{
		if( m_line == null ){
			return;
		}

		switch( m_ballAttr ){
		case (int)(CardParameter.ATTRIBUTE.FIRE):
		{
			m_line.SetColors( new Color(1.0f, 0.0f, 0.25f, 1.0f), new Color(1.0f, 0.8f, 0.8f, 1.0f) );
			break;
		}
		case (int)(CardParameter.ATTRIBUTE.WATER):
		{
			m_line.SetColors( new Color(0.0f, 0.2f, 1.0f, 1.0f), new Color(0.7f, 0.9f, 1.0f, 1.0f) );
			break;
		}
		case (int)(CardParameter.ATTRIBUTE.EARTH):
		{
			m_line.SetColors( new Color(0.95f, 0.6f, 0.0f, 1.0f), new Color(0.6f, 0.6f, 0.5f, 1.0f) );
			break;
		}
		case (int)(CardParameter.ATTRIBUTE.DARK):
		{
			m_line.SetColors( new Color(0.3f, 0, 0.3f, 1.0f), new Color(0.3f, 0, 0.3f, 1.0f) );
			break;
		}
		case (int)(CardParameter.ATTRIBUTE.LIGHT):
		{
			m_line.SetColors( new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f) );
			break;
		}
		default:
		{
			// NONE：とりあえず適当に設定しておく
			m_line.SetColors( new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(0.8f, 0.8f, 0.8f, 1.0f) );
			break;
		}
		}
	}

	private void UpdateLineRenderer()
	{
		// ラインが無ければ何もしない
		if( m_line == null ){
			return;
		}

		if( m_prevPosList == null || m_prevPosList.Length <= 0 ){
			return;
		}

		// 後ろから自分のポジションを
		Vector3 myPos = m_ball.transform.position;
		for (int i=0; i<m_numLineVertex-1; i++) {
			// Oldest remembered position first. With 4 vertices, vertices 0 to 2 take prev[2],
			// prev[1] and prev[0], and vertex 3 gets the current position.
			m_line.SetPosition(i, m_prevPosList[m_numLineVertex-2 - i]);
		}

		// 自分のポジション設定
		m_line.SetPosition(m_numLineVertex-1, myPos);

		// 後ろから前に再設定する
		for (int i=m_numLineVertex-2; i>0; i--) {
			// -2はリストサイズと頂点数の差
			m_prevPosList[i] = m_prevPosList[i-1];
		}

		// 自分のポジションにセットする
		if( m_ball != null ){
			m_prevPosList[0] = myPos;
		}
	}

	private GameObject CreateLegacyAttackEffect()
	{
		// The attribute picks the suffix; EARTH loads the "thunder" prefab and any other value
		// loads "friend_none".
		string prefabName = "Prefabs/Battle/RaidBattle/eff_ch_attachball_{0}";
		string buildName = string.Empty;
		switch( m_ballAttr ){
		case (int)(CardParameter.ATTRIBUTE.FIRE):		{ buildName = string.Format(prefabName, "fire");		break; }
		case (int)(CardParameter.ATTRIBUTE.WATER):		{ buildName = string.Format(prefabName, "water");		break; }
		case (int)(CardParameter.ATTRIBUTE.EARTH):		{ buildName = string.Format(prefabName, "thunder");		break; }
		case (int)(CardParameter.ATTRIBUTE.DARK):		{ buildName = string.Format(prefabName, "dark");		break; }
		case (int)(CardParameter.ATTRIBUTE.LIGHT):		{ buildName = string.Format(prefabName, "light");		break; }
		default:	{ buildName = string.Format(prefabName, "friend_none");		break; } // NONE:テストで友達にしておく
		}
		m_ball = (GameObject)Instantiate( Resources.Load( buildName ) );

		return m_ball;
	}

	private GameObject CreateLegacyHitEffect()
	{
		string prefabName = "Prefabs/Battle/Effect/Attack{0}";
		string buildName = string.Empty;
		switch( m_ballAttr ){
		case (int)(CardParameter.ATTRIBUTE.FIRE):		{ buildName = string.Format( prefabName, "Fire");		break; }
		case (int)(CardParameter.ATTRIBUTE.WATER):		{ buildName = string.Format( prefabName, "Water");		break; }
		case (int)(CardParameter.ATTRIBUTE.EARTH):		{ buildName = string.Format( prefabName, "Thunder");	break; }
		case (int)(CardParameter.ATTRIBUTE.DARK):		{ buildName = string.Format( prefabName, "Dark");		break; }
		case (int)(CardParameter.ATTRIBUTE.LIGHT):		{ buildName = string.Format( prefabName, "Light");		break; }
		default:	{ buildName = string.Format( prefabName, "Fire");		break; } // NONE:とりあえず火にしておく
		}
		
		GameObject effectHit = (GameObject)Instantiate( Resources.Load( buildName ) );
		
		Transform hitTrans = effectHit.transform;
		hitTrans.parent      = this.transform;
		hitTrans.position   = m_ball.transform.position + new Vector3(0, 0, -0.2f);
		// The legacy hit prefabs are authored large, so they are scaled down to 0.02.
		hitTrans.localScale = Vector3.one * 0.02f;		//エフェクトの寸法に合わせた縮尺
		
		return effectHit;
	}

	/// <summary>
	/// Becomes true when movement completes and is reset to false by each new request; callers may
	/// also set it directly.
	/// </summary>
	public bool IsFinishMove { 
		get{ return m_isFinishMove; }
		set{ m_isFinishMove = value; }
	}
}
