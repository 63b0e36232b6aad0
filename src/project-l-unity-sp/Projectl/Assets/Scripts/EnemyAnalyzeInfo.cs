/*
 * Builds a stacked panel of analysis rows for one enemy: HP, counter, angry mode, angry condition
 * and next action. SetupEnemyInfo resets m_rowCount and calls CreateInfo once per requested row.
 * Each call places a text prefab under m_textRoot and an awake-ball icon under m_iconRoot at y =
 * -27 times the row index, then increments the count. SetupFrameHeight then resizes the frame from
 * the same count plus any extra height for a wrapped next-action row. The method returns the panel
 * height.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAnalyzeInfo : MonoBehaviour
{
	/// <summary>
	/// typeList stores these as ints (HP is 0 through AngryDetail 4), so reordering the enum
	/// changes what stored numbers mean. Rows always appear in the order HP, counter, angry, angry
	/// condition, next action, whatever the list's order.
	/// </summary>
	public enum AnalyzeInfo
        {
                HP,     // HP
                Counter,        //　カウンター
                NextAction,     // 次回行動
                Angry,          // 激怒モード
                AngryDetail,    // 激怒モード発動条件
        }

	/// <summary>
	/// Added to the returned height only when at least one row exists.
	/// </summary>
	const float MARGIN = 70.0f;
	/// <summary>
	/// Vertical step between rows; row n sits at y = -27n for both text and icon.
	/// </summary>
	const float CELL_HEIGHT = 27.0f;
	const float FRAME_BASE_HEIGHT = 23.0f;
	const float MARGIN_BETWEEN_ICON_AND_TEXT = 5.0f;
	const float WIDTH_ICON_HP = 31.0f;
	const float WIDTH_ICON_COUNTER = 22.4f;
	/// <summary>
	/// Non-HP text with this many characters or more drops to the mini font size.
	/// </summary>
	const int LENGTH_TEXT_MINI = 15;
	const int LENGTH_TEXT_HP_MINI = 20;
	const int FONT_SIZE_TEXT_MINI = 14;
	const int FONT_SIZE_TEXT_BIG = 21;
	const int FONT_SIZE_TEXT_MIDDLE = 18;

        const int WIDTH_TEXT_AERA = 300;
        const int HEIGHT_TEXT_AREA = 120;
	const float HEIGHT_TEXT_COL = 20.0f;

	/// <summary>
	/// Single-character sample whose measured height is treated as one line.
	/// </summary>
	const string TEXT_ONE_LINE_SAMPLE = "あ";
	                                              
        [SerializeField] exSpriteBorder m_frame;
        [SerializeField] GameObject m_iconRoot;
        [SerializeField] GameObject m_textRoot;

        int m_rowCount;
	/// <summary>
	/// Set only when a next-action row wraps; nothing here resets it to zero, so it keeps its last
	/// value across calls.
	/// </summary>
	float m_heightNextActionText;	// 次回行動が二行にわたって表示されるとき用。

	/// <summary>
        /// 敵の各情報をテキストに表示して、フレームの大きさを決め、各情報作成した後の縦幅を返す。
        /// </summary>
        public float SetupEnemyInfo(Enemy _enemy, List<int> typeList)
        {
                // Returns 0 without creating rows or resizing the frame.
                if(_enemy == null || typeList == null || typeList.Count == 0)
                {
                        return 0;
                }

                m_rowCount = 0;

                var info_prefab = Resources.Load("Prefabs/Battle/DetialBuffText");


                if (typeList.Contains((int)AnalyzeInfo.HP)) {
			// HP
			// HP = 現在のHP / 総HP
			string hp = Utils.ValueAddComma(_enemy.param.currentHp);
			string maxhp = Utils.ValueAddComma(_enemy.param.hp);

			string text = hp + " / " + maxhp;
			CreateInfo(info_prefab, text, SkillData.AwakeType.Analyze ,AnalyzeInfo.HP);
		}

                if (typeList.Contains((int)AnalyzeInfo.Counter)) {
                        // カウンター
                        // 形態によって、カウンターが違うので、数値は無し
                        for (int i = 0; i < _enemy.buffs.Count; i++)
			{
				var buff = _enemy.buffs [i];
				// Each SkillCounter or SkillCounterToAi buff adds its own row, so two such buffs
				// produce two identical rows. The counter text falls back to the AI's counter type
				// when empty.
				switch (buff.type) {
				case Enemy.BuffType.SkillCounter:
				case Enemy.BuffType.SkillCounterToAi:
					string hp_0 = _enemy.AnalyzeEnemyCounterText;
					if (string.IsNullOrEmpty (hp_0) && _enemy.ai != null) {
						hp_0 = _enemy.ai.GetAnalyzeEnemyCounterType ();
					}
					string text_0 = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_COUNTER"), hp_0);
					CreateInfo (info_prefab, text_0, SkillData.AwakeType.Analyze2, AnalyzeInfo.Counter);
					break;
				}
                        }
                }

		if (typeList.Contains ((int)AnalyzeInfo.Angry)) {
			// 激怒モード
			bool isAngry = CheckExistAngryMode (_enemy);
			string attack = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY"), isAngry ? GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_YES") : GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_NO"));
			CreateInfo (info_prefab, attack, SkillData.AwakeType.AnalyzeAngry, AnalyzeInfo.Angry);
		}

		if (typeList.Contains ((int)AnalyzeInfo.AngryDetail)) {
			// 激怒モード発動条件
			string text = string.Empty;
			// With no angry mode this row shows the "no" line. Otherwise it shows the trigger
			// condition. Passing Angry instead of AngryDetail makes no difference, since
			// CreateInfo branches only on HP and NextAction.
			if (!CheckExistAngryMode (_enemy)) {
				text = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY"), GameString.GetString("ENEMY_DETAIL_ANALYZE_ANGRY_NO"));
				CreateInfo (info_prefab, text, SkillData.AwakeType.AnalyzeAngry, AnalyzeInfo.AngryDetail);
			} else {
				text = GetAngryCondition(_enemy);
				CreateInfo (info_prefab, text, SkillData.AwakeType.AnalyzeAngry, AnalyzeInfo.Angry);
			}
		}

                if (typeList.Contains((int)AnalyzeInfo.NextAction)) { 
                        // 次回行動
                        string text = string.Empty;

                        text = _enemy.GetNextAttack();

                        string attack = string.Format(GameString.GetString("ENEMY_DETIAL_NEXT_ACTION"),text);
                        CreateInfo(info_prefab, attack, SkillData.AwakeType.Analyze3,AnalyzeInfo.NextAction);
                }

                SetupFrameHeight();

                // Example: three rows with no wrap return 3 × 27 + 70 = 151; zero rows return only
                // the next-action extra.
                return ((m_rowCount <= 0)? 0: (m_rowCount * CELL_HEIGHT + MARGIN)) + m_heightNextActionText;
        }

        /// <summary>
        /// [info]:スキル説明とか
        /// 引数のテキストと一緒に、アイコンもインスタンス化して、
        /// アイコンの画像を決める。
        /// </summary>
        private void CreateInfo(Object textObj, string text, SkillData.AwakeType type, AnalyzeInfo analyzeType)
        {
                // These early returns happen before m_rowCount grows, so a failed row leaves no
                // gap.
                if(textObj == null)
                {
                        return;
                }

                var _text_object = (GameObject)UnityEngine.Object.Instantiate(textObj);
                if(_text_object == null)
                {
                        return;
                }

                var _text = _text_object.GetComponent<SysFontText>();
                if(_text == null)
                {
                        UnityEngine.Object.Destroy(_text_object);
                        return;
                }

		// Caps the text box at 300 by 120 pixels; the next-action overflow check measures against
		// the same height.
		_text.MaxWidthPixels = WIDTH_TEXT_AERA;
		_text.MaxHeightPixels = HEIGHT_TEXT_AREA;

                var text_transform = _text_object.transform;
                text_transform.parent = m_textRoot.transform;
		float margin = 0;

		GameObject _icon = null;
		float icon_width = 0.0f;

		// Only the HP row gets an extra icon, which pushes its text right by 31 + 5 = 36.
		if (analyzeType == AnalyzeInfo.HP) {
			_icon = (GameObject)UnityEngine.Object.Instantiate (
				UnityEngine.Resources.Load ("Prefabs/Battle/EnemyAnalyzeInfo/EnemyAnalyzeInfoHpIcon")
			);
			icon_width = WIDTH_ICON_HP;
		} 

		if (_icon != null) {
			_icon.transform.parent = m_textRoot.transform;
			_icon.transform.localPosition = new Vector3 (
				0, m_rowCount * -CELL_HEIGHT,0	
			);

			margin = icon_width + MARGIN_BETWEEN_ICON_AND_TEXT;
		}
                text_transform.localPosition = new Vector3(margin,  m_rowCount * -CELL_HEIGHT, 0);
                _text.Text = text;
                _text.UpdateText();

		// Font size depends on length. Non-HP text of 15 or more characters gets 14, and shorter
		// non-HP text keeps the prefab's size. HP text gets 18 at 20 or more characters and 21
		// otherwise: "1,234,567 / 9,999,999" is 21 characters, so it gets 18.
		if (analyzeType != AnalyzeInfo.HP && text.Length >= LENGTH_TEXT_MINI) {
			_text.FontSize = FONT_SIZE_TEXT_MINI;
		} else if (analyzeType == AnalyzeInfo.HP) {
			if (text.Length >= LENGTH_TEXT_HP_MINI) {
				_text.FontSize = FONT_SIZE_TEXT_MIDDLE;
			} else {
				_text.FontSize = FONT_SIZE_TEXT_BIG;
			}
		}

		// 次回行動が二行に及ぶとき
		if (analyzeType == AnalyzeInfo.NextAction) {
			// 一文字分のテキスト高さを取得
			int width_0 = 0, height_0 = 0;
			_text.GetPreBoundsSize (TEXT_ONE_LINE_SAMPLE, out width_0, out height_0);

			// 実際のテキスト高さを取得
			int width_1 = 0, height_1 = 0;
			_text.GetPreBoundsSize (text, out width_1, out height_1);

			// A measured height taller than the one-character sample means the text wraps.
			if (height_1 > height_0) {
				// 二行以上に及ぶ場合

				// ステータスウィンドウに対して、表示テキストエリアの高さが大きいことに対応
				// 表示エリアの基幹が左下なので、テキスト表示の都合上、上（表示エリアの基幹位置）に移動。
				// こうすると、表示エリアの下にテキストが出現して、セットではちょうどいい高さに収まる。
				// Pivotが左下を指す「Lowe」の場合は自動で上に行ってくれる。
				_text.Pivot = SysFontText.PivotAlignment.TopLeft;

				// 表示エリアの基幹を移動
				var pos = _text.gameObject.transform.position;
				// After the pivot moves to TopLeft, the text is nudged up 10 units.
				pos.y = pos.y + 10;
				_text.gameObject.transform.position = pos;
				_text.UpdateText ();

				// 表示エリアが小さすぎて、テキストがはみ出すことに対応
				if (height_1 >= HEIGHT_TEXT_AREA) {
					int newWidth = 0;
					int newHeight = 0;
					string verticalSeparator = GameString.GetString ("ENEMY_DETIAL_NEXT_ACTION_MULTI_COMMA");

					// Repeatedly cuts the text at its last separator until text plus "..." fits
					// within 120 pixels. If no separator remains, the current text is kept and
					// "..." is still appended.
					while (true) {
						int newSeparatorIndex = text.LastIndexOf (verticalSeparator);
						if (newSeparatorIndex < 0) {
							break;
						}
						text = text.Substring (0, newSeparatorIndex);

						_text.GetPreBoundsSize (text + "...", out newWidth, out newHeight);
						if (newHeight <= HEIGHT_TEXT_AREA) {
							break;
						}
					}

					_text.Text = text + "...";
				}

				// テキストの縦幅を増やした分だけ、表示エリアを下にずらす
				m_heightNextActionText = height_1 - HEIGHT_TEXT_COL;
			}

		}


                // Each row that gets this far also gets an awake-ball icon at the same row y, set
                // to the icon root's layer.
                UnityEngine.Object awake_prefab =  UnityEngine.Resources.Load("Prefabs/Card/CardAwakeBall");

                var icon_object = (GameObject)UnityEngine.Object.Instantiate(awake_prefab);
                var icon_transform = icon_object.transform;
                icon_transform.parent = m_iconRoot.transform;
                icon_transform.localPosition = new Vector3(0, m_rowCount * -CELL_HEIGHT, 0);
                icon_transform.localScale = Vector3.one;

                Utils.SetLayerChildren(icon_object, m_iconRoot.layer);
                CardAwakeBall awake_ball_class = icon_object.GetComponent<CardAwakeBall>();

                // ボールを、状態に合わせる
                awake_ball_class.SetBall(type, true);

                // Incremented last, so every position set in this call uses the row's own index.
                m_rowCount ++ ;
        }

        /// <summary>
        /// [info]:生成した情報の数に応じて、フレームの高さを変える。
        /// </summary>
        private void SetupFrameHeight()
        {
		// Example: three rows with no wrap give 23 + 81 = 104.
		float height = FRAME_BASE_HEIGHT + m_rowCount * CELL_HEIGHT + m_heightNextActionText;
                m_frame.height = height;
                m_frame.Commit();
        }

	/// <summary>
	/// 激怒モードかどうか。
	/// </summary>
        private bool CheckExistAngryMode( Enemy _enemy )
        {
                if(_enemy.ai == null)
                {
                        return false;
                }

                // A non-empty angry list or first-angry list counts as having an angry mode.
                if(_enemy.ai.angryList != null && _enemy.ai.angryList.Count > 0)
                {
                        return true;
                }

                if(_enemy.ai.firstAngryList != null && _enemy.ai.firstAngryList.Count > 0)
                {
                        return true;
                }

                return false;
        }

	/// <summary>
	/// 激怒発動条件など。
	/// EnemyAIに情報あり。
	/// </summary>
	private string GetAngryCondition( Enemy _enemy )
	{
		// This fallback returns the bare "no" string, without the ENEMY_DETAIL_ANALYZE_ANGRY
		// wrapper that the other paths add.
		if (_enemy == null || _enemy.ai == null || _enemy.ai.data == null) {
			return GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_NO");
		}

		int type = _enemy.ai.data.toAngryType;
		int value = _enemy.ai.data.toAngryValue;

		var condition = string.Empty;
		// Numeric types insert toAngryValue, attribute types convert it to attribute text, and
		// card-presence types use no value. Unknown types fall back to the "no" string.
		switch (type) {
		case (int)EnemyAIData.ToAngryType.LessHP:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_LESSHP"), value);
			break;
		case (int)EnemyAIData.ToAngryType.MoreTotalTurn:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_MORETOTALTURN"), value);
			break;
		case (int)EnemyAIData.ToAngryType.LessTotalTurn:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_LESSTOTALTURN"), value);
			break;
		case (int)EnemyAIData.ToAngryType.MoreBattleTurn:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_MOREBATTLETURN"), value);
			break;
		case (int)EnemyAIData.ToAngryType.LessBattleTurn:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_LESSBATTLETURN"), value);
			break;
		case (int)EnemyAIData.ToAngryType.HasCard:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_HASCARD"));
			break;
		case (int)EnemyAIData.ToAngryType.DontHaveCard:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_DONTHAVECARD"));
			break;
		case (int)EnemyAIData.ToAngryType.HasAttrCard:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_HASATTRCARD"), Utils.AttributeToText(value));
			break;
		case (int)EnemyAIData.ToAngryType.DontHaveAttrCard:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_DONTHAVEATTRCARD"), Utils.AttributeToText(value));
			break;
		case (int)EnemyAIData.ToAngryType.MoreDeadNumEnemy:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_MOREDEADENEMY"), value);
			break;
		case (int)EnemyAIData.ToAngryType.MoreChain:
			condition = string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_CONDITION_MORECHAIN"), value);
			break;
		default:
			condition = GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY_NO");
			break;
		
		}

		return string.Format (GameString.GetString ("ENEMY_DETAIL_ANALYZE_ANGRY"),condition);
	}
}
