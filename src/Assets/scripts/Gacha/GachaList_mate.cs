/*
 * Friend-point gacha entry. Start shows the player's friend points, SetInfo shows the 200 cost or
 * the free label, and Set10LenSize makes the layout taller for the ten-roll version.
 */
using UnityEngine;

public class GachaList_mate : MonoBehaviour {
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	exSpriteFont	text_mate;		// 友情ポイントテキスト
	[SerializeField]
	GameObject		obj_mate_200;	// 200
	[SerializeField]
	GameObject		obj_mate_free;	// 無料

	[SerializeField]
	exSpriteBorder	bg;				// 背景

	[SerializeField]
	GameObject		mateInfo;		// 友情ポイント表示エリア

	[SerializeField]
	GameObject		cardIcon;		// カードアイコンの座標
	// Use this for initialization
	void Start () {
		//現在の友情ポイントテキスト設定.
		text_mate.text = string.Format(GameString.GetString("GACHA_MY_FP"), EL_Singleton<PlayersStatus>.GetInstance().FriendPoint.ToString("#,0"));
		// "#,0" adds group separators with no decimals: 12345 shows as 12,345.
		text_mate.Commit();
	}

	//--------------------------------------------------------------
	//外部UIにイベント引数をセット
	//--------------------------------------------------------------
	public void SetInfo(bool isFree){
		obj_mate_200.SetActive(!isFree);
		obj_mate_free.SetActive(isFree);
	}

	/// <summary>
	/// Moves the point area 80 and the card icon 30 down in local y, and makes the background 80
	/// taller. Each call repeats this, so two calls give 160, 60 and 160.
	/// </summary>
	public void Set10LenSize(){
		// 座標をあげる！
		Vector3 pos = mateInfo.transform.localPosition;
		pos.y -= 80;
		mateInfo.transform.localPosition = pos;

		// カードアイコンの座標をあげる！
		pos = cardIcon.transform.localPosition;
		pos.y -= 30;
		cardIcon.transform.localPosition = pos;

		// 高さ追加
		bg.height += 80;

		bg.Commit();
	}
}
