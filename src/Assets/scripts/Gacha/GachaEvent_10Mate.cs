/*
 * Plays a one-door reveal that shows ten gacha results in turn. Setup picks door, currency and
 * magic-circle textures by gacha id, shows result 0 and hides the lower UI camera. Start then
 * creates the event camera and the GachaEventUI overlay. When Update sees the master fade end,
 * Open plays the animations, starts an iTween timer that sets SKIP_OK, and starts ChangeCard,
 * which swaps in results 1 to 9. A button press in SKIP_OK goes to the result scene, and OnDestroy
 * undoes the camera, overlay and UI camera changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 109

public class GachaEvent_10Mate : MonoBehaviour {
    public enum STATE {
        TOUCH_WAIT = 0,
        EXEC,
        SKIP_OK,
        CLOSE
    }

    [SerializeField]
    GameObject obj_chara_card;
    [SerializeField]
    GameObject obj_chara_card_Legend;

    [SerializeField]
    GameObject obj_chara_shadow;

    [SerializeField]
    GameObject[] obj_door;

    [SerializeField]
    GameObject obj_light_middle = null;

    [SerializeField]
    GameObject obj_light_high;

    [SerializeField]
    GameObject m_Obj_light_L_rare;

    [SerializeField]
    GameObject obj_crystal;
    [SerializeField]
    GameObject obj_coin;

    [SerializeField]
    GameObject obj_evolution_mark;
    [SerializeField]
    GameObject obj_exp_mark;

    [SerializeField]
    exSpriteAnimation sweepAnim;

    [SerializeField]
    GameObject[] obj_mahoujin;

    GameObject obj_camera;
	GameObject obj_UI;
	GachaEventUI gachaEventUi;

    STATE state = STATE.TOUCH_WAIT;

    /// <summary>
    /// Seconds after Open before the skip button works. With 1.0, the skip unlocks long before
    /// ChangeCard reaches the last card.
    /// </summary>
    public float skip_delay_time = 1.0f;
    public float loopTiming = 4.0f;

    // Use this for initialization
    void Start() {
        Setup();
        obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));

		obj_UI = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaEventUI"));
		obj_UI.transform.parent = transform.parent;
		obj_UI.transform.localPosition = Vector3.zero;

		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha, 0);

        // On 4:3 screens the child named gacha_tobira grows by 1.2. ResizeTobira applies the same
        // factor on every call, so both together give 1.44.
        if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3 ){
            transform.Find("gacha_tobira").localScale  *= 1.2f;
        }
    }

    void ResizeTobira(){
        transform.Find("gacha_tobira").localScale  *= 1.2f;
    }

    void Setup() {

        // Only result 0 is used here, and ChangeCard reads results 1 to 9. So the result list must
        // hold ten entries.
        GachaUserCardData user_card = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];

		Consts.GACHA_ID gacha_id = EL_Singleton<GachaManager>.GetInstance().GetExecGachaId();

		Texture2D texture_door = null;

		//ドア表示設定
		switch(gacha_id) {
		// Friend gachas get the mate door and show the coin. Crystal and event gachas get the rare
		// door and show the crystal.
		case Consts.GACHA_ID.FRIEND:	// 友情ガチャ
		case Consts.GACHA_ID.FRIEND_10:	// 友情10連ガチャ
			texture_door = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_mate");

			for(int i = 0 ; i < obj_door.Length ; i++){
				obj_door[i].renderer.material.mainTexture = texture_door;
			}
			Utils.DeactivateChildren(obj_crystal, false);	// 石表示
			Utils.DeactivateChildren(obj_coin, true);	// コイン表示
			break;
		case Consts.GACHA_ID.CRYSTAL:	// クリスタルガチャ
		case Consts.GACHA_ID.EVENT:		// フェスガチャ
			texture_door = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_rare");

			for(int i = 0 ; i < obj_door.Length ; i++){
				obj_door[i].renderer.material.mainTexture = texture_door;
			}
			Utils.DeactivateChildren(obj_crystal, true);		// 石表示
			Utils.DeactivateChildren(obj_coin, false);	// コイン表示
			break;
		default:
			// Event-point gachas get the coin and a blue magic circle. Any other id leaves the
			// door, currency and circle objects as the prefab set them.
			if(EL_Singleton<GachaManager>.GetInstance().CheckEventPointGacha(gacha_id)) {
				// イベントポイント専用10連ガチャ
				texture_door = (Texture2D)Resources.Load("Textures/Gacha/gachatobira_eventPoint");

				for(int i = 0 ; i < obj_door.Length ; i++){
					obj_door[i].renderer.material.mainTexture = texture_door;
				}
				Utils.DeactivateChildren(obj_crystal, false);		// 石表示
				Utils.DeactivateChildren(obj_coin, true);		// コイン表示

				Texture2D texture_mahoujin = (Texture2D)Resources.Load("Textures/Gacha/gacha_tex/mahoujin_add_blue");
				for(int i = 0 ; i < obj_mahoujin.Length ; i++){
					obj_mahoujin[i].renderer.material.mainTexture = texture_mahoujin;
				}
			}
			break;
		}
        // The L rarity light is hidden in this scene whatever the rarity.
        m_Obj_light_L_rare.SetActive(false);	// とりま？LL表示プレハブ

        //ライト表示設定
        Utils.DeactivateChildren(obj_light_middle , (user_card.cardData.rarity >= (int)Consts.RARITY.A));
        // The middle light is shown from rarity A and the high light from B_PLUS, judged on result
        // 0 only. ChangeCard does not update them.
        Utils.DeactivateChildren(obj_light_high, (user_card.cardData.rarity >= (int)Consts.RARITY.B_PLUS));


        //カードテクスチャ設定
        Texture2D texture_chara_card = EL_Singleton<GachaManager>.GetInstance().GetResultTexture(0, GachaManager.IMG_KIND.BIG);
        // The shadow uses the same BIG texture as the card, so one null check covers both.
        Texture2D texture_chara_shadow = EL_Singleton<GachaManager>.GetInstance().GetResultTexture(0, GachaManager.IMG_KIND.BIG);
        if (texture_chara_card) {
            obj_chara_card.renderer.material.mainTexture = texture_chara_card;
            obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

            obj_chara_shadow.renderer.material.mainTexture = texture_chara_shadow;
            obj_chara_shadow.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

            // The legend overlay is shown only for L rarity and above, and only when the card
            // texture exists. ChangeCard clears and hides it before the second card.
            if (obj_chara_card_Legend != null && user_card.cardData.rarity >= (int)Consts.RARITY.L){
                obj_chara_card_Legend.renderer.material.mainTexture = texture_chara_card;
                obj_chara_card_Legend.SetActive(true);
            }

            
        }
        obj_evolution_mark.SetActive(user_card.cardData.isEvolutionCard());
        obj_exp_mark.SetActive(user_card.cardData.isExpCard());
       
        // 下UI非表示
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = false;


        Utils.AnimationPlayAll(gameObject, false );

        
    }

    void Open() {
        Utils.AnimationPlayAll(gameObject);
		// アニメーションの速度調整調整してあるけど、
		// イベントが押せないようにしておく。
		iTween.ValueTo(gameObject, iTween.Hash(
			"from"			, 0,
			"to"			, 1,
			"time"			, skip_delay_time,
			"onupdate"		, "dummy",
			"oncomplete"	, "OnSkipDelayComplete"));

		// テキスト等が読みやすくなるまで、
		// スキップできないようにしておく。
		gachaEventUi = obj_UI.GetComponent<GachaEventUI>();
		gachaEventUi.CloseTouch();

		// Stopping first keeps only one ChangeCard running if Open is called again.
		StopCoroutine("ChangeCard");
		StartCoroutine("ChangeCard");
    }

    /// <summary>
    /// Timing: 3.1 s before the first name, then nine passes of 0.7 + 0.3 + 0.5 = 1.5 s, then a
    /// final 0.7 + 0.3 s. That is 3.1 + 13.5 + 1.0 = 17.6 s in all, and a skip in SKIP_OK can leave
    /// before it ends.
    /// </summary>
    IEnumerator ChangeCard() {
		sweepAnim.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(3.1f);
        
		// Every particle system under this object is turned off after the opening. Nothing here
		// turns them back on.
		foreach (ParticleSystem ps in gameObject.GetComponentsInChildren<ParticleSystem>()) {
			ps.gameObject.SetActive(false);
		}

        if (obj_chara_card_Legend != null && obj_chara_card_Legend.activeSelf){
            obj_chara_card_Legend.renderer.material.mainTexture = null;
            obj_chara_card_Legend.SetActive(false);
        }

        GachaUserCardData resultData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[0];
		// Zeroing the overlay delays makes the name window and rarity appear at once for every
		// card, the first included.
		gachaEventUi.window_delay_time = 0.0f;
		gachaEventUi.rarity_delay_time = 0.0f;

		gachaEventUi.OpenWindow( resultData.cardData.name );
		gachaEventUi.OpenRarity((Consts.RARITY)resultData.cardData.rarity);
        
        // Pass i shows result i + 1, so results 1 to 9 follow result 0. Each pass plays the break
        // sound, shows the sweep for 0.3 s, then rewinds the animations before swapping the card.
        for (int i = 0; i < 9; i++){

			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break);
			yield return new WaitForSeconds(0.7f);


			sweepAnim.gameObject.SetActive(true);
			
			sweepAnim.PlayDefault();
			yield return new WaitForSeconds(0.3f);
			sweepAnim.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.5f);


			// Seeking every animation to 3.1 s matches the opening wait, so each card replays the
			// part after the intro.
			Utils.AnimationSeekAll(gameObject, 3.1f);

			
			resultData = (GachaUserCardData)EL_Singleton<GachaManager>.GetInstance().GetResultList()[i + 1];

			gachaEventUi.OpenWindow( resultData.cardData.name );
			// Results with rarity below 3 reset the rarity display before it opens again. Higher
			// ones open over the previous display.
			if(resultData.cardData.rarity < 3) {
				gachaEventUi.ResetRarity();
			}
			gachaEventUi.OpenRarity((Consts.RARITY)resultData.cardData.rarity);

			obj_evolution_mark.SetActive(resultData.cardData.isEvolutionCard());
			obj_exp_mark.SetActive(resultData.cardData.isExpCard());

            Texture2D texture_card = EL_Singleton<GachaManager>.GetInstance().GetResultTexture(i + 1, GachaManager.IMG_KIND.BIG);
            // If a texture is missing, the previous card's image stays while the name, rarity and
            // marks change.
            if (texture_card){
                obj_chara_card.renderer.material.mainTexture = texture_card;
                obj_chara_card.renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
                
                
            }
        }

		// A last break and sweep follow the tenth card, with no card swap.
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha10Len_Break);
		yield return new WaitForSeconds(0.7f);

		sweepAnim.gameObject.SetActive(true);
		
		sweepAnim.PlayDefault();
		yield return new WaitForSeconds(0.3f);
		sweepAnim.gameObject.SetActive(false);
    }

    

    /// <summary>
    /// iTween calls this by name as the oncomplete of the timer started in Open.
    /// </summary>
    void OnSkipDelayComplete() {
        state = STATE.SKIP_OK;
    }

    void OnDestroy() {
        Destroy(obj_camera);

		// The overlay created in Start is removed, and the UI camera that Setup turned off is
		// turned back on.
		Destroy( obj_UI );

        // UI表示
        EL_Singleton<GameManager>.GetInstance().UICamera.enabled = true;

        
    }

    // Update is called once per frame
    void Update() {
        switch (state) {
        case STATE.TOUCH_WAIT:
            // The state stays TOUCH_WAIT while the master fader runs, so Open and ChangeCard start
            // only once the screen is visible.
            if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
                break;
            }
            state = STATE.EXEC;
            Open();
            break;
        }
    }

    /// <summary>
    /// Only SKIP_OK acts. It sets CLOSE before changing scene, so repeated presses do nothing.
    /// </summary>
    void OnPressedButton(EX2D_Button button) {
        switch (state) {
        case STATE.EXEC:
            break;
        case STATE.SKIP_OK:
            state = STATE.CLOSE;
            
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
            EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
            break;
        }
    }
}
