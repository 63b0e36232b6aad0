/*
 * Plays the single-card gacha opening scene for the first result from GachaManager. Setup sets the
 * doors, the crystal or coin props, the rarity lights and the card images for the executed gacha
 * id, disables the UI camera and plays the animations; Start then creates its own camera and UI.
 * Update waits for the master fade to finish before calling Open, which starts the reveal, shows
 * the name and rarity in the UI and starts a timer. Once the timer ends, a button press moves on
 * to the result screen. OnDestroy removes the created objects and re-enables the UI camera.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ガシャ演出
/// </summary>
public class GachaEvent : MonoBehaviour
{
  /// <summary>
  /// 状態
  /// </summary>
  public enum STATE
  {
    TOUCH_WAIT  = 0,  // タッチ開始待ち
    EXEC,             // 演出中
    SKIP_OK,          // スキップ操作が入力可能となった状態
    CLOSE,            // ガシャ終了
  };

  // キャラカード
  [SerializeField] private GameObject obj_chara_card;
  [SerializeField] private GameObject obj_chara_card_Legend;

  //キャラクター影
  [SerializeField] private GameObject obj_chara_shadow;

  //演出演出制御用
  [SerializeField] private GameObject[] obj_door;
  [SerializeField] private GameObject   obj_light_middle;
  [SerializeField] private GameObject   obj_light_high;
  [SerializeField] private GameObject   m_Obj_light_L_rare;
  
  [SerializeField] private GameObject obj_crystal;
  [SerializeField] private GameObject obj_coin;
  [SerializeField] private GameObject obj_evolution_mark;
  [SerializeField] private GameObject obj_exp_mark;
  [SerializeField] private GameObject[] obj_mahoujin;
  [SerializeField] exSpriteAnimation m_sweep;

  // スキップ表示までの時間(秒)
  public float skip_delay_time = 1f;

  // private
  private GameObject obj_camera;
  private GameObject obj_UI;
  // 状態
  private STATE state;

  // Use this for initialization
  void Start()
  {
    // Setup runs before the camera and UI are created, so it must not touch obj_camera or obj_UI.
    Setup();
    
    // カメラ
    obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
    
    // UI
    obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaEventUI"));
    obj_UI.transform.parent = transform.parent;
    obj_UI.transform.localPosition = Vector3.zero;
    
    // BGM
    EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha);

    // On wide Android screens the door object is enlarged by 1.2 in every axis.
    if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE )
    {
      GameObject gachaTobira = transform.Find( "gacha_tobira" ).gameObject;
      gachaTobira.transform.localScale *= 1.2f;
    }
  }

  void ResizeTobira()
  {
    GameObject gachaTobira = transform.Find( "gacha_tobira" ).gameObject;
    gachaTobira.transform.localScale *= 1.2f;
  }

  // 設定
  void Setup()
  {
    // ガシャ結果
    GachaUserCardData gachaCard = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
    // ガシャID
    Consts.GACHA_ID execGachaId = EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();

    // ガシャテクスチャ
    Texture2D texGacha = null;

    // ガシャに合わせて演出見た目変更
    switch(execGachaId)
    {
      // Each case swaps the texture on every door and chooses whether the crystal or the coin
      // children are active.
      case Consts.GACHA_ID.FRIEND:    // フレンドガシャ
        // 扉をマットに
        texGacha = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_mate");
        for(int i = 0; i < this.obj_door.Length; ++i)
        {
          this.obj_door[i].renderer.material.mainTexture = texGacha;
        }
        // クリスタル非表示・コイン表示
        Utils.DeactivateChildren(this.obj_crystal, false);
        Utils.DeactivateChildren(this.obj_coin, true);
        break;

      // レア
      case Consts.GACHA_ID.CRYSTAL:   // クリスタルガシャ
      // CRYSTAL and EVENT share the rare door and the crystal props.
      case Consts.GACHA_ID.EVENT:     // イベントガシャ
        // 扉をレアに
        texGacha = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_rare");
        for(int i = 0; i < this.obj_door.Length; ++i)
        {
          this.obj_door[i].renderer.material.mainTexture = texGacha;
        }
        // クリスタル表示・コイン非表示
        Utils.DeactivateChildren(this.obj_crystal, true);
        Utils.DeactivateChildren(this.obj_coin, false);
        break;

      // デフォルト
      default:
        // イベントポイント演出のみここに来る
        if( EL_Singleton<GachaManager>.GetInstance().CheckEventPointGacha( execGachaId ) )
        {
          // 扉をレアに
          texGacha = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_eventPoint");
          // Event point gachas get their own door and a blue magic circle; any other id leaves the
          // prefab's look unchanged.
          for(int i = 0; i < this.obj_door.Length; ++i)
          {
            this.obj_door[i].renderer.material.mainTexture = texGacha;
          }
          // クリスタル非表示・コイン表示
          Utils.DeactivateChildren(this.obj_crystal, false);
          Utils.DeactivateChildren(this.obj_coin, true);
          
          // 魔法陣の違いを演出
          texGacha = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/mahoujin_add_blue");
          for(int i = 0; i < this.obj_mahoujin.Length; ++i)
          {
            this.obj_mahoujin[i].renderer.material.mainTexture = texGacha;
          }
        }
        break;
    }

    // 光(プレイヤーキャラ)
    int rarity = gachaCard.cardData.rarity;
    // 光 レジェンド演出
    m_Obj_light_L_rare.SetActive( false );

    // Lights follow rarity: rarity 3 or 4 passes true only for the high light, rarity 5 or more
    // passes true for both, and below 3 both get false.
    Utils.DeactivateChildren(this.obj_light_middle, rarity >= 5);
    Utils.DeactivateChildren(this.obj_light_high, rarity >= 3);

    // 中画像
    Texture2D texChara = EL_Singleton<GachaManager>.GetInstance().GetResultTexture( 0, GachaManager.IMG_KIND.MIDDLE );

    // 大画像
    Texture2D texShad = EL_Singleton<GachaManager>.GetInstance().GetResultTexture( 0, GachaManager.IMG_KIND.BIG );

    // Card, shadow and legend images are applied only when the middle image exists; the shadow
    // uses the big image.
    if( texChara )
    {
      this.obj_chara_card.renderer.material.mainTexture = texChara;
      this.obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

      this.obj_chara_shadow.renderer.material.mainTexture = texShad;
      this.obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;


      // Only rarity 11 and up also puts the middle image on the legend card.
      if( this.obj_chara_card_Legend != null && 10 < gachaCard.cardData.rarity )
      {
        this.obj_chara_card_Legend.renderer.material.mainTexture = texChara;
      }
    }

    // 進化マーク
    this.obj_evolution_mark.SetActive(gachaCard.cardData.isEvolutionCard());
    // 覚醒マーク
    this.obj_exp_mark.SetActive(gachaCard.cardData.isExpCard());

    // カメラを無効化
    EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;
    // アニメーション再生
    Utils.AnimationPlayAll(gameObject);
  }

  // 開け終わり
  void Open()
  {
    // アニメーション再生
    Utils.AnimationPlayAll(gameObject, true);

    // スキップ操作が有効になるまでの時間を取るための更新用ディレイ
    iTween.ValueTo(gameObject,
      iTween.Hash(
        "from", 0,
        "to", 1,
        "time", skip_delay_time,
        "onupdate", "dummy",
        "oncomplete", "OnSkipDelayComplete"
      )
    );

    // ガシャ結果
    GachaUserCardData gachaCard = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];

    // カード名
    string cardName = gachaCard.cardData.name;
    // レアリティ
    Consts.RARITY rarity = (Consts.RARITY)gachaCard.cardData.rarity;

    // UI
    GachaEventUI gachaEventUI = obj_UI.GetComponent<GachaEventUI>();
    // Window, rarity and touch prompt are updated on the UI created in Start.
    gachaEventUI.OpenWindow(cardName);
    gachaEventUI.OpenRarity(rarity);
    gachaEventUI.CloseTouch();

    // スウィープ演出は常に再生
    StartCoroutine(Sweep());
  }

  System.Collections.IEnumerator Sweep()
  {
    // Checks once per frame until m_sweep is disabled, then hides its object.
    while (m_sweep.enabled)
    {
      yield return null;
    }
    m_sweep.gameObject.SetActive(false);
  }

  // スキップ操作が有効になるまでの時間経過後
  void OnSkipDelayComplete()
  {
    // Button presses do nothing until here; this is the only place SKIP_OK is set.
    state = STATE.SKIP_OK;
  }

  void OnDestroy()
  {
    // Destroys the objects created in Start, and the UI camera disabled in Setup is turned back
    // on.
    Destroy( obj_camera );
    Destroy( obj_UI );

    // カメラ
    EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;
  }

  // 更新
  void Update()
  {
    switch( state )
    {
      // タッチ開始待ち
      case STATE.TOUCH_WAIT :
        // 画面遷移中
        if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) )
        {
          // Stays in TOUCH_WAIT while the master fader runs, so the reveal starts only after the
          // fade ends.
          return;
        }

        // The state changes before Open, so Open is called just once.
        state = STATE.EXEC;

        // 演出開始
        Open();
        break;
    }
  }

  // ボタンが押された
  void OnPressedButton(EX2D_Button button)
  {
    // Presses during EXEC, TOUCH_WAIT or CLOSE do nothing; only SKIP_OK advances.
    switch(state)
    {
      // 演出中
      case STATE.EXEC :
        break;

      // スキップ操作が有効に
      case STATE.SKIP_OK :
        // Setting CLOSE first means further presses do nothing while the scene changes.
        state = STATE.CLOSE;
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
        // 次はガシャ確認へ
        EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
        break;
    }
  }
}
