/*
 * Plays a special skill from objects or gimmicks that have no real card, by way of a hidden dummy
 * Card. The static SetSpecialSkill calls either build a UserDeckData from a SetupParam or take one
 * directly. They load both prefabs on first use, instantiate the SimpleSpecialSkill prefab and
 * call Setup on its component. Instantiating runs Awake, which parents the object under the
 * GuiManager and builds the dummy card from the CardUI prefab. Setup configures the card, opens
 * the skill dialog through QuizManager, closes other dialogs and pauses software reset. It then
 * starts WaitForEndOfSkill, which invokes the callback, resumes reset and destroys this object,
 * and OnDestroy then removes the dummy card.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 簡易的に状態異常を起こすための仕組み。
/// 公式な方法で特殊技や状態異常をかけられないオブジェクトやギミックで「特殊技をかけてきた」「麻痺になった」を表現するのに使う
/// </summary>
public class SimpleSpecialSkill : MonoBehaviour
{
	/// <summary>
	/// Resources paths read only by LoadPrefab.
	/// </summary>
	private const string PATH_SIMPLE_SPECIAL_SKILL_OBJECT = "Prefabs/Battle/NPC/SimpleSpecialSkillObject";
	private const string PATH_CARD_UI_OBJECT = "Prefabs/Battle/CardUI";
	/// <summary>
	/// Parent transform for the dummy card, assigned in the prefab.
	/// </summary>
	[SerializeField] Transform m_cardRoot;

	/// <summary>
	/// 自分の中に作ったダミーぬいぐるみ（GameのCardクラスのオブジェクト）
	/// </summary>
	Card m_card;

	/// <summary>
	/// Static caches shared by every instance, filled together by LoadPrefab the first time
	/// SetSpecialSkill runs.
	/// </summary>
	private static GameObject simpleSpecialSkillObjectPrefab;
	private static GameObject cardUIObjectPrefab;

	/// <summary>
	/// ダミーぬいぐるみ作成
	/// </summary>
	void Awake()
	{
		// 事前に作ってあるのでやらない
		if (m_card != null) return;

		// ダミーのぬいぐるみを作る
		this.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		// Rotation and local position are reset after reparenting so the object sits at the
		// GuiManager's origin.
		this.transform.rotation = Quaternion.Euler(Vector3.zero);
		this.transform.localPosition = Vector3.zero;
		// Relies on cardUIObjectPrefab already being loaded, which SetSpecialSkill ensures by
		// calling LoadPrefab before Instantiate.
		m_card = CreateDummyCard("card", m_cardRoot);


	}

	/// <summary>
	/// 特殊技セットアップ
	/// </summary>
	private void Setup(UserDeckData userDeckData, SetupParam param, System.Action onSkillFinishedDelegate)
	{
		// 間に合ってなさそうだけど念のため
		if (m_card == null)
		{
			// Awake returns at once when m_card is set, so this call never builds a second card.
			this.Awake();
		}

		// Replaces the empty placeholder data that CreateDummyCard assigned.
		m_card.param = userDeckData;

		// A world-space position, typically the value from GetDummyCardPosWithEnemyAndSkillType.
		m_card.transform.position = param.dummyCardPosition;
		// Both turn counters are zeroed before SetupSpecialSkill(true) builds the skill.
		m_card.SetCurrentSPTurn(0);
		m_card.SetOriginalSSTurnCount(0);
		m_card.SetupSpecialSkill(true);

		// カードぬいぐるみから検出して使用する画像を外部から差し替え可能
		m_card.SetChangeCardImg(null, param.cardCharaBigTexture);
		// バトルカメラの移動は特別な理由がない限りONの方がかっこよいので明示設定の必要なし
		m_card.ActiveSpecialSkill.SetEnableMoveBattleCamera(param.isMoveBattleCameraEnabled);
		// enemySampleのクラスから引っ張ってくるunitイラストは等倍表示で比率がおかしいので強制的に描画しない
		// ※どうしてもここで表示したい場合はボス演出画像の点滅を描画しないオプションを増やすかも
		if (param.cardCharaBigTexture == null)
		{
			m_card.SetEnableCardCharaBigRendering(false);
		}
		
		// isForBossText=true,isEnemy=trueだと必ずジンマシン名が表示されてしまう。
		// 位置が画面外になったり、テキストが被って見にくくなるのでOverrideする
		if (param.isEnemyPanicSkill)
		{
			Card.OverrideSpecialSkillEffectForEnemyPanic(m_card);
		}

		// 特殊技処理発動
		EL_Singleton<QuizManager>.GetInstance().SSDialogOpen(m_card);

		// 状態異常中に無敵ゲージが貯まったり、異常中解除、が発生するので、
		// 時間切れまで残ったダイアログは消しておかないといけない
		if (EL_Singleton<DialogManager>.IsValid())
		{
			// スキルで作った状態異常では無敵ゲージは消えないので
			// CriticalBonusの仕様に合わせて全部消すコードにしておく
			EL_Singleton<DialogManager>.GetInstance().CloseAllDialogImmediately(DialogManager.RESULT_ESCAPE);
		}

		// 状態異常が始まってから画面リセットされると状態異常が解除された事になって気になるので
		// 画面リセットを停止しておく。これは横取りなので必ずどこかで再開すること
		if (EL_Singleton<EX2D_GUIController>.IsValid())
		{
			EL_Singleton<EX2D_GUIController>.GetInstance().DisableSoftwareReset();
		}

		// The coroutine runs on this GameObject, so it stops if the object is destroyed first.
		StartCoroutine(WaitForEndOfSkill(onSkillFinishedDelegate));
	}

	/// <summary>
	/// 特殊技終了を待つ
	/// </summary>
	IEnumerator WaitForEndOfSkill(System.Action onSkillFinishedDelegate)
	{
		// 特殊技発動中は待ち(カウント終了〜特殊技発動の間にフレーム数経過してしまうため、その間も待つ)
		while (m_card.state == Card.State.SpecialSkill)
		{
			// Waits one frame per check until the card leaves the SpecialSkill state.
			yield return 0;
		}

		// カメラ動作が特殊技発動のタイミングでスタートするので、しっかり終わるまで待ち
		// ※ただし、外部からキャンセルされた場合などは待っていられないので、処理終了条件も増やしてある
		while (m_card.GetComponent<iTween>() != null || !IsManagersTweenEnded())
		{
			yield return null;
		}
		// A null callback is allowed and simply skipped.
		if (onSkillFinishedDelegate != null)
		{
			onSkillFinishedDelegate();
		}
		// Resumes the software reset that Setup paused.
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		// OnDestroy then destroys the dummy card as well.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Returns false while an iTween component sits directly on the battle camera, UI camera, GUI
	/// camera or DeckManager, and true once none does. Null managers or cameras are skipped.
	/// </summary>
	public static bool IsManagersTweenEnded()
	{
		// 特殊技発動で動くカメラ類くらいは確認しておきたい
		GameManager gmInst = EL_Singleton<GameManager>.GetInstance();
		if (gmInst.BattleCamera != null && gmInst.BattleCamera.GetComponent<iTween>() != null) return false;
		if (gmInst.UICamera != null && gmInst.UICamera.GetComponent<iTween>() != null) return false;
		EX2D_GUIController guiContInst = EL_Singleton<EX2D_GUIController>.GetInstance();
		if (guiContInst != null && guiContInst.GUICamera != null && guiContInst.GUICamera.GetComponent<iTween>() != null) return false;
		// ついでに特殊技終了で動く分くらいは確認しておきたい
		// ※iTweenが適用されたオブジェクトが子に含まれていたら取れないので、
		// 　アニメーションを使うモノを動作可能にしようと思ったら個別に問い合わせ処理を増やしていくしかなさそう
		DeckManager deckInst = EL_Singleton<DeckManager>.GetInstance();
		if (deckInst != null && deckInst.GetComponent<iTween>() != null) return false;

		return true;
	}

	/// <summary>
	/// ぬぐるみ作成
	/// </summary>
	private static Card CreateDummyCard(string name, Transform parent)
	{
		// newgo is a fresh copy owned by this object and is destroyed in DestroyDummyCard.
		GameObject newgo = GameObject.Instantiate(cardUIObjectPrefab) as GameObject;

		newgo.name = name;
		newgo.transform.parent = parent;
		newgo.transform.localPosition = Vector3.zero;
		newgo.transform.localScale = Vector3.one;
		newgo.transform.localRotation = Quaternion.identity;
		newgo.SetActive(true);

		// 初期化作業
		Card card = newgo.GetComponent<Card>();

		// 見えなくする
		card.cardObject.SetActive(false);
		// The card body and HP display are hidden, so only the skill effect itself is visible.
		card.CardHP.SetActive(false);
		card.CardHPBG.gameObject.SetActive(false);

		// ステートをなしに設定
		card.state = Card.State.Idle;
		// Placeholder data, overwritten by Setup before the skill starts.
		card.param = new UserDeckData();

		return card;
	}

	/// <summary>
	/// Safe to run after Setup fails partway, because it checks m_card first.
	/// </summary>
	private void DestroyDummyCard()
	{
		if (m_card != null)
		{
			Destroy(m_card.gameObject);
		}
	}

	void OnDestroy()
	{
		DestroyDummyCard();
	}

	/// <summary>
	/// 特殊技セットアップ
	/// パフォーマンス的に良くないのでゲーム中では上記もしくは「ダミーのUserDeckData作ってからぶん投げる」方式を推奨
	/// </summary>
	public static void SetSpecialSkill(
		SetupParam param,
		System.Action onSkillFinishedDelegate
		)
	{
		// With no skill data nothing is created and the callback is never invoked. A
		// default-constructed SetupParam, whose skillData is null, ends here.
		if (param.skillData == null) return;

		// UserDeckData作っといて丸投げ
		UserDeckData userDeckData = new UserDeckData();
		userDeckData.attack = param.attack;
		userDeckData.health = param.health;
		// Fixed values: currentHp is 1, and usage count and m_initHealth are 0. param.currentHp
		// and param.attack's sibling fields other than those copied here are not read.
		userDeckData.currentHp = 1;
		userDeckData.rarity = param.rarity;
		userDeckData.specialSkillUsageCount = 0;
		userDeckData.m_initHealth = 0;
		userDeckData.attr = param.attr;
		userDeckData.SetSubAttribute(param.subAttr);

		userDeckData.spSkillData = param.skillData;
		SetSpecialSkill(userDeckData, param, onSkillFinishedDelegate);
	}

	/// <summary>
	/// 状態異常を起こす
	/// </summary>
	/// <remarks>スキルの相性関係を作るタイミングで乱数に影響しないとかなんとかで後付けにする場合は生成時に乱数を使っているかもしれない場合はconstで設計したが、
	/// 戦闘時にぬぐるみ生成に使う場合は本物と同じ作戦の方が楽だと思うので、パフォーマンスでの問題が顕在化したら対策を考えることにして今回はUserDeckData固定に1回しました</remarks>
	public static void SetSpecialSkill(
		UserDeckData userDeckData,
		SetupParam param,
		System.Action onSkillFinishedDelegate
		)
	{
		// As with the other early returns below, the callback is never invoked when this method
		// exits early.
		if (userDeckData == null) return;

		// プレハブがあってもなんだし、気のせいかもだが、シーンロード間でのresources文字列リテラルに速度劣化があるかもしれないので、最初だけ読む方式に
		if (simpleSpecialSkillObjectPrefab == null) LoadPrefab();
		// ここにコンポーネントつき
		GameObject specialSkillObject = GameObject.Instantiate(simpleSpecialSkillObjectPrefab) as GameObject;
		// The callback is also skipped if instantiation or the component lookup fails.
		if (specialSkillObject == null) return;
		SimpleSpecialSkill specialSkill = specialSkillObject.GetComponent<SimpleSpecialSkill>();
		if (specialSkill == null) return;

		specialSkill.Setup(userDeckData, param, onSkillFinishedDelegate);
	}

	/// <summary>
	/// Both prefabs load together, although only simpleSpecialSkillObjectPrefab is tested before
	/// calling this.
	/// </summary>
	private static void LoadPrefab()
	{
		simpleSpecialSkillObjectPrefab = Resources.Load<GameObject>(PATH_SIMPLE_SPECIAL_SKILL_OBJECT);
		cardUIObjectPrefab = Resources.Load<GameObject>(PATH_CARD_UI_OBJECT);
	}

	/// <summary>
	/// 敵種別と特殊技種別から、スキル発動時にダミーぬいぐるみを出す座標を推測して返す
	/// </summary>
	public static Vector3 GetDummyCardPosWithEnemyAndSkillType(Enemy enemy, SkillData.Type skillType)
	{
		// Example: for PartyATFiled, an enemy that converts to UI position (100, 50, 0) gives
		// (100, -150, 0). DeathWarrant returns the enemy's world position without conversion, and
		// other types return the converted position unchanged.
		switch (skillType)
		{
			case SkillData.Type.PartyATFiled:
				// Catがやる場合は画面中央に出してしまっているが、書き方が微妙なのも考えてメソッドに分けた上で利用したい
				return Utils.BattleCameraPos2UICameraPos(enemy.transform.position) + new Vector3(0f, -200f, 0f);
			case SkillData.Type.DeathWarrant:
				return enemy.transform.position;
			default:
				return Utils.BattleCameraPos2UICameraPos(enemy.transform.position);
		}
	}

	/// <summary>
	/// 特殊技セットアップに関わる情報
	/// </summary>
	public struct SetupParam
	{
		/// <summary>
		/// 発動する特殊技タイプ
		/// </summary>
		public SkillData skillData;

		/// <summary>
		/// 属性20190927イカサマフレアの為に使う必要がでた
		/// </summary>
		public int attr;

		/// <summary>
		/// サブ属性20190927イカサマフレアの為に使う必要がでた
		/// </summary>
		public int subAttr;

		/// <summary>
		/// 攻撃力
		/// </summary>
		public int attack;

		/// <summary>
		/// 体力
		/// </summary>
		public int health;

		/// <summary>
		/// 残り体力
		/// </summary>
		public int currentHp;

		/// <summary>
		/// ぬぐるみレア度
		/// </summary>
		public int rarity;

		// 発動時に使用するカード画像を差し替える場合に使用するもの
		// キャラ画像検出が無いので枠込み画像になっているので要注意。
		// (ぬいぐるみ検索でキャラ画像を取得して置き換える方法も考えたが、
		// 　中途半端に対応しているものはトラブルの元なので、自分以外使わない想定のメソッドになら
		// 　型そのまま中継で演出調整用の情報を受け取る汎用性を持たせることに
		// 　これに関連するコードが無くても問題ないように使う側も書いておくこと)
		// enemySampleからそのまま回収した場合jpegの中で生成されたままの配列の上下逆を使用しているので不適合注意
		// SimpleSpecialSkillをいろんな場所で使うかもしれないため、
		/// <summary>
		/// ぬいぐるみイラストをデータから差し替える場合の画像
		/// </summary>
		public Texture2D cardCharaBigTexture;

		// バトルカメラを動かすかどうかを指定する
		// 宝箱の時はgimmickの座標が動かすと分かりにくいのでfalseにしているが、演出調整の為に指定するものなのでskillの方から上書き可能にしてある
		public bool isMoveBattleCameraEnabled;

		/// <summary>
		/// ぬいぐるみを出す座標
		/// </summary>
		public Vector3 dummyCardPosition;

		/// <summary>
		/// Cardの設定で、ISFORTEXTがtrueにするとトレジェほダンのジンマシン名が表示される事になる
		/// 今回は状態異常のアピールをした方が良いのでDialogの実行時にoverrideする
		/// </summary>
		public bool isEnemyPanicSkill;

		/// <summary>
		/// Sets every field, which a C# struct constructor must do. The defaults are 1 for attack,
		/// health and HP, camera movement on, no panic override, no texture and a position at the
		/// origin.
		/// </summary>
		public SetupParam(SkillData skill)
		{
			skillData = skill;
			attr = 0;
			subAttr = -1;
			attack = 1;
			health = 1;
			currentHp = 1;
			rarity = 11;
			cardCharaBigTexture = null;
			isMoveBattleCameraEnabled = true;
			dummyCardPosition = Vector3.zero;
			isEnemyPanicSkill = false;
		}
	}
}
