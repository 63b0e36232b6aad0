/*
 * Shows one reward card. SetCardData creates a card icon and its overlay once, fills them from
 * CardData, and leaves them hidden at zero scale behind the back sprite. SetAnim then shrinks the
 * back away and grows the icons in, while SetFix shows them at once without animation.
 * SetCardActive toggles the icons and the back separately.
 */
using UnityEngine;

/// <summary>
/// 報酬獲得時の報酬カードアニメ。
/// </summary>
public class RewardCard : MonoBehaviour {
	[SerializeField] private exSprite back;
	[SerializeField] private exSprite treasureIcon;
	private bool isTreasure = false;
	/// <summary>
	/// Read only by SetCardData, so it must be set before that call to take effect.
	/// </summary>
	public bool IsTreasure {
		get {
			return isTreasure;
		}
		set {
			isTreasure = value;
		}
	}
	
	private CardIconBase m_CharaIcon;
	private CardIconAppend m_CharaIconAppend;
	
	private readonly Vector3 CARD_ICON_SCALE = new Vector3(0.67f, 0.67f, 1.0f);
	
	//カード情報書き換え
	private CardData data;
	public void SetCardData (CardData _data) {
		data = _data;
		// The icon and its overlay are created on the first call and reused on later calls.
		if (m_CharaIcon == null) {
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();		
			m_CharaIcon.transform.parent = transform;
			m_CharaIcon.transform.localPosition = new Vector3(0, 0, 0);
			m_CharaIcon.transform.localScale = CARD_ICON_SCALE;
		}
		
		SetupInfo setupInfo = new SetupInfo(data);
		m_CharaIcon.SetupCardIconParam(setupInfo, data.smallTexture, null);
		m_CharaIcon.ForceDeactivateFrameEffect();
		
		if (m_CharaIconAppend == null) {
			m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();		
			m_CharaIconAppend.transform.parent = transform;
			m_CharaIconAppend.transform.localPosition = new Vector3(0, 0, -1);
			m_CharaIconAppend.transform.localScale = CARD_ICON_SCALE;
		}
		
		CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
		optionParam.isRarityIconEnabled = true;
        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = data.plusStatus;
        optionParam.manaPlusLimit = data.manaPlusLimit;
		m_CharaIconAppend.SetupOption(optionParam, setupInfo.rarity, setupInfo.elem);
		
		// Left hidden at zero scale so OnScaleDown can grow them in after the back shrinks away.
		m_CharaIcon.transform.localScale = Vector3.zero;
		m_CharaIcon.gameObject.SetActive(false);
		m_CharaIconAppend.transform.localScale = Vector3.zero;
		m_CharaIconAppend.gameObject.SetActive(false);
		
		back.gameObject.SetActive(true);
		
		if (isTreasure) {
			treasureIcon.gameObject.SetActive(true);
			treasureIcon.transform.localScale = Vector3.one;
			// Switches the treasure icon to an additive shader and loops its color toward black
			// and back every second.
			treasureIcon.renderer.material.shader = Shader.Find("ex2D/Add");
			iTween.ColorTo(treasureIcon.gameObject, iTween.Hash("color", Color.black, "time", 1.0f, "looptype", iTween.LoopType.pingPong));
		} else {
			treasureIcon.gameObject.SetActive(false);
			treasureIcon.transform.localScale = Vector3.zero;
		}
	}
	
	void Update () {
	}
	
	
	/// <summary>
	/// Shrinks the back to zero over 0.2 seconds after the delay; OnScaleDown is then called by
	/// name on this object.
	/// </summary>
	public void SetAnim(float delay){
		//拡大縮小アニメによる表カードの表示
		iTween.ScaleTo(back.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "delay", delay, "islocal", true, "easetype", iTween.EaseType.linear, "oncomplete", "OnScaleDown", "oncompletetarget", gameObject));
	}
	
	private void OnScaleDown()
	{
		back.gameObject.SetActive(false);
		if (m_CharaIcon != null) {
			m_CharaIcon.gameObject.SetActive(true);
			iTween.ScaleTo(m_CharaIcon.gameObject, iTween.Hash("scale", CARD_ICON_SCALE, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
		}
		if (m_CharaIconAppend != null) {
			m_CharaIconAppend.gameObject.SetActive(true);
			iTween.ScaleTo(m_CharaIconAppend.gameObject, iTween.Hash("scale", CARD_ICON_SCALE, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.linear));
		}
		// Rarity 3 or higher also plays the ItemGet2 sound.
		if (data.rarity >= 3) {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2, -1);
		}
	}
	
	//固定
	public void SetFix()
	{
		// Needs a prior SetCardData call, since m_CharaIcon is used here without a null check.
		back.gameObject.SetActive(false);
		m_CharaIcon.gameObject.SetActive(true);
		m_CharaIcon.gameObject.transform.localScale = CARD_ICON_SCALE;
		
		if (m_CharaIconAppend.gameObject != null) {
			m_CharaIconAppend.gameObject.SetActive(true);
			m_CharaIconAppend.gameObject.transform.localScale = CARD_ICON_SCALE;
		}
	}
	
	public void SetCardActive(bool isActive, bool isBackActive){
		// The null checks let this run before SetCardData has created the icons.
		if (m_CharaIcon != null) {
			m_CharaIcon.gameObject.SetActive(isActive);
		}
		if (m_CharaIconAppend != null) {
			m_CharaIconAppend.gameObject.SetActive(isActive);
		}
		if (back != null) {
			back.gameObject.SetActive(isBackActive);
		}
	}
}
