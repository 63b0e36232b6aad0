/*
 * Shows one destination card as an icon on an exchange page and passes taps and horizontal swipes
 * on to the page that owns it. Setup builds the card icon and an overlay for it the first time,
 * then only refreshes them on later calls; Release destroys both so the next Setup builds them
 * again. A press stores its position, and the release compares against it to decide whether the
 * gesture was a slide and in which direction. Setup with non-null data has to run before a release
 * is handled, because the release path calls the page directly.
 */
using UnityEngine;

public class CardExchangeDialogDestCell : MonoBehaviour
{
	/*******************************************
									メンバ変数
	 *******************************************/
	private readonly float SLIDE_RANGE_OVER_X	= 50f;	//!< スライドと定義される最小移動量
	/// <summary>
	/// A release only counts as a slide when it moves more than 50 sideways and less than 90
	/// vertically: a move of (60, 30) slides, while (60, 95) or (40, 0) does not.
	/// </summary>
	private readonly float SLIDE_RANGE_UNDER_Y	= 90f;	//!< スライドと定義されない最大量

	/// <summary>
	/// Written on press and read on release, so a release compares against the most recent press.
	/// </summary>
	private Vector3	m_startPos		= default(Vector3);	//!< ボタンを押された判定での座標
	
	private CardExchangeDialogPage	m_page		= null;	//!< ページ
	private CardData				m_cardData	= null;	//!< CardDataクラス
	private CardIconBase			m_CharaIcon	= null;	//!< CharaICon
	private CardIconAppend			m_CharaIconAppend;	//!< CharaICon


	/*******************************************
									外部から呼ぶ
	 *******************************************/

	//----------------------------------------
	//! 基礎部セットアップ
	//----------------------------------------
	public void Setup(CardExchangeDialogPage page, CardData data)
	{
		// Null data returns at once, so the cell keeps its previous card, page and icons.
		if (data == null)
		{
			return;
		}

		m_cardData = data;
		m_page = page;

		// The icon is created only once; repeated Setup calls reuse it and only change its
		// contents.
		if(m_CharaIcon == null)
		{
			GameObject tmpGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"));
			m_CharaIcon = tmpGameObject.GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = this.gameObject.transform;
			m_CharaIcon.transform.localPosition = Vector3.zero;
		}
		
		if(m_CharaIconAppend == null)
		{
			GameObject tmpGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"));
			m_CharaIconAppend = tmpGameObject.GetComponent<CardIconAppend>();
			// The overlay is attached under the card icon, so this relies on the icon block above
			// having run first; it sits at z -1 relative to the icon.
			m_CharaIconAppend.transform.parent = m_CharaIcon.transform;
			m_CharaIconAppend.transform.localPosition = new Vector3(0f, 0f, -1f);
		}
		
		// One SetupInfo feeds both the icon and the overlay, so the rarity and element shown on
		// the overlay match the card.
		SetupInfo info = new SetupInfo(data);
		m_CharaIcon.SetupCardIconParam(info, data.smallTexture, null);
		CardIconAppend.OptionParam CharaIconAppendParam = new CardIconAppend.OptionParam();
		CharaIconAppendParam.isRarityIconEnabled = true;
		CharaIconAppendParam.isManaPlusEnabled = false;
		m_CharaIconAppend.SetupOption(CharaIconAppendParam, info.rarity, info.elem);
	}
	
	//----------------------------------------
	//! リリースされる時の処理
	//----------------------------------------
	public void Release()
	{
		// Both fields are set to null after destroying, which makes the next Setup create fresh
		// objects.
		if(m_CharaIcon != null)
		{
			Destroy(m_CharaIcon.gameObject);
			m_CharaIcon = null;
		}
		
		if(m_CharaIconAppend != null)
		{
			Destroy(m_CharaIconAppend.gameObject);
			m_CharaIconAppend = null;
		}
	}


	/*******************************************
									プライベート
	 *******************************************/
	//@{
	//----------------------------------------
	//! アイコンが押された
	//----------------------------------------
	private void OnPressedIcon()
	{
		if (m_page != null)
		{
			// The card stored by Setup is passed on, so a press before any Setup sends nothing.
			m_page.OnPressedIcon(m_cardData);
		}
	}
	
	//----------------------------------------
	//! ボタンが押された
	//----------------------------------------
	private void OnPressButton(Vector3 pos)
	{
		// On release, a slide is reported as forward when the release x is left of this point: a
		// press at x 200 and a release at x 120 gives forward.
		m_startPos = pos;
	}
	
	//----------------------------------------
	//! ボタンが離された
	//----------------------------------------
	private void OnReleaseButton(Vector3 pos)
	{
		// スライド判定内にいるかチェック
		if(IsInSlideArea(pos) == true)
		{
			// スライド
			m_page.OnSlide(pos.x < m_startPos.x);
		}
	}

	//----------------------------------------
	//! スライド領域内かどうかチェック
	//----------------------------------------
	//! @param releasePos	ボタンが離された場所
	private bool IsInSlideArea(Vector3 releasePos)
	{
		// どのくらい移動したか
		Vector3 distance = releasePos - m_startPos;
		
		// スライド判定圏内かどうかチェック
		return ((Mathf.Abs(distance.x) > SLIDE_RANGE_OVER_X) && (Mathf.Abs(distance.y) < SLIDE_RANGE_UNDER_Y));
	}
	//@}
}
