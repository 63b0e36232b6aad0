/*
 * Runs a quiz question with six or nine answer buttons, where the player must pick the whole set
 * of correct answers. Setup builds the button grid and a row of indicator balls, one per correct
 * answer. It then shuffles the answer data with a seed stored in the QuizData, so a rebuild shows
 * the same order. EnterAnswers slides the buttons in and OnEntry writes their text. Presses go
 * through OnMAAnswerPressed to AddSelectID, which keeps m_selectNoList and grows or shrinks the
 * balls; GetCorrectState checks that list against m_correctNoList, and OnAnswer shows the outcome
 * on each button. Setup must run first, since it allocates the arrays the other methods read.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Quiz
{
	/// <summary>
	/// 選択肢が複数個ある時のクイズの挙動
	/// </summary>
	public class QuizSkillMultiAnswers : Base {

		/// <summary>
		/// アンサーブーストエフェクトの赤魔法陣パス名
		/// </summary>
		public const string PREFAB_ANSWER_MAGIC_CIRCLE = "Prefabs/Battle/QuizSkill/AnswerBoostEffect_MagicCircle";
		public const string PREFAB_ANSWER_BOOST_EFFECT = "Prefabs/Battle/QuizSkill/AnswerBoostEffect03";
		public const string PREFAB_ANSWER_ITEM = "Prefabs/Battle/Quiz_QSMultiAnswersItem";
		public const string PREFAB_ANSWER_BALL = "Prefabs/Battle/Quiz_QSMultiAnswersBall";

		public const int DISPLAY_QUIZ_MAX = 4;
		/// <summary>
		/// Number of full passes the adjacent-swap shuffle in Setup makes over the answer list.
		/// </summary>
		public const int DEFAULT_SHUFFLE_COUNT = 8;
		/// <summary>
		/// Base size that GetFontSize uses for answers of up to four characters.
		/// </summary>
		public const int DEFAULT_FONT_SIZE = 24;

		/// <summary>
		/// 4行の時の敷居
		/// </summary>
		public const float FOUR_ROW_MERGE = 56.0f;

		/// <summary>
		/// 3行の時の敷居
		/// </summary>
		public const float THREE_ROW_MERGE = 65.0f;

		/// <summary>
		/// 2行の時の敷居
		/// </summary>
		public const float TWO_ROW_MERGE = 96.0f;

		/// <summary>
		/// 縦に3つ並んだ時の敷居
		/// </summary>
		public const float THREE_COLUMN_MERGE = 150.0f;

		/// <summary>
		/// 縦に2つ並んだ時の敷居
		/// </summary>
		public const float TWO_COLUMN_MERGE = 200.0f;

		/// <summary>
		/// 回答のアニメーションの最大時間
		/// </summary>
		public const float MAX_ANIMATION_TIME = 0.9f;

		/// <summary>
		/// ブースト時に使う球の間の大きさ
		/// </summary>
		private float m_boostMerge = 40.0f;

		/// <summary>
		/// ボタンの色_Orange
		/// </summary>
		public readonly Color COLOR_ORANGE = new Color(1.0f, 0.804f,0.345f, 1.0f);
		
		/// <summary>
		/// ボタンの色_Blue
		/// </summary>
		public readonly Color COLOR_BLUE = new Color(0.392f, 0.475f, 0.906f, 1.0f);

		/// <summary>
		/// 最大列数
		/// </summary>
		private int m_columnMax;

		/// <summary>
		/// 最大行数
		/// </summary>
		private int m_rowMax;

		/// <summary>
		/// 表示する最大回答数
		/// </summary>
		private int m_answerMax;

		/// <summary>
		/// 列の時の敷居
		/// </summary>
		private float m_rowMerge;

		/// <summary>
		/// 行の時の敷居
		/// </summary>
		private float m_columnMerge;

		/// <summary>
		/// 正解リスト
		/// </summary>
		private List<int> m_correctNoList = new List<int>();

		/// <summary>
		/// 選択されたリスト
		/// </summary>
		private List<int> m_selectNoList = new List<int>();

		/// <summary>
		/// 回答のパネルリスト
		/// </summary>
		private List<GameObject> m_answerPanelList = new List<GameObject>();

		/// <summary>
		/// 回答のInfoリスト
		/// </summary>
		private MULTI_ANSWER_INFO[] m_answerInfoList;

		/// <summary>
		/// 回答の全体を格納しているGameObj
		/// </summary>
		[SerializeField]
		GameObject m_itemParent;

		/// <summary>
		/// 選択したものを並べておくためのGameObj
		/// </summary>
		[SerializeField]
		GameObject m_selectBallParent;

		/// <summary>
		/// 選択したものを並べておくためのGameObjの座標情報
		/// </summary>
		private Transform m_selectBallParentTrans;

		/// <summary>
		/// ブースト発生時の背景
		/// </summary>
		private List<GameObject> m_answerBonusIconBaseList = new List<GameObject>();

		/// <summary>
		/// ブースト発生時のパーツ
		/// </summary>
		private List<exSprite> m_answerBonusIconSpriteList = new List<exSprite>();

		/// <summary>
		/// 回答のデフォルト座標保存用
		/// </summary>
		private Vector3[] m_defaultPosList;

		/// <summary>
		/// 動く待ち
		/// </summary>
		[SerializeField]
		float m_delay = 0.5f;

		protected override void Awake(){
			base.Awake();
		}

		/// <summary>
		/// ゲーム更新ごとに呼ばれる処理(毎フレーム)
		/// </summary>
		private void Update(){
			// OnSS_AnswerCut_CallBack only sets this flag, so the work happens here on the next
			// Update. The flag is cleared first so each cut is handled once.
			if(isCutAnswer){
				isCutAnswer = false;
				UpdateSelectList();
			}
		}
		
		/// <summary>
		/// 選択肢のリストを更新している処理
		/// </summary>
		private void UpdateSelectList(){
			//回答リストないから探してく
			foreach(GameObject obj in m_answerPanelList){
				// A panel that was picked but has since been hidden by a cut is dropped from the
				// selection. The ball shrunk is the one at the new count, the last lit one,
				// because balls show how many are picked, not which. Clearing isActive stops a
				// later pass from removing the same id again.
				QSMultiAnswersItem item = obj.GetComponent<QSMultiAnswersItem>();
				//操作不能オブジェクト
				if(item.isSelected && !obj.activeInHierarchy && item.isActive){
					//リスト消して
					m_selectNoList.Remove(item.id);
					//球消して
					UnSelectAnim(m_answerBonusIconSpriteList[m_selectNoList.Count]);
					//書き換え処理走らないようにフラグ立てておく
					item.isActive = false;
				}
			}
		}
		/// <summary>
		/// The layout comes from the answer count: 9 gives 3 rows by 3 columns, and 6 gives 3 rows
		/// by 2 columns. No other count sets a layout here.
		/// </summary>
		public override void Setup(QuizData quizData)
		{
			//初期位置
			Vector2 firstPos = new Vector2();
			//数にともなって行数、列数決めてく
			switch(quizData.maAnswerList.Count){
				// For 9 answers, buttons start at (-150, 90) and step 150 right and 65 down, so x
				// is -150, 0, 150 and y is 90, 25, -40.
				case 9:
					m_rowMax = 3;
					m_columnMax = 3;
					m_rowMerge = THREE_ROW_MERGE;
					m_columnMerge = THREE_COLUMN_MERGE;
					firstPos = new Vector2(-m_columnMerge,90);
					break;
				case 6:
					m_rowMax = 3;
					m_columnMax = 2;
					m_rowMerge = THREE_ROW_MERGE;
					m_columnMerge = TWO_COLUMN_MERGE;
					// For 6 answers, the two columns sit at x = -100 and 100, centred on zero with
					// the 200 spacing.
					firstPos = new Vector2(-100,90);
					break;
			}

			m_answerMax = m_rowMax * m_columnMax;
			//敷居とか諸々を計算
			m_answerInfoList = new MULTI_ANSWER_INFO[m_answerMax];
			//default座標置き場
			m_defaultPosList = new Vector3[m_answerMax];
			//座標情報をGet
			m_selectBallParentTrans = m_selectBallParent.transform;

			// Buttons are created in row-major order, so instanceID runs from 0 to m_answerMax-1
			// and matches the name AnswerN (N = id + 1) that OnMAAnswerPressed maps back to an id.
			var prefab = Resources.Load(PREFAB_ANSWER_ITEM);
			//最大個数分ObjとすClass作る
			int instanceID = 0;
			for(var i = 0 ; i < m_rowMax ; i++){
				for(var h = 0 ; h < m_columnMax ; h++){
					//infoクラスだけ作っておいて
					MULTI_ANSWER_INFO info = new MULTI_ANSWER_INFO ();
					//Listにいれとく
					m_answerInfoList[instanceID] = info;

					//多分それっぽい名前がいるので適当につける
					string objectName = "Answer" + (instanceID+1).ToString();
					GameObject obj = (GameObject)GameObject.Instantiate(prefab);
					//並べてく
					obj.transform.parent = m_itemParent.transform;
					obj.name = objectName;
					//ボタンコンポーネントを使う用に
					obj.GetComponent<EX2D_Button>().CallBackClass = this.gameObject;
					//座標を数値に基づいて作る
					obj.transform.localPosition = new Vector3(firstPos.x + (h*m_columnMerge),firstPos.y - (i*m_rowMerge),-80);
					//Updateで使う
					m_answerPanelList.Add(obj);
					//ItemComponentをとって
					QSMultiAnswersItem item = obj.GetComponent<QSMultiAnswersItem>();
					//初期設定をしてく
					item.SetButtonCover(false);

					// The id is fixed to the creation slot and never changes, while the info
					// objects are shuffled below. IsCorrect and the selection list rely on this
					// id, not on array position.
					item.id = instanceID;
					item.isSelected = false;
					item.isActive = true;

					info.id = instanceID;
					info.obj = obj;
					info.defaultPos = obj.transform.localPosition;
					info.sysFontText = obj.GetComponentInChildren<SysFontText>();
					info.text = "";
				
					//Defaultのやつ格納
					m_defaultPosList[instanceID] = info.defaultPos;
					//データが入っていないため非表示
					obj.SetActive(false);
					instanceID++;
				}
			}

			if (quizData != null)
			{
				// Correct indices refer to positions in maAnswerList, so isCorrect is set before
				// the shuffle, while each index and its answer still line up.
				m_correctNoList.Clear();
				//クイズの中から正解回答の番号を囲ってって
				foreach (int index in quizData.maCorrectIndexList)
				{
					m_correctNoList.Add(index);
				}
				int answerNum = quizData.maAnswerList.Count;
				//クイズの情報に沿ってInfoを編集してく
				for (int answerIt = 0; answerIt < answerNum; answerIt++)
				{
					//リストから参照しても代入した変数はメモリ上の同じ箇所見てるのでしっかり編集できる
					m_answerInfoList[answerIt].text = quizData.maAnswerList[answerIt];
					m_answerInfoList[answerIt].isCorrect = m_correctNoList.Contains(answerIt);
				}
			}

			//シードをとっておく
			int seed = Random.seed;
			// Reusing the stored seed replays the same swaps, so setting up the same question
			// again gives the same order. The first call takes the current seed and saves it at
			// the end.
			if (quizData.isDoneShuffle)
			{
				seed = quizData.shuffleSeed;
			}
			// This reseeds Unity's shared generator, so later Random calls anywhere also follow
			// from this seed.
			Random.seed = seed;
			//ここは規模は小さいですが、QuizManagerにあるシャッフルのやり方とほぼ一緒
			for (var shuffleIt = 0; shuffleIt < DEFAULT_SHUFFLE_COUNT; shuffleIt++)
			{
				// Each pass walks adjacent pairs and swaps each pair with a 50% chance, for eight
				// passes in all. Only the info objects move; each still holds its own button, text
				// and id.
				for (var answerIt = 0; answerIt < m_answerMax - 1; answerIt++)
				{
					//なんかめんどいので50:50でいいかな。
					if (Random.Range(0, 100) < 50)
					{
						var tmp = m_answerInfoList[answerIt];
						m_answerInfoList[answerIt] = m_answerInfoList[answerIt + 1];
						m_answerInfoList[answerIt + 1] = tmp;
					}
				}
			}
			//次使うとき用保存しとく
			quizData.shuffleSeed = seed;
			quizData.isDoneShuffle = true;

			// After the shuffle, slot k's stored position goes to whichever info now sits at index
			// k, so EnterAnswers slides each button to its new slot. Text is cleared here and
			// written later by OnEntry.
			for (var answerIt = 0; answerIt < m_answerMax; answerIt++)
			{
				//シャッフルのおかげですでに文章とかは入ってる
				//反映するだけで良い。
				var info = m_answerInfoList[answerIt];
				info.defaultPos = m_defaultPosList[answerIt];

				var sysFontText = info.sysFontText;
				//反映されたら解除
				if (sysFontText != null)
				{
					sysFontText.Text = string.Empty;
				}
			}

			//選択リストの絵柄の大きさ合わせるようの枠
			exSpriteBorder border = m_selectBallParent.GetComponent<exSpriteBorder>();
			border.height = 41f;

			//ブースト時に使う球のprefab
			var prefab2 = Resources.Load(PREFAB_ANSWER_BALL);

			//正解の数に基づいて行う処理場わり手も書かずして正規化してくね
			if(m_correctNoList.Count == 2){
				// Ball spacing depends on the number of correct answers; any other count keeps the
				// value m_boostMerge already holds.
				m_boostMerge = 60.0f;
			}else if(m_correctNoList.Count == 3){
				m_boostMerge = 40.0f;
			}

			// This offset centres the ball row on zero. For 2 correct answers, -(1)*30 = -30 puts
			// balls at -30 and 30; for 3, -(2)*20 = -40 puts them at -40, 0 and 40.
			float idou = -(m_correctNoList.Count-1) * (m_boostMerge/2.0f);

			for(var i = 0;i < m_correctNoList.Count;i++){
				//Grayの球
				GameObject grayBall = (GameObject)GameObject.Instantiate(prefab2);
				//キャラの絵柄入ってる奴
				GameObject characteImage = (GameObject)GameObject.Instantiate(prefab2);
				//赤球
				var grayBallTrans = grayBall.transform;
				var kiraBallTrans = characteImage.transform;
				var grayBallSprite = grayBall.GetComponent<exSprite>();
				grayBallTrans.parent = m_selectBallParentTrans;
				// The grey ball sits in front (z -2) of the character ball (z -1) at the same
				// spot. It starts shrunk to 0.001 and hidden until SelectAnim shows it and grows
				// it.
				grayBallTrans.localPosition = new Vector3(idou + i*m_boostMerge,0,-2);
				grayBallTrans.localScale = new Vector3(0.001f,0.001f,1.0f);
				Utils.ReplaceSpriteByName(grayBallSprite , "btn_gray", false, true);
				//キャラ絵柄
				kiraBallTrans.parent = m_selectBallParentTrans;
				kiraBallTrans.localPosition = new Vector3(idou + i*m_boostMerge,0,-1);
				Utils.ReplaceSpriteByName(characteImage.GetComponent<exSprite>() , "btn_kara", false, true);
				//anim用に保存
				m_answerBonusIconSpriteList.Add(grayBallSprite);
				m_answerBonusIconBaseList.Add(characteImage);
				//灰球は非表示状態がデフォ
				grayBall.SetActive(false);
			}
		}

		/// <summary>
		/// 選択肢を選んだときの処理
		/// </summary>
		/// <returns>utton</returns>
		/// <param name="select_id">Select identifier.</param>
		public override bool AddSelectID (int select_id)
		{
			// Pressing an id that is already in the list toggles it off; otherwise the id is
			// added. The removal inside the foreach is followed at once by break, so enumeration
			// does not go on over the changed list.
			bool result = true;
			//すでに選んでるリストにあるかどうかを見る(ストックちぇっく)
			foreach(int targetId in m_selectNoList){
				if(select_id == targetId){
					result = false;
					//非選択状態にするからリストから外す
					m_selectNoList.Remove(targetId);
					break;
				}
			}
			//選ばれてたら非選択状態(ストックがすでに選択状態のやつの場合)
			if(!result){
				// After the removal, Count points at the last lit ball, which shrinks. With three
				// picked and one removed, ball 2 goes out whichever answer was unpicked.
				UnSelectAnim(m_answerBonusIconSpriteList[m_selectNoList.Count]);
				return false;
			//選ばれてなかったら選択状態(ストックが非選択状態のやつの場合)
			}else{
				// Before the add, Count is the first unlit ball, for example ball 0 on the first
				// pick. Returning true tells the caller this press picked the answer.
				SelectAnim(m_answerBonusIconSpriteList[m_selectNoList.Count]);
				m_selectNoList.Add(select_id);
				return true;
			}
		}

		/// <summary>
		/// ボタンを押したら球が現れるアニメーション
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		void SelectAnim(exSprite sprite){
			// The sprite is reset to grey because GetCorrectState may already have recoloured this
			// ball red or blue.
			sprite.gameObject.SetActive(true);
			Utils.ReplaceSpriteByName(sprite , "btn_gray", false, true);
			iTween.ScaleTo(sprite.gameObject,iTween.Hash("x",1,"y",1,"time",0.2f));
		}
		/// <summary>
		/// 押したボタンをストックに戻したら球が消えるアニメーション
		/// </summary>
		/// <param name="sprite">Sprite.</param>
		void UnSelectAnim(exSprite sprite){
			// The ball only shrinks and stays active, so SelectAnim can grow it again later.
			iTween.ScaleTo(sprite.gameObject,iTween.Hash("x",0.001f,"y",0.001f,"time",0.2f));
		}

		/// <summary>
		/// 回答の結果を出す
		/// </summary>
		/// <returns>The correct state.</returns>
		public override CorrectState GetCorrectState ()
		{
			//数が違ってたらその時点で間違い
			if(m_selectNoList.Count != m_correctNoList.Count){
				// Picking fewer or more answers than there are correct ones gives no result yet,
				// rather than a wrong one.
				return CorrectState.Unsettled;
			}
			//ブーストできるかできないかを格納
			bool isCorrect = true;

			//インデックスとっておく
			int it = 0;
			//回答を参照してって
			foreach(int targetId in m_selectNoList){
				//正解かどうかを参照
				if(!IsCorrect(targetId)){
					// Ball i is coloured for the i-th pick in selection order: red when that pick
					// is correct, blue when it is not. With two correct answers, picks [4, 1] and
					// only 4 correct, ball 0 turns red, ball 1 turns blue, and the result is
					// Incorrect.
					isCorrect = false;
					//ブーストの球も間違い状態にさせる
					//間違ってる球には青色をつけておく。
					Utils.ReplaceSpriteByName(m_answerBonusIconSpriteList[it] , "btn_blue", false, true);

				//正解してる場合には赤色をつける
				}else{
					Utils.ReplaceSpriteByName(m_answerBonusIconSpriteList[it] , "btn_red", false, true);
				}
				it++;
			}

			if(isCorrect){
				return CorrectState.Correct;
			}else{
				return CorrectState.Incorrect;
			}
		}

		/// <summary>
		///  回答の初期設定してく（文章はいれない）
		/// </summary>
		public override void EnterAnswers ()
		{
			// Each button starts 1000 to the right of its slot and tweens back on x only. Delays
			// are spread over MAX_ANIMATION_TIME, so with 9 answers each starts 0.1 s after the
			// one before and the last starts at 0.8 s.
			int num = m_answerInfoList.Length;
			//選択肢を並べていく処理
			//場所を決めていざ移動
			for (int i = 0; i < num; ++i)
			{
				MULTI_ANSWER_INFO info = m_answerInfoList[i];
				GameObject obj = info.obj;
				//正解だったときには任意のクラスに正解したフラグを立てておく(あんまり意味はない)
				if(info.isCorrect){
					// This item flag is set to true only here; OnAnswer, Correct and
					// GetSSAnswerTargetList read it.
					obj.GetComponent<QSMultiAnswersItem>().isCorrect = true;
				}

				Vector3 localPos = info.defaultPos;
				localPos.x = localPos.x + 1000;
				obj.GetComponent<exSpriteBorder>().color=Color.white;
				//とりあえず右に動かす
				obj.transform.localPosition = localPos;
				obj.SetActive(true);

				//X座標を戻して移動アニメーション
				iTween.MoveTo(obj,iTween.Hash("x",info.defaultPos.x,"time",0.3f,"delay",i*(MAX_ANIMATION_TIME/num),"easetype",iTween.EaseType.easeInOutQuart));
			}
			//正解したものを並べていく親のパネル
			m_selectBallParentTrans.localPosition = new Vector3(0,178,-5);
			// The ball row starts at zero scale at y 178 and pops to full size after m_delay.
			// OnCompleteSelectBallParentScale then moves it down to y 118.
			m_selectBallParentTrans.localScale = new Vector3(0.0f,0.0f,1.0f);

			iTween.ScaleTo(m_selectBallParent,iTween.Hash("x",1,"y",1,"time",0.1f,"delay",m_delay,"easetype",iTween.EaseType.easeOutCirc,"oncomplete","OnCompleteSelectBallParentScale","oncompletetarget",this.gameObject));
		}

		/// <summary>
		/// 背景位置変更処理
		/// </summary>
		void OnCompleteSelectBallParentScale(){
			iTween.MoveTo(m_selectBallParent,iTween.Hash("y",118,"islocal",true,"time",0.1f,"easetype",iTween.EaseType.easeOutCirc));
		}


		/// <summary>
		/// 回答部分を全て上へ引かせる処理（おわるときには親を消すので必要ないかもだけど一応つくっとく）
		/// </summary>
		public override void EscapeAnswers ()
		{
			// Unlike EnterAnswers, this moves each button 2000 up at once with no tween. It also
			// reactivates every button, including ones hidden earlier.
			for (int i = 0; i < m_answerMax; ++i)
			{
				MULTI_ANSWER_INFO info = m_answerInfoList[i];
				GameObject obj = info.obj;
				obj.SetActive(true);
				obj.GetComponentInChildren<SysFontText>().Text = string.Empty;
				obj.transform.localPosition += Vector3.up * 2000f;
			}
		}

		/// <summary>
		/// 入場時にもろもろのでーたをいれる。
		/// </summary>
		public override void OnEntry ()
		{
			for (int i = 0; i < m_answerMax; ++i)
			{
				// This fills in the text that Setup cleared. Index i holds the shuffled info, so
				// each text moves with its answer to the new slot.
				SysFontText sysFontText = m_answerInfoList[i].sysFontText;

				if (sysFontText != null)
				{
					sysFontText.Text = m_answerInfoList[i].text;
					sysFontText.FontSize = this.GetFontSize(sysFontText.Text);
				}
			}
		}

		/// <summary>
		/// 回答文の文字数に基づいて拡大縮小する(動かさなくて済んだ)
		/// </summary>
		/// <param name="text">Text.</param>
		private int GetFontSize(string text)
		{
			// Size drops by 2 per character beyond four. A 7-character answer gets 24 - 2*3 = 18,
			// and answers of four or fewer characters keep 24.
			return DEFAULT_FONT_SIZE - (2 * Mathf.Max(0, text.Length - 4));
		}

		/// <summary>
		/// 回答したかどうかにかかわらずおこなう処理
		/// </summary>
		/// <param name="is_collect">If set to <c>true</c> is_collect.</param>
		public override void OnAnswer (bool is_collect)
		{

			//回答の枠をまわしてって
			foreach (GameObject answer in m_answerPanelList)
			{
				// Each button gets one of three outcomes. Unpicked wrong answers collapse on y.
				// Correct answers get a cover, plus a circle mark and orange if they were picked.
				// The final branch covers picked wrong answers, which get a cross mark and blue.
				answer.GetComponent<exSpriteBorder>().color=Color.white;
				QSMultiAnswersItem item = answer.GetComponent<QSMultiAnswersItem>();
				//色変更やだから、cloverっぽいアニメーションにする。
				item.ResetButton();
				//末路に基づいて挙動を変える
				if (!item.isSelected && !item.isCorrect)
				{
					//押したボタンで回答データないのは非表示にしてー
					iTween.ScaleTo(answer,iTween.Hash("y",0,"time",0.2f,"easetype",iTween.EaseType.easeOutBack));
				}
				//回答が正解で回答が選んでたら背景をオレンジに変える。

				else if (item.isCorrect)
				{
					//押して正解のやつはオレンジ
					if(item.isSelected){
						CreateMaruPanel(answer.transform , 0);
						answer.GetComponent<exSpriteBorder>().color = COLOR_ORANGE;
					}
					item.SetButtonCover(true);
				}else{
					CreateBatuPanel(answer.transform , 0);
					answer.GetComponent<exSpriteBorder>().color = COLOR_BLUE;
				}
			}
			//ブーストの球にも背景つける
			if(is_collect){
				// Only a correct result adds the magic circle under the ball row and one boost
				// effect on each character ball, placed at local z -50.
				CreateMagic();

				var prefab = Resources.Load(PREFAB_ANSWER_BOOST_EFFECT);
				foreach(GameObject correctAnswer in m_answerBonusIconBaseList){
					GameObject effect = (GameObject)GameObject.Instantiate(prefab);
					var effectTrans = effect.transform;
					effectTrans.parent = correctAnswer.transform;
					effectTrans.localPosition = Vector3.back * 50;
				}
			}
		}

		/// <summary>
		/// スキルブースト用の処理
		/// </summary>
		public void ForceAllCorrect(){
			//ストックないからリストを初期化する
			m_selectNoList.Clear();
			//場の球も消す
			foreach(exSprite sprite in m_answerBonusIconSpriteList){
				// Every grey ball is shrunk and the list emptied so Correct can refill it from
				// zero. Otherwise AddSelectID would toggle off correct answers that were already
				// picked.
				UnSelectAnim(sprite);
			}
			//正常処理流す
			Correct();
		}

		/// <summary>
		/// 赤魔法陣をつける
		/// </summary>
		private void CreateMagic(){
			GameObject magicCircle = (GameObject)GameObject.Instantiate(Resources.Load(PREFAB_ANSWER_MAGIC_CIRCLE));
			var magicTrans = magicCircle.transform;
			magicTrans.parent = m_selectBallParentTrans;
			magicTrans.localPosition = Vector3.back * 50;
		}

		/// <summary>
		/// The mark grows to 0.9 (the MAX_ANIMATION_TIME value used as a scale) over 0.5 s. A
		/// second tween then shrinks it back to zero, starting 1 s after the first one begins.
		/// </summary>
		protected override void CreateBatuPanel(Transform parent , float delay){
			GameObject answerbatu =(GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
			var answerbatuTrans = answerbatu.transform;
			answerbatuTrans.parent = parent;
			answerbatuTrans.localPosition = new Vector3(-80,0,-10);
			answerbatuTrans.localScale = new Vector3(0.0f,0.0f,0.0f);

			iTween.ScaleTo(answerbatu.gameObject,iTween.Hash("x",MAX_ANIMATION_TIME,"y",MAX_ANIMATION_TIME,"z",MAX_ANIMATION_TIME,"time",0.5f,"delay",delay,"easetype",iTween.EaseType.easeOutBack));
			iTween.ScaleTo(answerbatu.gameObject,iTween.Hash("x",0,"y",0,"z",0,"time",0.5f,"delay",1.0f + delay,"easetype",iTween.EaseType.easeInBack));
		}
		
		protected override void CreateMaruPanel(Transform parent , float delay){
			GameObject answerPanel =(GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
			var answerPanelTrans = answerPanel.transform;
			answerPanelTrans.parent = parent;
			answerPanelTrans.localPosition = new Vector3(-80,0,-10);
			answerPanelTrans.localScale = new Vector3(0.0f,0.0f,0.0f);

			iTween.ScaleTo(answerPanel.gameObject,iTween.Hash("x",MAX_ANIMATION_TIME,"y",MAX_ANIMATION_TIME,"z",MAX_ANIMATION_TIME,"time",0.5f,"delay",delay,"easetype",iTween.EaseType.easeOutBack));
			iTween.ScaleTo(answerPanel.gameObject,iTween.Hash("x",0,"y",0,"z",0,"time",0.5f,"delay",1.0f + delay,"easetype",iTween.EaseType.easeInBack));
			// Only the last circle created is kept in m_maruObject; when several correct answers
			// are picked, the earlier circles are not referenced.
			m_maruObject = answerPanel;
		}

		/// <summary>
		/// タイムアップの時の処理
		/// </summary>
		public override void OnTimeUp ()
		{
			// Time-up is shown as a wrong result, so no magic circle or boost effects appear.
			OnAnswer(false);
		}

		/// <summary>
		/// 回答を正解にする処理
		/// </summary>
		public override void Correct ()
		{
			//回答している選択肢の情報をさらってよう
			foreach(GameObject answer in m_answerPanelList){
				// This walks the panels and picks each correct one, stopping once the picks match
				// the correct count and are all correct. Each call to GetCorrectState where the
				// counts match also recolours the balls.
				QSMultiAnswersItem item = answer.GetComponent<QSMultiAnswersItem>();
				//正解のものを押したことにする
				if(item.isCorrect){
					item.isSelected = true;
					//内部リストに格納しておく
					AddSelectID(item.id);
				}
				//ちゃんと処理されたら終えておく
				if(GetCorrectState() == CorrectState.Correct){
					return;
				}
			}
		}

		/// <summary>
		/// 1ミリタイム出すときに消えてないものをどうにかする。
		/// </summary>
		/// <returns>The s Sanswer target list.</returns>
		public override List<GameObject> GetSSAnswerTargetList ()
		{
			// Targets are the visible wrong answers. When none remain, the method returns null
			// rather than an empty list.
			List<GameObject> result = new List<GameObject>();
			//回答のパネルさらっておく
			foreach (GameObject answer in m_answerPanelList)
			{
				bool ok = true;
				//回答データがない場合
				if (!answer.activeInHierarchy)
				{
				ok = false;

					//正解の場合
				}
				else if (answer.GetComponent<QSMultiAnswersItem>().isCorrect)
				{
				// not target event object when this object is correct choice.
				ok = false;
				}
				//リストに格納する
				if (ok){
					result.Add(answer);
				}
			}
			//もしなければnull変してる
			if(result.Count < 1){
				return null;
			}
			return result;
		}

		/// <summary>
		/// 選択肢の現在数を返す
		/// </summary>
		/// <returns>The active answers number.</returns>
		public override int GetActiveAnswersNum ()
		{
			int num = 0;
			foreach (MULTI_ANSWER_INFO info in m_answerInfoList)
			{
				// Only buttons that are active count, so ones hidden by a cut are left out.
				if (info.obj.activeInHierarchy) ++num;
			}
			return num;
		}

		/// <summary>
		/// 正解要素数
		/// </summary>
		/// <returns>The correct answers number.</returns>
		public override int GetCorrectAnswersNum ()
		{
			return m_correctNoList.Count;
		}

		/// <summary>
		/// 与えられたIdが正解のidかどうかを見る
		/// </summary>
		/// <returns><c>true</c>, if correct was ised, <c>false</c> otherwise.</returns>
		/// <param name="targetId">Target identifier.</param>
		private bool IsCorrect(int targetId)
		{
			// The lookup goes by id, not array index, because the shuffle reorders
			// m_answerInfoList. An id that matches nothing counts as wrong.
			foreach(MULTI_ANSWER_INFO mainfo in m_answerInfoList){
				if(mainfo.id == targetId){
					return mainfo.isCorrect;
				}
			}
			return false;
		}

		/// <summary>
		/// スキルによって呼ばれる処理(減らすときに呼ばれる処理)
		/// </summary>
		public override void OnSS_Answer_CallBack ()
		{
			ForceAllCorrect();
		}

		bool isCutAnswer;
		/// <summary>
		/// 減らしたときに呼ばれる処理
		/// </summary>
		public override void OnSS_AnswerCut_CallBack ()
		{
			isCutAnswer = true;
		}

		public override void OnMenuPressed()
		{
		}

		/// <summary>
		/// 選択肢のボタンが押されたときに呼ばれるメソッド
		/// </summary>
		/// <param name="button">Button.</param>
		private void OnMAAnswerPressed(EX2D_Button button){
			// Presses are ignored unless the quiz manager is in its Quiz state.
			QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
			//防御防御(ちゃんと考えて)
			if (quizManager.GetState() != QuizManager.State.Quiz)
			{
				return;
			}
			int id = 0;
			bool isSelect;
			QSMultiAnswersItem item;
			//名前で判定してしたのは保存しとく
			switch(button.name){
				// This maps the names given in Setup back to ids; a name that is not listed leaves
				// id at 0.
				case "Answer1":
					id = 0;
					break;
				case "Answer2":
					id = 1;
					break;
				case "Answer3":
					id = 2;
					break;
				case "Answer4":
					id = 3;
					break;
				case "Answer5":
					id = 4;
					break;
				case "Answer6":
					id = 5;
					break;
				case "Answer7":
					id = 6;
					break;
				case "Answer8":
					id = 7;
					break;
				case "Answer9":
					id = 8;
					break;
				case "Answer10":
					id = 9;
					break;
				case "Answer11":
					id = 10;
					break;
				case "Answer12":
					id = 11;
					break;
			}
			//Idに基づいて普段通りの処理してく
			isSelect = AddSelectID(id);
			// The item's isSelected follows AddSelectID's result, so a second press on the same
			// button unpicks it. The select sound plays only when an answer is picked.
			item = button.GetComponent<QSMultiAnswersItem>();
			if (isSelect)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);
				item.isSelected = true;
			}else{
				item.isSelected = false;
			}
			item.PressButton(isSelect);
		}
	}

	/// <summary>
	/// 回答情報が格納されたclass
	/// </summary>
	public class MULTI_ANSWER_INFO{
		/// <summary>
		/// Id
		/// </summary>
		public int id;
		/// <summary>
		/// 選択肢のobj
		/// </summary>
		public GameObject obj;
		/// <summary>
		/// 文章がついてるobj
		/// </summary>
		public SysFontText sysFontText;
		/// <summary>
		/// 初期座標の格納場所
		/// </summary>
		public Vector3 defaultPos;
		/// <summary>
		/// 文章のデータ場所
		/// </summary>
		public string text;
		/// <summary>
		/// 正解かどうかを判別する場所
		/// </summary>
		public bool isCorrect;
	}
}
