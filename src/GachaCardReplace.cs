/*
 * Runs a looping gacha card preview that shows one card's name, stats, skills and image, then
 * swaps to the next card in the list. Initialize picks the card and texture source from the gacha
 * type, shows the first card and starts the cycle. CardReplaceNext advances info_index, and a
 * coroutine waits for the sweep animation and a short delay. CardReplaceClose then tweens the
 * shader value _T from 0 to 1, swapping the shown data halfway, and the tween's completion replays
 * the sweep and calls CardReplaceNext again. Pressing the card requests its big image and opens a
 * status view over the gacha screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カード昇格カットの情報切り替え
/// </summary>
public class GachaCardReplace : MonoBehaviour {

  /// <summary>
  /// 切り替え演出
  /// </summary>
  public enum TYPE
  {
    XY_SCALE = 0,   // 縮小
    X_SCALE,        // 横縮小
    Y_SCALE,        // 縦縮小
    /// <summary>
    /// MAX is one past the last effect and serves as the exclusive upper bound when CardReplaceNext
    /// picks an effect at random.
    /// </summary>
    MAX
  };

  /// <summary>
  /// ガシャカード枚数
  /// </summary>
  private enum CardImage
  {
    BIG = 0,
    BIG_HIGH = 1,
    BIG_EX01 = 2,
    BIG_EX02 = 3,
    BIG_EX03 = 4,
    MAX,
  }

  /// <summary>
  /// ガシャ種別
  /// </summary>
  public enum GachaType
  {
    CRYSTAL,      // Crystalガシャ
    EVENT,        // Coinガシャ(イベント)
    MULTI_EVENT,  // 複数イベント
    MAX
  }

  // 枠
  [SerializeField] private exSpriteBorder m_bg;
  // ノーマル枠
  [SerializeField] private GameObject obj_card;
  // レジェンド枠
  [SerializeField] private GameObject obj_card_legend;
  // 割引イメージ
  [SerializeField] private GameObject obj_discount_icon;
  // カード名称
  [SerializeField] private SysFontText text_name;
  // 耐久初期値
  [SerializeField] private SysFontText text_hp;
  // 攻撃初期値
  [SerializeField] private SysFontText text_att;
  // アンサースキル
  [SerializeField] private SysFontText text_a_skill;
  // スペシャルスキル
  [SerializeField] private SysFontText text_s_skill;
  // 演出
  [SerializeField] private GameObject m_exAnimObj;
  // イベントリボン
  [SerializeField] private GameObject m_ribbonObj;
  // イベント説明
  [SerializeField] private SysFontText m_eventText;
  // イベント期限に関する文章
  [SerializeField] private SysFontText m_eventDateText;
  // デフォルトのレジェンド枠
  [SerializeField] private Texture2D m_DefaultTexture;

  /// <summary>
  /// インスペクタからの調整項目
  /// </summary>
  public float card_replace_range_sec = 0.3f;
  public float anim_time_sec          = 0.25f;
  public float anim_open_delay_sec    = 0.5f;

  /// <summary>
  /// 情報切り替え演出
  /// </summary>
  private TYPE type;

  /// <summary>
  /// 表示間隔
  /// </summary>
  private float m_delayTime = 0.1f;

  // private
  private GachaType m_gachaType;
  /// <summary>
  /// Set only by MultiEventGachaInitialize; GetCardDataList and GetCardTexList read it for
  /// MULTI_EVENT, so it must be filled before UpdateInfo runs.
  /// </summary>
  private GachaEventDisplayData m_displayData;
  private string m_multiInfoId;
  /// <summary>
  /// Index of the card whose data is shown next; CardReplaceNext advances and wraps it, and
  /// UpdateInfo reads it.
  /// </summary>
  private int info_index;
  /// <summary>
  /// Index of the card currently on screen, set by UpdateInfo; OnCardPressed opens this card rather
  /// than info_index, which already points at the next card between CardReplaceNext and the tween
  /// midpoint.
  /// </summary>
  private int currentCardIndex;
  private Texture2D texture_card;
  /// <summary>
  /// Cleared at the start of each close tween so OnCardReplaceCloseUpdate swaps the card data only
  /// once, at the tween's midpoint.
  /// </summary>
  private bool m_textureUpdate;
  private exSpriteAnimation m_exAnim;
  private bool is10RenDiscount = false;

  //==============================================
  // <<delegateメソッド>>
  //==============================================

  /// <summary>
  /// 破棄時処理
  /// </summary>
  void OnDestroy()
  {
    // Only drops the reference; the texture comes from the shared card texture list and is not
    // destroyed here.
    texture_card = null;
  }

  /// <summary>
  /// BGを高くする
  /// </summary>
  /// <param name="size">サイズ</param>
  public void AddHeightBG(float size)
  {
    // Adds to the current height, so repeated calls accumulate; for example, two calls with 10
    // raise the frame by 20.
    m_bg.height += size;
  }

  /// <summary>
  /// 10連割引分の情報設定
  /// </summary>
  /// <param name="discountIconTex">10連ガシャ割引マーク画像</param>
  /// <param name="is10RenDiscount">10連ガシャ割引フラグ</param>
  public void Set10RenDiscountInfo(Texture2D discountIconTex, bool is10RenDiscount)
  {
    this.is10RenDiscount = is10RenDiscount;

    // 割引表示
    if(this.is10RenDiscount && discountIconTex != null && obj_discount_icon != null)
    {
      obj_discount_icon.renderer.material.mainTexture = discountIconTex;
      obj_discount_icon.SetActive(true);
    }
  }

  /// <summary>
  /// ガシャ種別とイベントIDを指定して初期化する
  /// </summary>
  /// <param name="type">ガシャ種別</param>
  /// <param name="multiInfoId">切り替えるイベントInfo</param>
  public void Initialize(GachaType type, string multiInfoId = "")
  {
    m_gachaType = type;

    m_multiInfoId = multiInfoId;

    // 非表示
    if(obj_discount_icon != null)
    {
      obj_discount_icon.SetActive(false);
    }

    // イベントガシャの場合、カードを取得する割合が設定してあるため
    if(m_gachaType == GachaType.EVENT)
    {
      EventGachaInitialize();
    }
    // 複数イベントの場合はそれ用に
    else if(m_gachaType == GachaType.MULTI_EVENT)
    {
      MultiEventGachaInitialize();
    }

    // Shows the first card (info_index starts at 0) before the cycle begins, so the first step in
    // CardReplaceNext moves to index 1.
    UpdateInfo( 0 );

    CardReplaceNext();
  }

  void EventGachaInitialize()
  {
    // Text and ribbon come straight from the single current event gacha held by GameManager.
    m_eventText.Text = EL_Singleton<GameManager>.GetInstance().GetEventGachaData().description;
    m_eventDateText.Text = string.Format( GameString.GetString( "GACHA_EVENT_END" ), EL_Singleton<GameManager>.GetInstance().GetEventGachaData().toDate );
    
    // リボン
    m_ribbonObj.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetEventGachaRibbonTexture();
  }

  void MultiEventGachaInitialize()
  {
    // Looks up the display data for the requested event id; the stored result is what the card and
    // texture getters use for MULTI_EVENT afterwards.
    GachaEventDisplayData displayData = EL_Singleton<GameManager>.GetInstance().SearchMultiEventGachaDisplayData(m_multiInfoId);
    m_displayData = displayData;
    GachaEventData data = displayData.data;

    m_eventText.Text = data.description;
    m_eventDateText.Text = string.Format( GameString.GetString( "GACHA_EVENT_END" ), data.toDate );
    
    // リボン
    m_ribbonObj.renderer.material.mainTexture = displayData.ribbonTexture;
  }

  /// <summary>
  /// Chooses the card data source by gacha type: the single event list, the selected multi-event
  /// list, or the normal gacha list for CRYSTAL and any other value.
  /// </summary>
  ArrayList GetCardDataList()
  {
    if(m_gachaType == GachaType.EVENT)
    {
      return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataList();
    }
    else if(m_gachaType == GachaType.MULTI_EVENT)
    {
      return m_displayData.data.cardList;
    }
    else
    {
      return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataList();
    }
  }

  /// <summary>
  /// Returns textures from the same source as GetCardDataList, since both are indexed with the same
  /// card index.
  /// </summary>
  Texture2D[] GetCardTexList()
  {
    if(m_gachaType == GachaType.EVENT)
    {
      return EL_Singleton<GameManager>.GetInstance().GetEventGachaCardDataTexture();
    }
    else if(m_gachaType == GachaType.MULTI_EVENT)
    {
      return m_displayData.cardTextureList;
    }
    else
    {
      return EL_Singleton<GameManager>.GetInstance().GetGachaCardDataTexture();
    }
  }

  void UpdateInfo(int index)
  {
    ArrayList cardList = GetCardDataList();
    Texture2D[] cardTexList = GetCardTexList();

    // Does nothing while the list is empty or the textures are missing, leaving the previous card
    // shown.
    if (cardList == null || cardList.Count <= 0 ||
        cardTexList == null)
      return;

    currentCardIndex = index;
    // Data is read through info_index while the texture uses index; callers pass info_index or 0
    // while info_index is 0, so both point at the same card.
    CardData cardData = (CardData)cardList[info_index];
    text_name.Text = cardData.name;
    text_hp.Text = string.Empty + cardData.maxHealth;
    text_att.Text = string.Empty + cardData.maxAttack;

    if (cardData.answerSkillData == null) {
      text_a_skill.Text = GameString.GetString("GACHA_SKILL_NONE");
    } else {
      text_a_skill.Text = cardData.answerSkillData.name;
    }
    if (cardData.spSkillData == null) {
      text_s_skill.Text = GameString.GetString("GACHA_SKILL_NONE");
    } else {
      text_s_skill.Text = cardData.spSkillData.name;
    }

    texture_card = cardTexList[index];

    // Rarity 11 and above uses the legend frame: for rarity 11 the legend object gets the card
    // image and the normal object gets m_DefaultTexture, and the reverse happens below 11.
    if (11 <= cardData.rarity) {
      obj_card.renderer.material.mainTexture = m_DefaultTexture;
      obj_card_legend.renderer.material.mainTexture = texture_card;
    } else {
      obj_card.renderer.material.mainTexture = texture_card;
      obj_card_legend.renderer.material.mainTexture = m_DefaultTexture;
    }
  }

  void CardReplaceNext()
  {
    ArrayList cardList = GetCardDataList();
    // With zero or one card there is nothing to cycle, so the loop never starts and the first card
    // stays.
    if (cardList == null || 1 >= cardList.Count)
      return;

    info_index++;

    // Wraps around; with three cards, info_index goes 1, 2, 0, 1 on successive calls.
    if (info_index >= cardList.Count) {
      info_index = 0;
    }

    // Random.Range with int bounds excludes the maximum, so only the three effect values can come
    // out.
    type = (TYPE)UnityEngine.Random.Range((int)TYPE.XY_SCALE, (int)TYPE.MAX);
    CardReplaceDelay();
  }

  /**
   * カード切り替えディレイ
   */
  void CardReplaceDelay() {
    // Starts the wait coroutine by name, with m_delayTime as its time argument.
    StartCoroutine("waitCardLightAnim", m_delayTime);
  }

  IEnumerator waitCardLightAnim(float time)
  {
    // Polls every 0.2 seconds so the next swap never starts while the sweep light is still
    // playing.
    while (m_exAnimObj.GetComponent<exSpriteAnimation>().IsPlaying("sweep_ani"))
    {
      // 光の演出が終わるまで待つ
      yield return new WaitForSeconds(0.2f);
    }

    // 任意で指定した時間待つ (60fpsの3フレームを想定している)
    yield return new WaitForSeconds(time);
    OnCardReplaceDelayComplete();
  }

  void OnCardReplaceDelayComplete() {
    // The spec text is hidden 0.5 seconds in, while the 1.6-second close tween runs, and shown
    // again when the tween completes.
    StartCoroutine("inactiveSpec", 0.5f);
    CardReplaceClose();
  }

  /// <summary>
  /// スペックを表示情報を消します
  /// </summary>
  IEnumerator inactiveSpec(float time)
  {
    yield return new WaitForSeconds(time);
    SetActiveSpec(false);
  }

  /**
   * カード情報切り替え (閉じる)
   */
  public void CardReplaceClose() {
    switch (type) {
      default:
      case TYPE.XY_SCALE:
        break;
      case TYPE.X_SCALE:
        break;
      case TYPE.Y_SCALE:
        break;
    }

    m_textureUpdate = false;
    obj_card.transform.localRotation = Quaternion.identity;
    // iTween calls OnCardReplaceCloseUpdate with values from 0 to 1 over 1.6 seconds, then
    // OnCardReplaceCloseComplete on this object.
    iTween.ValueTo(gameObject,
      iTween.Hash(
        "from", 0.0f,
        "to", 1.0f,
        "time", 1.6f,
        "onupdate", "OnCardReplaceCloseUpdate",
        "onupdatetarget", gameObject,
        "oncomplete", "OnCardReplaceCloseComplete",
        "oncompletetarget", gameObject,
        "easetype", iTween.EaseType.easeInOutQuart
      )
    );
  }

  /**
   * カード切り替え (閉じる途中)
   */
  void OnCardReplaceCloseUpdate(float val) {
    // At the midpoint of the tween, the next card's data and image are applied, once per tween.
    if (false == m_textureUpdate &&
        0.5f <= val) {
      UpdateInfo(info_index);
      m_textureUpdate = true;
    }
    
    // Both frames get the same _T, so whichever frame holds the card image animates the same way.
    foreach (Material material in obj_card.renderer.materials) {
      material.SetFloat( "_T", val );
    }
    
    foreach (Material material in obj_card_legend.renderer.materials) {
      material.SetFloat( "_T", val );
    }
  }

  /**
   * カード切り替え (閉じた完了)
   */
  void OnCardReplaceCloseComplete() {
    switch (type) {
      default:
      case TYPE.XY_SCALE:
        break;
      case TYPE.X_SCALE:
        break;
      case TYPE.Y_SCALE:
        break;
    }

    // Completing the close leads directly into the open step, which restarts the cycle.
    OnCardReplaceOpenComplete();
  }

  /**
   * カード切り替え (開いた完了)
   */
  void OnCardReplaceOpenComplete() {
    // アニメーション再生
    m_exAnimObj.GetComponent<exSpriteAnimation>().Play("sweep_ani");
    SetActiveSpec(true);

    // Continues the loop: each open schedules the next swap.
    CardReplaceNext();
  }

/// <summary>
/// スペック表示ON
/// </summary>
void SetActiveSpec( bool isEnable )
{
  // Hides or shows only the text renderers; the card images stay visible.
  text_name.renderer.enabled = isEnable;
  text_hp.renderer.enabled = isEnable;
  text_att.renderer.enabled = isEnable;
  text_a_skill.renderer.enabled = isEnable;
  text_s_skill.renderer.enabled = isEnable;
}

/**
 * カードが押された
 */
void OnCardPressed() {
  if (!EL_Singleton<GachaManager>.GetInstance().canPressButton)
    return;

  ArrayList cardList = GetCardDataList();

  // Copies the shown index so the callback opens the card that was pressed, even if the cycle has
  // moved on by the time the image arrives.
  int cardIndex = currentCardIndex;
  CardData cardData = (CardData)cardList[cardIndex];
  List<string> imagePath = new List<string>();
  imagePath.Add(Cards.GetBigImagePath((Consts.RARITY)cardData.rarity, cardData.bigImg));

  // 暗転開始
  EL_Singleton<GachaManager>.GetInstance().OnOpenGachaPreviewStatus();

  NetworkRequestManager.GetInstance().requestImagesByPath(
          imagePath.ToArray(),
      ( (int result, Texture2D[] textureArray) =>
      {
        if(textureArray.Length >= 1)
        {
          ShowStatus(cardIndex, textureArray);
        }
        else
        {
          // 画像が取得できなかった場合は空の配列で表示
          Texture2D[] ary = new Texture2D[1];
          // A one-element array with a null entry keeps bigImages[0] valid in ShowStatus when no
          // image came back.
          ShowStatus(cardIndex, ary);
        }
      }),
      0);
}

  // ステータス表示
void ShowStatus(int cardIndex, Texture2D[] bigImages) 
{
  ArrayList cardList = GetCardDataList();
  Texture2D[] cardTexList = GetCardTexList();

  // Checks the index against both lists before use; on failure, the fetched textures are destroyed
  // and the dim started in OnCardPressed is lifted.
  if (cardList == null || cardList.Count <= 0 ||
      cardList.Count <= cardIndex ||
      cardTexList == null || cardTexList.Length <= 0 ||
      cardTexList.Length <= cardIndex) {

    // 漏れ防止してテクスチャ破棄しておく
    for (int index = 0; index < bigImages.Length; ++index)
    {
      Utils.DestroyTexture(ref bigImages[index]);
    }
    //暗転解除
    EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();
    return;
  }

  CardData cardData = (CardData)cardList[cardIndex];
  SetupInfo setupInfo = new SetupInfo(cardData);
  setupInfo.SetMaxParam(cardData);

  // 中画像
  setupInfo.SetMiddleCardImage( cardTexList[cardIndex] );
  // 大画像
  setupInfo.SetBigCardImage( bigImages[ 0 ] );
  // 超画像
  setupInfo.SetBigHighCardImage( bigImages[ 0 ] );

  // ステータス表示
  GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
  obj.transform.parent = EL_Singleton<GachaManager>.GetInstance().gameObject.transform;
  // Placed at local z -400 with unit scale under the GachaManager object.
  obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -400.0f );
  obj.transform.localScale = Vector3.one;
  cardStatusView item = obj.GetComponent<cardStatusView>();
  // The big textures stay in use until the view's callback fires; then they are destroyed and the
  // dim is lifted.
  item.Setup(setupInfo, ( (int result) =>
  {
    // 漏れ防止してテクスチャ破棄しておく
    for (int index = 0; index < bigImages.Length; ++index)
    {
      Utils.DestroyTexture(ref bigImages[index]);
    }
    //暗転解除
    EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();
  }), cardStatusView.TYPE.GACHA_PREVIEW);
}
}
