/*
 * Runs a spot-the-picture quiz type. Setup picks the correct choice number, writes that choice's
 * answer into the question text, hides the picture and disables the button, then starts a texture
 * download. The download callback attaches the quiz image and a hidden readable answer image. A
 * tap is mapped into the picture rectangle, and the answer-image pixel under it is colour-matched
 * to one of four choice colours to set the selection, which GetCorrectState compares with the
 * correct number. Each renderer, button, locator and background has a normal and a 4:3 variant,
 * chosen on every call from the current screen type.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	public class SpotPicture : Base
	{
		/// <summary>
		/// Each coordinate is below NONE_SELECT_POSITION_THRS, so ShowRaidMemberAnswer returns null
		/// for this position instead of drawing a cursor.
		/// </summary>
		private readonly Vector2 NONE_SELECT_POSITION = new Vector2(-100f, -100f);

		/// <summary>
		/// Choice numbers run 0 to 3, and UnityEngine.Random.Range(0, MAX_ANSWER_NUM) excludes 4.
		/// </summary>
		private const int MAX_ANSWER_NUM = 4;	// フレームが４個しかないflm仕様
		private const float NONE_SELECT_POSITION_THRS = -90.0f;
		/// <summary>
		/// Pixels of the answer image are matched against these four colours in
		/// GetNearestChoiceColorNumber, and the colour's index is the choice number.
		/// </summary>
		private readonly Color COLOR_CHOICE_0 = Color.red;
		private readonly Color COLOR_CHOICE_1 = Color.blue;
		private readonly Color COLOR_CHOICE_2 = Color.green;
		private readonly Color COLOR_CHOICE_3 = Color.magenta;
		private readonly string QUIZ_TEXT_REPLACE_WORD = "##";

        //-- 通常画面
		[SerializeField] private Transform			m_locatorLeftBottom = null;		//!< 設置座標(左下)
		[SerializeField] private Transform			m_locatorRightTop = null;		//!< 設置座標(右上)
		[SerializeField] private MeshRenderer		m_quizTextureRenderer = null;	//!< クイズ画像
		[SerializeField] private MeshRenderer		m_answerTextureRenderer = null;	//!< 答え画像
		[SerializeField] private EX2D_Button		m_answerButton	= null;			//!< 答えボタン
		[SerializeField] private GameObject			m_BG	= null;

        //-- タブレット画面
		[SerializeField] private Transform m_locatorLeftBottom_4_3 = null;
		[SerializeField] private Transform m_locatorRightTop_4_3 = null;
		[SerializeField] private MeshRenderer m_quizTextureRenderer_4_3 = null;
		[SerializeField] private MeshRenderer m_answerTextureRenderer_4_3 = null;
		[SerializeField] private EX2D_Button m_answerButton_4_3 = null;
		[SerializeField] private GameObject m_BG_4_3	= null;
		[SerializeField] private GameObject m_shadow_4_3	= null;

		/// <summary>
		/// -1 means nothing chosen (Unsettled). A tap, Correct, Incorrect or SelectIncorrectID sets
		/// it.
		/// </summary>
		private int 		m_selectID = -1;
		private int 		m_correctNumber = -1;
		private Texture2D	m_answerTexture = null;
		private QuizData 	m_data = null;

		/// <summary>
		/// Normalised position inside the picture rectangle (0 to 1 per axis) after a tap, (0,0)
		/// after Correct or Incorrect, or the sentinel after time over.
		/// </summary>
		private Vector2		m_selectPosition;

		private bool		m_isFinishedDownload = false;
		/// <summary>
		/// Makes GetCorrectState report Incorrect whatever m_selectID holds. Setup clears it.
		/// </summary>
		private bool		m_raidIsTimeOver = false;

		#region 外部からの呼び出し関連
		// 4:3で表示されているか判定
		private bool IsWideTabletAspect()
		{
			if ( Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3 ){
				return true;
			}
			return false;
		}

		public bool IsFinishedPrepareQuestion() { return m_isFinishedDownload; }

		public override void EnterAnswers() {}

		public override void EscapeAnswers() {}
		#endregion

		#region QuizTypeBase関数オーバーライド
		// 画面表示直後に再生される処理
		public override void OnEntry()
		{
			// クイズ画像の表示にする
			var quizRenderer = GetTargetQuizTextureRenderer();
			// Shows the image and enables the button that Setup hid and disabled.
			if ( quizRenderer != null )
			{
				quizRenderer.gameObject.SetActive( true );
			}

			// 答えボタンを押せるようにする
			var target_answerButton = GetTargetAnswerButton();
			if ( target_answerButton != null )
			{
				target_answerButton.ButtonEnable = true;
			}
		}

		// 答えが表示されたタイミングで再生される処理
		public override void OnAnswer( bool is_collect )
		{
			// is_collect is not read. The reveal depends only on m_correctNumber.
			var target_answerRenderer = GetTargetAnswerTextureRenderer();
			if ( target_answerRenderer == null ){ return; }
			target_answerRenderer.gameObject.SetActive( true );
			Material material = target_answerRenderer.material;
			if ( material.HasProperty( "_TargetRemainColor" ) )
			{
				// m_correctNumber 1 to 3 picks its own colour. 0, or any other value, keeps red.
				Color target_color = COLOR_CHOICE_0;
				switch ( m_correctNumber )
				{
				case 1: target_color = COLOR_CHOICE_1; break;
				case 2: target_color = COLOR_CHOICE_2; break;
				case 3: target_color = COLOR_CHOICE_3; break;
				}
				material.SetColor( "_TargetRemainColor", target_color );
			}
			if ( material.HasProperty( "_RemainExChangeColor" ) )
			{
				// Starts fully transparent. The tween below then drives its alpha between 0 and
				// 0.6.
				Color color = Color.white;
				color.a = 0.0f;
				material.SetColor( "_RemainExChangeColor", color );
				
				Color other_color = Color.black;
				other_color.a = 0.5f;
				if ( IsWideTabletAspect() && m_shadow_4_3 != null ){
					m_shadow_4_3.SetActive( true );
				}
				material.SetColor( "_OtherExChangeColor", other_color );
				// Ping-pongs 0 to 0.6 over one second, ignoring the time scale. Each value reaches
				// OnUpdateCorrectSpotBlink, which iTween finds by its name string, so renaming
				// that method stops the blink without an error.
				iTween.ValueTo(
					gameObject,
					iTween.Hash( "from",  0.0f, "to", 0.6f, "time", 1.0f, "looptype", "pingpong", "ignoretimescale", true,
								"onupdate", "OnUpdateCorrectSpotBlink", "absoluteapply", true ));
			}
		}

		// 答え画像が表示された後に再生される処理--> 点滅演出
		private void OnUpdateCorrectSpotBlink( float blinkAlpha )
		{
			var target_answerRenderer = GetTargetAnswerTextureRenderer();
			Material material = target_answerRenderer.material;
			Color color = Color.white;
			color.a = blinkAlpha;
			material.SetColor( "_RemainExChangeColor", color );
		}

		// 時間切れ(イベントの設定をしていないため当たり判定は無い）
		public override void OnTimeUp(){}

		/// <summary>
		/// Time-over path. It chooses the first index that is not the correct one (1 when the
		/// correct number is 0, otherwise 0), so the result is Incorrect.
		/// </summary>
		public override void SelectIncorrectID()
		{
			m_raidIsTimeOver = true;
			m_selectPosition = NONE_SELECT_POSITION;	// 小数値で-1.0fをいれているから範囲外にすると「-90.0fより小さいならnullで表示させない」という判定の時に誤認識する可能性があるので|-90より下に設定
			for ( int id = 0; id < MAX_ANSWER_NUM; ++id ){
				if( id != m_correctNumber ){
					m_selectID = id;
					return;
				}
			}
		}
		
		public Vector2 GetSelectPosition() { return m_selectPosition; }

		// 回答判定系の呼び出し
		public override int GetSelectNo() { return m_selectID; }
		
		// 設定
		public override void Setup( QuizData data )
		{
			m_raidIsTimeOver = false;

			// クイズ画像を非表示に
			GetTargetQuizTextureRenderer().gameObject.SetActive( false );

			// 回答ボタンを押せない状態に
			var target_answerButton = GetTargetAnswerButton();
			if ( target_answerButton != null )
			{
				target_answerButton.ButtonEnable = false;
			}

			// BG の表示をONにする
			var target_BGObj = GetTartgetBGObj();
			if ( target_BGObj != null )
			{
				target_BGObj.SetActive( true );
			}

			if( IsWideTabletAspect() && m_shadow_4_3 != null )
			{
				m_shadow_4_3.SetActive( false );	// 影部分は4:3専用なのでこちらはnull許容
			}

			// 画像DL開始
			m_data = data;
			StartDownloadSpotPictureQuizImage( m_data );
			// 選択肢の抽選
			int old_seed = UnityEngine.Random.seed;
			// シード値の取得
			if (m_data.isDoneShuffle) {
				old_seed = m_data.shuffleSeed;
			}
			
			UnityEngine.Random.seed = old_seed;
			
			// ディフェンダーの場合は抽選せずにサーバーから送られてくる正解番号に従う
			if( EL_Singleton<GameManager>.I.IsDefender() || EL_Singleton<GameManager>.GetInstance().IsCoop2P() )
			{
				m_correctNumber = m_data.correctNo;
			}
			else
			{
				m_correctNumber = UnityEngine.Random.Range( 0, MAX_ANSWER_NUM );
			}
			
			// 次に他のシャッフルする場合のシード値を計算したものを保管
			m_data.shuffleSeed = old_seed;	// QuizManager.GetInstance().shuffleChoices()でオーバーライトするので、このtypeに保存した物を入れておかないといけないので注意！！
			m_data.isDoneShuffle = true;

			// 抽選番号よりanswer文字列を抽出して問題文の「##」を置き換え
			if( m_correctNumber < m_data.answer.Length )
			{
				var answer = m_data.answer[ m_correctNumber ];
				m_data.text = m_data.text.Replace( QUIZ_TEXT_REPLACE_WORD, answer );
			}
		}

		// スポットピクチャクイズデータのダウンロード
		private void StartDownloadSpotPictureQuizImage(QuizData data)
		{
			// Resets the ready flag and queues the data with the resource manager. The callback
			// fires when the manager finishes.
			m_isFinishedDownload = false;
			var manager = EL_Singleton<SpotPictureQuizResourceManager>.I;
			manager.AddData( data );
			manager.StartDownload(OnCompleteDownloadSpotPictureQuizImage);
		}
		private void OnCompleteDownloadSpotPictureQuizImage(int result)
		{
			// A negative result opens a yes/no network error dialog. 0 moves to the FATAL scene,
			// and any other reply retries, queueing m_data again.
			if( result < 0 )
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (int _result) =>
					{
						if (_result == 0) 
						{
							EL_Singleton<GameManager>.I.ChangeScene( GameManager.SceneState.FATAL );
						}
						else
						{
							StartDownloadSpotPictureQuizImage( m_data );
						}
					});
				return;
			}

			m_isFinishedDownload = true;
			// 素材適用
			var manager = EL_Singleton<SpotPictureQuizResourceManager>.I;
			// The quiz image is only displayed. The answer image is fetched readable because
			// GetPixel reads it on the CPU when a tap is checked.
			var quiz_spot_picture_texture = manager.GetTextureNonReadable( m_data.spotPictureQuizImgName );
			if ( quiz_spot_picture_texture != null )
			{
				Utils.SetRendererMainTexture( GetTargetQuizTextureRenderer(), quiz_spot_picture_texture );
			}
			var answer_spot_picture_texture = manager.GetTextureReadable( m_data.spotPictureAnswerImgName );
			if ( answer_spot_picture_texture != null )
			{
				m_answerTexture = answer_spot_picture_texture;
				var answerRenderer = GetTargetAnswerTextureRenderer();
				if ( answerRenderer != null ){
					Utils.SetRendererMainTexture( answerRenderer, m_answerTexture );
					// Stays hidden until OnAnswer reveals it.
					answerRenderer.gameObject.SetActive( false );
				}
			}
		}

		/// <summary>
		/// Choices cannot be added by ID here. Selection only comes from a tap, Correct, Incorrect
		/// or SelectIncorrectID.
		/// </summary>
		public override bool AddSelectID(int select_id) { return false; }
		
		public override CorrectState GetCorrectState()
		{
			if( m_raidIsTimeOver )
				return CorrectState.Incorrect;	// スポットピクチャはポジション系なので特別
			if ( m_selectID != -1 )
			{
				if ( m_selectID == m_correctNumber )
				{
					return CorrectState.Correct;
				}
				return CorrectState.Incorrect;
			}
			return CorrectState.Unsettled;
		}

		// 正解にさせる
		public override void Correct()
		{
			m_selectID = m_correctNumber;
			m_selectPosition = new Vector2( 0.0f, 0.0f );
		}
		
		// 不正解
		public override void Incorrect()
		{
			// Picks the same wrong index as SelectIncorrectID but leaves the time-over flag and
			// the position sentinel unset.
			for (int id = 0; id < MAX_ANSWER_NUM; ++id) {
				if ( id == m_correctNumber ) { continue; }
				m_selectID = id;
				break;
			}
			m_selectPosition = new Vector2( 0.0f, 0.0f );
		}

		#endregion

		#region 押下時の座標チェック
		private void OnPressedSpotPicture( EX2D_Button btn )
		{
			if ( !CheckQuizButtonEnableState() ) { return; }
			// Once a choice is set, further taps are ignored.
			if ( GetCorrectState() != CorrectState.Unsettled ) { return; }	// ヘルプ系

			// Taps before the answer image has loaded do nothing.
			if ( m_answerTexture == null ){ return; }
			Vector2 pos = Input.mousePosition;
			Vector3 mousePos = new Vector3( pos.x, pos.y, 0.0f );

			// Locators are world positions, so both corners are converted to screen pixels with
			// the UI camera to compare with the mouse.
			Vector3 leftbottomPos = EL_Singleton<GameManager>.I.UICamera.WorldToScreenPoint( GetLeftBottomPos() );
			Vector3 rightTopPos = EL_Singleton<GameManager>.I.UICamera.WorldToScreenPoint( GetRightTopPos() );

			// ボタンの位置、サイズ情報からボタン内の位置を計算
			float width		= rightTopPos.x - leftbottomPos.x;
			float height	= rightTopPos.y - leftbottomPos.y;
			float diffx		= mousePos.x - leftbottomPos.x;
			float diffy		= mousePos.y - leftbottomPos.y;
			// Collapsed or inverted locators would give zero or negative spans. The smallest
			// positive float avoids dividing by zero.
			if ( width <= 0.0f ){ width = float.Epsilon; }
			if ( height <= 0.0f ){ height = float.Epsilon; }
			// Example: corners (100,200) and (500,600) with a tap at (300,500) give (0.5, 0.75).
			// On a 256x256 answer image that is pixel (128, 192).
			float positionx	= diffx / width;
			float positiony	= diffy / height;

			// ボタン内位置からCube内位置を求める
			int positionX = Mathf.FloorToInt( m_answerTexture.width * positionx );
			int positionY = Mathf.FloorToInt( m_answerTexture.height * positiony );

			// 求めた位置の色情報をCube内位置から求める
			Color color = m_answerTexture.GetPixel( positionX, positionY );
			// No matching colour gives -1, which leaves the state Unsettled, plays no sound and
			// keeps the old position.
			m_selectID = GetNearestChoiceColorNumber( color );

			if ( m_selectID != -1 )
			{
				m_selectPosition = new Vector2( positionx, positiony );
				EL_Singleton<SoundManager>.I.PlaySE( SoundManager.SE.Select );
			}
		}
		/// <summary>
		/// Defender and coop 2P allow taps only in the Quiz state or their member-skill-wait state.
		/// They refuse a wait state where a skill disables selection, and refuse once all answers
		/// are being shown. Other modes defer to QuizManager.IsQuizButtonEnableState.
		/// </summary>
		private bool CheckQuizButtonEnableState()
		{
			// ゲームマネージャー系
			GameManager game_manager = EL_Singleton<GameManager>.GetInstance();
			QuizManager quiz_manager = EL_Singleton<QuizManager>.GetInstance();
			
			// ディフェンダーの場合
			if( game_manager.IsDefender() ){
				//  サーバントスキル使用中
				if( quiz_manager.GetState() == QuizManager.State.RaidMemberSkillWait && quiz_manager.IsDisabledSelectAnswerBySS() ){
					return false;
				}
				// クイズで待機中&&サーバントスキル使用中で無い
				else if( quiz_manager.GetState() != QuizManager.State.Quiz && quiz_manager.GetState() != QuizManager.State.RaidMemberSkillWait ){
					return false;
				}
				// 全員の回答が揃い回答表示を行っている
				else if( quiz_manager.IsAllReadyShowSelector() ){
					return false;
				}
			}
			else if( game_manager.IsCoop2P() ){
				//  サーバントスキル使用中
				if( quiz_manager.GetState() == QuizManager.State.Coop2PMemberSkillWait && quiz_manager.IsDisabledSelectAnswerBySS() ){
					return false;
				}
				// クイズで待機中&&サーバントスキル使用中で無い
				else if( quiz_manager.GetState() != QuizManager.State.Quiz && quiz_manager.GetState() != QuizManager.State.Coop2PMemberSkillWait ){
					return false;
				}
				// 全員の回答が揃い回答表示を行っている
				else if( quiz_manager.IsAllReadyShowSelector() ){
					return false;
				}
			}
			else if( quiz_manager.IsQuizButtonEnableState() == false ){
				return false;
			}
			return true;
		}
		#endregion

		#region スキル系
		/// <summary>
		/// This type offers no answer targets to skills: a null list, zero counts and empty
		/// callbacks.
		/// </summary>
		public override List<GameObject> GetSSAnswerTargetList() { return null;	}

		public override int GetActiveAnswersNum() { return 0; }

		public override int GetCorrectAnswersNum() { return 0; }

		public override void OnSS_Answer_CallBack() {}

		public override void OnSS_AnswerCut_CallBack() {}

		public override void OnMenuPressed() { }
		#endregion

		// 取得
		private GameObject GetTartgetBGObj()
		{
			if( IsWideTabletAspect() ){
				return m_BG_4_3;
			} else {
				return m_BG;
			}
		}
		private MeshRenderer GetTargetQuizTextureRenderer()
		{
			if( IsWideTabletAspect() ){
				return m_quizTextureRenderer_4_3;
			} else {
				return m_quizTextureRenderer;
			}
		}
		private MeshRenderer GetTargetAnswerTextureRenderer()
		{
			if( IsWideTabletAspect() ){
				return m_answerTextureRenderer_4_3;
			} else {
				return m_answerTextureRenderer;
			}
		}
		private EX2D_Button GetTargetAnswerButton()
		{
			if( IsWideTabletAspect() ){
				return m_answerButton_4_3;
			} else {
				return m_answerButton;
			}
		}
		/// <summary>
		/// These return world-space corners. Taps convert them to screen space, and
		/// ShowRaidMemberAnswer uses them directly.
		/// </summary>
		private Vector3 GetLeftBottomPos()
		{
			if( IsWideTabletAspect() ){
				return m_locatorLeftBottom_4_3.position;
			} else {
				return m_locatorLeftBottom.position;
			}
		}
		private Vector3 GetRightTopPos()
		{
			if( IsWideTabletAspect() ){
				return m_locatorRightTop_4_3.position;
			} else {
				return m_locatorRightTop.position;
			}
		}

		/// <summary>
		/// Returns the first choice whose RGB lies within 0.1 of the pixel, checked in order 0 to
		/// 3, with alpha ignored. Example: (0.95, 0.02, 0.03) is about 0.062 from red, so the
		/// result is 0. A pixel near none of the colours gives -1.
		/// </summary>
		public int GetNearestChoiceColorNumber( Color color )
		{
			Vector3 color_vector = new Vector3( color.r, color.g, color.b );
			Vector3 target_vector;
			target_vector = new Vector3( COLOR_CHOICE_0.r, COLOR_CHOICE_0.g, COLOR_CHOICE_0.b );
			if( Vector3.Distance( color_vector, target_vector ) < 0.1f ){ return 0; }
			target_vector = new Vector3( COLOR_CHOICE_1.r, COLOR_CHOICE_1.g, COLOR_CHOICE_1.b );
			if( Vector3.Distance( color_vector, target_vector ) < 0.1f ){ return 1; }
			target_vector = new Vector3( COLOR_CHOICE_2.r, COLOR_CHOICE_2.g, COLOR_CHOICE_2.b );
			if( Vector3.Distance( color_vector, target_vector ) < 0.1f ){ return 2; }
			target_vector = new Vector3( COLOR_CHOICE_3.r, COLOR_CHOICE_3.g, COLOR_CHOICE_3.b );
			if( Vector3.Distance( color_vector, target_vector ) < 0.1f ){ return 3; }
			return -1;
		}

		/// <summary>
		/// answerSpotX and answerSpotY use the same normalised space as GetSelectPosition. The
		/// cursor prefab is parented under the quiz renderer and placed by scaling the locator
		/// rectangle. Example: corners (0,0,0) and (4,3,0) with spot (0.5, 0.75) give (2, 2.25,
		/// -10).
		/// </summary>
		public RaidMemberCursor ShowRaidMemberAnswer( int playerNo, float answerSpotX, float answerSpotY, float time )
		{
			if( answerSpotX < NONE_SELECT_POSITION_THRS || answerSpotY < NONE_SELECT_POSITION_THRS ){
				return null;
			}

			GameObject raid_member_answer = (GameObject)GameObject.Instantiate( UnityEngine.Resources.Load( "Prefabs/Battle/RaidBattle/RaidMemberCursor_SpotPicture" ) );
			raid_member_answer.transform.parent = GetTargetQuizTextureRenderer().transform;
			raid_member_answer.transform.localPosition = Vector3.zero;
			
			RaidMemberCursor cursor = raid_member_answer.GetComponent<RaidMemberCursor>();
			cursor.SetInfo( playerNo, time, (int)RaidMemberCursor.FrameType.SPOT_PICTURE );
			Vector3 leftbottomPos = GetLeftBottomPos();
			Vector3 rightTopPos = GetRightTopPos();
			Vector3 dist = rightTopPos - leftbottomPos;
			// z is the left-bottom locator's z minus 10.
			Vector3 answerPos = leftbottomPos + new Vector3(dist.x * answerSpotX, dist.y * answerSpotY, -10.0f);
			raid_member_answer.transform.position = answerPos;

			return cursor;
		}

		#region MonoBehaviourから継承しているコールバック関数

		/// <summary>
		/// Frees the spot-picture resources held by the manager when this object is destroyed,
		/// provided the manager instance exists.
		/// </summary>
		void OnDestroy()
		{
			var manager = EL_Singleton<SpotPictureQuizResourceManager>.I;
			if ( manager != null )
			{
				manager.ReleaseResource();
			}
		}
		#endregion
	}
}
