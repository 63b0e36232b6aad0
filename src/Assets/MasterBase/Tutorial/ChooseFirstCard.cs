/*
 * Runs the tutorial's first-card choice. A panel scales open and builds one row per card that
 * GameManager offers. Tapping a row opens a status view for that card, and confirming in that view
 * scales the panel shut and hands the chosen card id to the caller. The state field gates taps:
 * rows open a detail only in MAIN, which is set after the open tween ends and again when a detail
 * closes without confirming. GameManager's card list and texture list are read by the same index
 * in several methods, so they must stay aligned while the panel is up.
 */
using UnityEngine;

public class ChooseFirstCard : MonoBehaviour
{
	public enum STATE
	{
		NONE = 0,
		OPEN,
		MAIN,
		DETAIL,
		CLOSE,
	}

	public delegate void OnCloseCompleteDelegate( int card_id );
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;

	private STATE state = STATE.NONE;
	private int card_index = 0;

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// ゲームスタート時に最初に使用するカード選択.
	/// </summary>
	public void Open( OnCloseCompleteDelegate handle )
	{
		onCloseCompleteDelegate = handle;

		state = STATE.OPEN;

		// Starting at (0,0,1) lets the tween grow x and y from zero to full size over 0.25
		// seconds. iTween calls OnOpenComplete by name when it finishes, so renaming that method
		// stops the switch to MAIN.
		transform.localScale = Vector3.forward;
		iTween.ScaleTo( gameObject, iTween.Hash( "x", 1, "y", 1, "islocal", true, "time", 0.25f, "oncomplete", "OnOpenComplete" ) );

		var list = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList();
		var textures = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardTexture();
		var objs = new GameObject[list.Count];
		for( int i = 0; i < objs.Length; i++ )
		{
			objs[i] = Instantiate( Resources.Load( "Prefabs/Tutorial/ChooseFirstCardList" ) ) as GameObject;
			objs[i].transform.parent = transform;
			// Rows step down 180 units each from y 110: index 0 sits at 110, 1 at -70 and 2 at
			// -250.
			objs[i].transform.localPosition = new Vector3( 0f, 110 - ( 180 * i ), -1f );
			objs[i].transform.localScale = Vector3.one;

			var name = GameString.GetString( "TUTORIAL_CHOOSE_FIRST_CARD_" + i );

			objs[i].GetComponent<ChooseFirstCardList>().Open( i, list[i] as UserCardData, textures[i] as Texture2D, name, OpenCardDetail );
		}
	}

	/// <summary>
	/// オープンが完了した時.
	/// </summary>
	private void OnOpenComplete()
	{
		state = STATE.MAIN;
	}

	/// <summary>
	/// カード詳細を開く.
	/// </summary>
	private void OpenCardDetail( int _card_index )
	{
		// Ignores taps during the open tween, while a detail is shown, and while closing.
		if( state != STATE.MAIN )
			return;

		card_index = _card_index;

		state = STATE.DETAIL;

		var data = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList()[card_index] as UserCardData;
		var texture = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardTexture()[card_index] as Texture2D;

		var obj = Instantiate( Resources.Load( "Prefabs/Card/cardstatusview" ) ) as GameObject;
		obj.transform.parent = gameObject.transform.parent;
		obj.transform.localPosition = new Vector3( 0, 0, gameObject.transform.localPosition.z - 30f );
		obj.transform.localScale = Vector3.one;

		SetupInfo info = new SetupInfo( data );
		info.SetExpInfo( data.nowLvExp, data.nextExp );
		info.SetMiddleCardImage( texture );

		obj.GetComponent<cardStatusView>().Setup( info, OnCardDetailCloseComplete, cardStatusView.TYPE.TUTORIAL, GameString.GetString( "TUTORIAL_CHOOSE_FIRST_CARD_CONF" ), false, false );
	}

	/// <summary>
	/// カード詳細が閉じた.
	/// </summary>
	/// <param name="result"></param>
	private void OnCardDetailCloseComplete( int result )
	{
		if( result == 1 )
		{
			// 閉じる.
			Close( card_index );
		}
		else
		{
			state = STATE.MAIN;
		}
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close( int card_index )
	{
		state = STATE.CLOSE;

		transform.localScale = Vector3.one;
		// oncompleteparams carries the chosen index to OnCloseComplete, which turns it into a card
		// id.
		iTween.ScaleTo( gameObject, iTween.Hash( "x", 0, "y", 0, "islocal", true, "time", 0.25f, "oncomplete", "OnCloseComplete", "oncompleteparams", card_index ) );
	}

	/// <summary>
	/// 本当に閉じた.
	/// </summary>
	private void OnCloseComplete( int card_index )
	{
		if( onCloseCompleteDelegate != null )
		{
			var list = EL_Singleton<GameManager>.GetInstance().GetTutorialChoosingCardList();
			var data = list[card_index] as UserCardData;
			onCloseCompleteDelegate( data.cardId );
		}
	}
}
