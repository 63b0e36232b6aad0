/*
 * Plays the ten-card gacha reveal. Start fills all ten cards from GachaManager's result list and
 * textures, creates the 2D event camera and starts the ten-roll BGM. Update waits for the master
 * fade to end, then moves to EXEC and starts a timer that sets SKIP_OK after skip_delay_time
 * seconds. A screen tap or the button leaves for the result scene only in SKIP_OK. OnDestroy stops
 * sound effects and removes the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaEvent_10Card : MonoBehaviour {
	/// <summary>
	/// CLOSE acts as a latch. Neither input handler acts on it, so the switch to the result scene
	/// is requested at most once.
	/// </summary>
	public enum STATE {
		TOUCH_WAIT = 0,
		EXEC,
		SKIP_OK,
		CLOSE
	}

	[SerializeField]
	GameObject[]	m_cardObj;

	[SerializeField]
	Transform[]		m_legendImageTrans;

	[SerializeField]
	GameObject[]	m_boardMaterial;

	//ここからライト(キラ以外は二種類)****************
	[SerializeField]
	GameObject[]	m_lightKira;
	[SerializeField]
	GameObject[]	m_lightA;
	[SerializeField]
	GameObject[]	m_lightB;
	[SerializeField]
	GameObject[]	m_light_L_rare;
	//ここまで&#65374;***************************************

	[SerializeField]
	GameObject m_skipButton;

	[SerializeField]
	Animation	m_cameraAnim;
	GameObject obj_camera;

	STATE state = STATE.TOUCH_WAIT;

	List<GachaUserCardData> m_gachaCardList = new List<GachaUserCardData>();

	public float skip_delay_time = 0.6f;//カード出現演出が始まってからスキップ可能になるまでの時間

	void Start() {
		Setup();
		obj_camera = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));

		EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Gacha_10Len, 0);
	}

	void Setup() {

		int i;

		ArrayList list = EL_Singleton<GachaManager>.GetInstance().GetResultList();

		Transform card_legend = null;

		// Exactly ten entries are read. The result list and every per-card array (cards, boards
		// and the four light arrays) must hold at least ten elements, or indexing throws.
		for (i = 0 ; i < 10 ; ++i) {

			GachaUserCardData user_card = (GachaUserCardData)list[i];

			m_gachaCardList.Add(user_card);

			//板表示設定
			setBoardTexture(m_boardMaterial[i], (Consts.RARITY)(user_card.cardData.rarity));
			

			//カードテクスチャ設定
			Texture2D texture_card = EL_Singleton<GachaManager>.GetInstance().getResultTextureList()[i * 2 + 1];
			// The texture list holds two entries per card, and this reads the odd one: card 3
			// reads index 7. If that texture is missing, the card keeps its prefab texture and its
			// legend child is not touched.
			if (texture_card) {
				m_cardObj[i].renderer.material.mainTexture = texture_card;
				m_cardObj[i].renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

				// Each card object needs a first child, the legend overlay. It gets the same
				// texture only for L rarity and above.
				card_legend = m_cardObj[i].transform.GetChild(0);

				if(card_legend != null && user_card.cardData.rarity >= (int)Consts.RARITY.L)
				{
					card_legend.renderer.material.mainTexture = (Texture)texture_card;

				}
			}

			//キラライト表示設定
			Utils.DeactivateChildren(m_lightKira[i], (user_card.cardData.rarity >= (int)Consts.RARITY.B_PLUS));

			//Aライト表示設定
			Utils.DeactivateChildren(m_lightA[i], (user_card.cardData.rarity >= (int)Consts.RARITY.A));

			//Bライト表示設定
			Utils.DeactivateChildren(m_lightB[i], (user_card.cardData.rarity >= (int)Consts.RARITY.A_PLUS));

			{
				//	LL表示
				m_light_L_rare[i].SetActive((user_card.cardData.rarity >= (int)Consts.RARITY.L));		//Lレアの場合
			}
		}

		// On 16:9 Android screens the skip button moves 28 units down in local space. Setup runs
		// once from Start, so the offset is applied once.
		if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9){
			Vector3 pos = m_skipButton.transform.localPosition;
			m_skipButton.transform.localPosition = new Vector3(pos.x, pos.y - 28.0f, pos.z);
		}

		// All animations under this object start at once, while input stays locked until SKIP_OK.
		Utils.AnimationPlayAll(gameObject);
	}

	void Open() {
		// The coroutine is started by name, with skip_delay_time as its argument. With the default
		// 0.6, skipping unlocks 0.6 seconds after the fade ends.
		StartCoroutine("OnSkipDelayComplete", skip_delay_time);
	}


	// ボードのテクスチャ設定
	void setBoardTexture(GameObject obj, Consts.RARITY rare) {
		// Only B and B_PLUS get their own boards. Every other rarity, including any below B, gets
		// the gold board. The texture is loaded again on each call.
		Texture2D tex;
		if(rare == Consts.RARITY.B){
			tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_green");
		}
		else if(rare == Consts.RARITY.B_PLUS){
			tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekibanFIX_silver");
		}
		else{
			tex = (Texture2D)Resources.Load("Textures/Gacha/sekiban/sekiban_gold");
		}
		
		obj.renderer.material.mainTexture = tex;
	}
	    

	IEnumerator OnSkipDelayComplete(float time) {
		yield return new WaitForSeconds(time);
		state = STATE.SKIP_OK;
	}

	void OnDestroy() {
		EL_Singleton<SoundManager>.GetInstance().StopAllSE();
		Destroy(obj_camera);
	}

	void Update() {
		switch (state) {
		case STATE.TOUCH_WAIT:
			// The state stays TOUCH_WAIT while the master fader runs, so the skip timer starts
			// only once the screen is visible.
			if (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER)) {
				break;
			}
			state = STATE.EXEC;
			Open();
			break;
		}
	}

	void OnPressedScreen(EX2D_Button button){
		// Taps are ignored while the camera animation plays, even after the delay has passed. The
		// skip button handler below has no such check.
		if(m_cameraAnim.IsPlaying("gacha_10ren_ani")){
			return;
		}
		if(state == STATE.SKIP_OK){
			state = STATE.CLOSE;
					
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.RESULT, false);
		}

	}

	/// <summary>
	/// Presses in EXEC, TOUCH_WAIT or CLOSE do nothing. Only SKIP_OK moves on, and it sets CLOSE
	/// first so a second press is ignored.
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
