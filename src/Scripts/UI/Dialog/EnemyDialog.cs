/*
 * Builds the enemy detail popup from a DialogInfo whose pattern is ENEMY_DETIAL. The typed
 * SetDialogInfo turns the deck's analyze flags into a list of analysis codes. It then fills an
 * analysis block under window and a buff detail block, and records the height each one takes in
 * m_enemyAnalyzeInfoHeight and m_enemyBuffsHeight. AdjustEnemyAnalyzeInfo reads both heights to
 * place the text, buff block, OK button, frame and window, so it must run after
 * ShowEnemyAnalyzeInfo and ShowEnemyDetail. Last, it sets the header and body text, adds a boss
 * icon beside the header for enemies with a feature, and shows a blinking drop explanation when
 * one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyDialog : DialogBase {
    [SerializeField] GameObject buttonOK;
    [SerializeField] GameObject Header_BG;
    [SerializeField] SysFontText Header;
    [SerializeField] SysFontText Text;

    [SerializeField] private exSprite m_Icon;
    /// <summary>
    /// Instance of the BossIcon prefab, created in ShowEnemyFeature and parented under window; null
    /// until then.
    /// </summary>
    GameObject m_Icon_Boss;
    /// <summary>
    /// Buff detail prefab instance; it stays null when the enemy has no buffs, and
    /// AdjustEnemyAnalyzeInfo checks for that before positioning it.
    /// </summary>
    GameObject m_buffsDetial;

    GameObject m_buffsDetialAll;

	/// <summary>
	/// Total height of the buff rows (30 per counted row), set in ShowEnemyDetail; it stays 0 when
	/// the enemy has no buffs.
	/// </summary>
	private float m_enemyBuffsHeight = 0;
    //解析
    GameObject m_analyzeDetail;

	//! 敵詳細タブの解析情報
	private GameObject m_enemyAnalyzeInfoRoot = null;
	/// <summary>
	/// Height reported by the analysis prefab; reset to 0 when the analysis root is created and
	/// increased by ShowEnemyAnalyzeInfo.
	/// </summary>
	private float m_enemyAnalyzeInfoHeight = 0;

	private const float OFFSET_ENEMY_ANALYZE_INFO = 5f;
	private const float HEIGHT_ENEMY_ANALYZE_ONE_LINE = 27f;
	private const float MARGIN_ENEMY_ANALYZE_TOP = 20f;
	private const float MARGIN_BUFF_BOTTOM = 10f;
	private const float HEIGHT_BUFF_CELL = 30f;
	/// <summary>
	/// Negative margin so the frame grows only for content beyond 80 units: analysis 60 plus buffs
	/// 90 gives 150 - 80 = 70 extra height, while a total of 80 or less adds nothing because of
	/// Mathf.Max.
	/// </summary>
	private const float HEIGHT_MARGIN_FRAME = -80f;
	/// <summary>
	/// Drop applied to the buff block when there is no analysis height; ShowOwnHP also subtracts it
	/// from the frame height.
	/// </summary>
	private const float POSITION_Y_BUFF_NO_ANALYZE = 14f;

	/// <summary>
	/// Base positions used by AdjustEnemyAnalyzeInfo, before the content heights are subtracted or
	/// added.
	/// </summary>
	private readonly Vector3 POSITION_WITH_ANALYZE_TEXT = new Vector3(0f, 43f, -1f);
	private readonly Vector3 POSITION_WITH_ANALYZE_BUFF = new Vector3(0f, 234f, -1f);
	private readonly Vector3 POSITION_WITH_ANALYZE_BUTTON = new Vector3(0f, -50f, -1f);
	private readonly Vector3 POSITION_WITH_ANALYZE_FRAME = new Vector3(0f, 20f, 0f);

	//! 特徴持ちのボスが落とさなかった時のアラート部分
	private readonly Vector3 POSITION_ALERT_NO_DROP_BOSS = new Vector3(0f, 83f, -1f);

    void Awake() {
        Initialize();
    }

    /// <summary>
    /// Only the ENEMY_DETIAL pattern is handled; any other pattern destroys this dialog's
    /// GameObject after the base setup.
    /// </summary>
    public override void SetDialogInfo(DialogInfo dialogInfo) {
        base.SetDialogInfo(dialogInfo);

        DialogInfo.DialogPattern pattern = dialogInfo.Pattern;
        switch (pattern) {
            case DialogInfo.DialogPattern.ENEMY_DETIAL:
                SetDialogInfo(dialogInfo.Type, dialogInfo.Header, dialogInfo.Text, dialogInfo.enemy, dialogInfo.analyzeState);
                break;
            default:
                Object.Destroy(gameObject);
                break;
        }
    }

	/// <summary>
	/// 情報を設定する
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_header">Header.</param>
	/// <param name="_text">Text.</param>
	/// <param name="_enemy">Enemy.</param>
    public void SetDialogInfo(int _type ,string _header, string _text, Enemy _enemy, DeckManager.DeckAnalyzeState _analyzeState)
	{
        GameManager GM =  EL_Singleton<GameManager>.I;

        Text.FontSize = 22;
        Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
        Text.FontColor = Color.white;

        window.SetActive(false);
        //解析関連処理
        bool isSkillAnalyze = (!GM.IsDefender() && !GM.IsSingle3dBattle());
        // Codes read by EnemyAnalyzeInfo.SetupEnemyInfo: 0 for general or HP analysis, 1 per
        // counter buff, 2 for next action, and 3 or 4 for the normal or detailed angry type. Codes
        // 1 to 4 are added only when isSkillAnalyze holds, that is, outside defender mode and
        // outside single 3D battles.
        List<int> analyzeList = new List<int>();

        if (_analyzeState.analyze || _analyzeState.analyzeHP)
        {
            analyzeList.Add(0);
        }

        if (_analyzeState.analyzeNextAction)
        {
            if (isSkillAnalyze)
            {
                analyzeList.Add(2);
            }
        }

        if (_analyzeState.analyzeAngryType != DialogInfo.AnalyzeAngryType.NONE)
        {
            if (isSkillAnalyze)
            {
                if (_analyzeState.analyzeAngryType == DialogInfo.AnalyzeAngryType.NORMAL)
                {
                    analyzeList.Add(3);
                }
                else if (_analyzeState.analyzeAngryType == DialogInfo.AnalyzeAngryType.DETAIL)
                {
                    analyzeList.Add(4);
                }
            }
        }

        if (_analyzeState.analyzeCounter)
        {
            if (isSkillAnalyze)
            {
                // Adds one code 1 for each SkillCounter or SkillCounterToAi buff, so an enemy with
                // two counter buffs yields two 1 entries.
                for (int i = 0; i < _enemy.buffs.Count; i++)
                {
                    Enemy.Buff buff = _enemy.buffs[i];
                    if (buff.type != Enemy.BuffType.SkillCounter && buff.type != Enemy.BuffType.SkillCounterToAi)
                    {
                        continue;
                    }

                    analyzeList.Add(1);
                }
            }
        }
		
		//! 各パラメータと弱点属性情報
		bool hasAnalyzeInfo = (0 < analyzeList.Count);
		
		// The root exists only when at least one code was collected; otherwise
		// ShowEnemyAnalyzeInfo finds it null and returns.
		if(hasAnalyzeInfo)
		{
			m_enemyAnalyzeInfoRoot = new GameObject("EnemyAnalyzeInfoRoot");
			UnityEngine.Transform analyzeRootTransform = m_enemyAnalyzeInfoRoot.transform;
			analyzeRootTransform.parent = window.transform;
			analyzeRootTransform.localScale = Vector3.one;
			
			bool hasBuff = (_enemy.buffs.Count > 0);
			// The root sits at y=10 when the enemy has buffs and at y=-10 when it has none.
			analyzeRootTransform.localPosition = new Vector3(0f, hasBuff ? MARGIN_BUFF_BOTTOM : -MARGIN_BUFF_BOTTOM, -1f);
			m_enemyAnalyzeInfoHeight = 0f;
		}

		//! 敵解析情報表示
		ShowEnemyAnalyzeInfo(_enemy, analyzeList);
        ShowEnemyDetail(_enemy, hasAnalyzeInfo);

		//! 敵攻撃情報詳細
        if(hasAnalyzeInfo || _enemy.buffs.Count > 0)
		{
            // Runs after both content heights are known; with no analysis and no buffs the default
            // layout is kept.
            AdjustEnemyAnalyzeInfo();
        }

        if (m_Icon != null) {
            m_Icon.gameObject.SetActive(false);
        }

        Header_BG.gameObject.SetActive(true);
        Header.gameObject.SetActive(true);
        Text.gameObject.SetActive(true);

        Header.Text = _header;
        // A null body text becomes an empty string.
        Text.Text = _text != null ? _text : string.Empty;

		//! 特徴持ちかどうかを表示（クエストTOPから入場用）
		if(1 <= _enemy.param.featureType)
		{
			// Runs after Header.Text is assigned, because ShowEnemyFeature measures the header
			// text width to place the icon.
			ShowEnemyFeature();
		}

        //! 特徴持ちのボスが落とさなかった時のアラート
        string dropExplain = GetEnemyDropExplain(_enemy);
        // The alert is created only for a non-empty explanation.
        if (string.IsNullOrEmpty(dropExplain) == false)
        {
            ShowEnemyDropExplain(dropExplain, (_enemy.buffs.Count > 0));
        }
	}

    /// <summary>
    /// Prefers the dropExplain of the revival root enemy when revival data exists and resolves a
    /// source for this enemy; otherwise it uses the enemy's own param.dropExplain.
    /// </summary>
    private string GetEnemyDropExplain(Enemy enemy)
    {
        string dropExplain = string.Empty;

        RevivalEnemyData revivalData = EL_Singleton<GameManager>.GetInstance().GetRevivalEnemyData();
        if (revivalData != null)
        {
            EnemyData source = revivalData.GetRevivalRootEnemyData(enemy.param);
            if (source != null)
            {
                dropExplain = source.dropExplain;
            }
            else
            {
                dropExplain = enemy.param.dropExplain;
            }
        }
        else
        {
            dropExplain = enemy.param.dropExplain;
        }

        return dropExplain;
    }

	/// <summary>
	/// Grows the frame by diff, and a negative diff shrinks it; does nothing when Frame is null.
	/// </summary>
	public override void AddHeight(float diff)
	{
		if(Frame == null)
		{
			return;
		}
		
		Frame.height += diff;
	}

	/// <summary>
	/// Places the HP percent prefab under window at y=156 and moves the frame up 25. The frame
	/// height changes by +80, then +20 when there are no buffs, then -14, so the net change is 86
	/// without buffs or 66 with them.
	/// </summary>
	private void ShowOwnHP(Card card, bool hasBuff)
    {
		string assetPath = "Prefabs/Battle/ShowOwnHpPercent";
		GameObject ownHpPercentObject = Instantiate(Resources.Load(assetPath)) as GameObject;

		UnityEngine.Transform ownHpTransform = ownHpPercentObject.transform;
		ownHpTransform.parent = window.transform;
		ownHpTransform.localScale = Vector3.one;

		AddHeight(80f);
		Vector3 framePosition = Frame.transform.localPosition;
		
		Vector3 ownHpPosition =  new Vector3 (0, 0, -10);
		if(hasBuff == false )
		{
			AddHeight(MARGIN_ENEMY_ANALYZE_TOP);
		}
		
		AddHeight(-POSITION_Y_BUFF_NO_ANALYZE);
		framePosition.y += 25f;
		ownHpPosition.y = 156f;
		
		ownHpTransform.localPosition = ownHpPosition;
		Frame.transform.localPosition = framePosition;
		
        ShowOwnHpPercent showOwnHp = ownHpPercentObject.GetComponent<ShowOwnHpPercent>();
        showOwnHp.SetUpOwnHp(card);
    }


    /// <summary>
    /// With no buffs this returns early, leaving m_buffsDetial null and m_enemyBuffsHeight at 0;
    /// otherwise it builds the buff prefab and converts the buff list into a row count.
    /// </summary>
    private void ShowEnemyDetail(Enemy _enemy, bool _hasAnalyzeInfo)
    {
		//! バフがない場合はなし
		if(_enemy.buffs.Count <= 0)
		{
			return;
		}
		
		m_buffsDetial = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/DetialBuffDialog"));
		m_buffsDetial.transform.parent = window.transform;
		m_buffsDetial.GetComponent<DetialBuffDialog>().SetupEnemyDetial(_enemy);
		
		Dictionary<int, int> cacheDic = new Dictionary<int, int>();

        for (int i = 0; i < _enemy.buffs.Count; i++)
        {
            Enemy.Buff buff = _enemy.buffs[i];

            // An empty array, so a buff without an icon counts as zero icons.
            exSprite[] dummy = new exSprite[0];
            if (buff.icon != null)
            {
                dummy = buff.icon.GetComponentsInChildren<exSprite>(true);
            }
            UpdateEnemyBuffCount(buff, dummy.Length, ref cacheDic);
        }

        int totalBuffCount = 0;
        
        foreach(int buffCount in cacheDic.Values)
        {
        	totalBuffCount += buffCount;        
        }
        
        // For example, 3 counted rows give a buff height of 90.
        m_enemyBuffsHeight = HEIGHT_BUFF_CELL * totalBuffCount;
    }
    
    /// <summary>
    /// With A the analysis height and B the buff height, the button goes to y = -50 - (A + B + 10),
    /// the frame to y = 20 - (A + B) / 2, and the window moves up by (A + B) / 2. For A=60 and B=90
    /// that is a button at -210, a frame at -55, a window raised 75 and a frame 70 taller.
    /// </summary>
    private void AdjustEnemyAnalyzeInfo()
    {
        //! 座標などの調整
		Vector3 textPosition = POSITION_WITH_ANALYZE_TEXT;
        Text.transform.localPosition = textPosition;
		
		if(m_buffsDetial != null)
		{
			//! バフ詳細
			Vector3 buffDetialPosition = POSITION_WITH_ANALYZE_BUFF;
			// Without analysis height the buff block lands at 234 - 14 = 220.
			buffDetialPosition.y -= m_enemyAnalyzeInfoHeight > 0f ? m_enemyAnalyzeInfoHeight : POSITION_Y_BUFF_NO_ANALYZE;
			m_buffsDetial.transform.localPosition = buffDetialPosition;
		}
		
		//! ボタン
		Vector3 buttonPosition = POSITION_WITH_ANALYZE_BUTTON;
        buttonPosition.y -= (m_enemyAnalyzeInfoHeight + m_enemyBuffsHeight + MARGIN_BUFF_BOTTOM);
        buttonOK.transform.localPosition = buttonPosition;
		
		//! ウィンドウ
		Vector3 framePosition = POSITION_WITH_ANALYZE_FRAME;
		framePosition.y -= (m_enemyAnalyzeInfoHeight + m_enemyBuffsHeight) / 2f;
        Frame.transform.localPosition = framePosition;
		
		//! ウィンドウ位置調整
		Vector3 windowPosition = window.transform.localPosition;
		windowPosition.y += (m_enemyAnalyzeInfoHeight + m_enemyBuffsHeight) / 2f;
		window.transform.localPosition = windowPosition;

        AddHeight(Mathf.Max(0f, m_enemyAnalyzeInfoHeight + m_enemyBuffsHeight + HEIGHT_MARGIN_FRAME));
    }
    
    /// <summary>
    /// PowerUp and TimeBom count as one row in total, however many such buffs exist: the first adds
    /// 1 and later ones add 0. Every other type adds max(1, icon sprite count) per buff, so an
    /// AttrWeaken whose icon has 3 sprites adds 3.
    /// </summary>
    private void UpdateEnemyBuffCount(Enemy.Buff buff, int iconCount, ref Dictionary<int, int> cacheDic) 
    {
    	int buffCount = 1;
    	switch (buff.type)
    	{
    		case Enemy.BuffType.PowerUp:
    		case Enemy.BuffType.TimeBom:
    			if (cacheDic.ContainsKey((int)buff.type))
    			{
    				buffCount = 0;
    			}
    			break;
    		case Enemy.BuffType.AttrAbsorption:
    		case Enemy.BuffType.AttrWeaken:
    		default:
    			buffCount = Mathf.Max(buffCount, iconCount);
    			break;
    	}
    	
		// Accumulates per buff type; ShowEnemyDetail sums all values afterwards.
		if(cacheDic.ContainsKey((int)buff.type))
		{
			int cache = cacheDic[(int)buff.type];
			cacheDic[(int)buff.type] = cache + buffCount;
		}
		else
		{
			cacheDic.Add((int)buff.type, buffCount);
		}
    }

	/// <summary>
	/// 情報をRootに割り当てる
	/// </summary>
	/// <param name="enemy"></param>
	/// <param name="analyzeList"></param>
    private void ShowEnemyAnalyzeInfo(Enemy enemy, List<int> analyzeList)
    {
        if (enemy == null || m_enemyAnalyzeInfoRoot == null)
        {
            return;
        }
        
        string assetPath = "Prefabs/Battle/EnemyAnalyzeInfo";
        GameObject analyzeInfoObj = (GameObject)Instantiate(Resources.Load(assetPath));
        if (analyzeInfoObj == null)
        {
            return;
        }

        EnemyAnalyzeInfo analyzeInfo = analyzeInfoObj.GetComponent<EnemyAnalyzeInfo>();
        if (analyzeInfo == null)
        {
            Destroy(analyzeInfoObj);
            return;
        }

        analyzeInfoObj.transform.parent = m_enemyAnalyzeInfoRoot.transform;
        analyzeInfoObj.transform.localPosition = Vector3.zero;
        analyzeInfoObj.transform.localScale = Vector3.one;

		float infoHeight = analyzeInfo.SetupEnemyInfo(enemy, analyzeList);
		// Adds to the height reset in SetDialogInfo, so one call after the reset gives the full
		// analysis height.
		m_enemyAnalyzeInfoHeight += infoHeight;
    }

	/// <summary>
	/// 特徴持ちの場合のアイコン表示用関数。
	/// </summary>
	private void ShowEnemyFeature()
	{
		//! 原因不明で、きちんとテキスト幅を計算できていないので調整
		Header.UpdateText();

		// The icon's y is the sum of the header background and header local y values plus 4.
		float bgTop = Header_BG.transform.localPosition.y + Header.transform.localPosition.y + 4;

		//! アセットから読み込んで表示
		string fileName = "BossIcon";
		string assetPath = string.Format("Prefabs/Battle/Effect/{0}", fileName);

		//! アイコンを表示する
		m_Icon_Boss = Instantiate(Resources.Load(assetPath)) as GameObject;
		m_Icon_Boss.transform.parent = window.transform;
		
		//! アイコンを考慮していないテキストの半幅
		float widthPosX = ((float)(Header.TextWidthPixels / 2) + (float)Header.FontSize * 0.4f) * -1f;
		float posY =  bgTop;

		m_Icon_Boss.transform.localPosition = new Vector3(widthPosX, posY, -2f);
		m_Icon_Boss.SetActive(true);
		
		//! テキストサイズからはみ出している可能性がある分を少しずらす。
		float letterWidth = (float)Header.FontSize * 0.7f;

		 // Then shifts the header right by 0.7 of the font size (15.4 at size 22) to make room for
		 // the icon.
		 Header.transform.localPosition += new Vector3(letterWidth, 0f, 0f);
	}

	/// <summary>
	/// 宝箱ドロップガチャ対象ステージのボスが特徴持ちだった場合の敵詳細の説明表示
	/// </summary>
	private void ShowEnemyDropExplain(string text, bool hasBuff)
    {
		//! アセットから読み込んで表示
		GameObject objInstance = Instantiate(Resources.Load("Prefabs/Battle/DetialBuffText")) as GameObject;

		//! テキスト情報を書き込む
		SysFontText objText = objInstance.GetComponent<SysFontText>();
		if(objText != null)
		{
			objText.Pivot = SysFontText.PivotAlignment.Middle;
			objText.IsMultiLine = true;
			objText.MaxHeightPixels = 60;
            // "@@" in the explanation becomes a line break, and surrounding whitespace is trimmed.
            objText.Text = text.Replace("@@", "\n").Trim();
		}

		UnityEngine.Transform transform = objInstance.transform;
		transform.parent = window.transform;

		// Always placed at the fixed alert position.
		transform.localPosition = POSITION_ALERT_NO_DROP_BOSS;

		//! テキストを目立たせる
		iTween.ColorTo(objInstance, 
            iTween.Hash(
                "a", 0.0f, 
                "time", 0.6F, 
                "looptype", iTween.LoopType.pingPong, 
                "easetype", iTween.EaseType.easeInQuad));
    }

	/// <summary>
	/// Closes with result 1 without checking the dialog state; the close button below closes with
	/// 0.
	/// </summary>
	private void OnOKButtonPressed(EX2D_Button button) {
        Close(1);
	}

    /// <summary>
    /// Called when the close button pressed.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnCloseButtonPressed(EX2D_Button button)
    {
        Close(0);
    }
}
