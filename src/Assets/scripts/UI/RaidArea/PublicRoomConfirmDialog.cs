/*
 * Lets the player pick between one and three room tags, held as a bit mask, and passes the mask to
 * a callback on OK. Start collapses the window vertically. Open stores the callback, redraws the
 * tag buttons and scales the window open. Tag taps toggle bits within those limits. Close runs the
 * callback only for OK, then shrinks the window and destroys the object when the tween completes.
 */
using UnityEngine;
using System.Collections;
using System;

public class PublicRoomConfirmDialog : MonoBehaviour 
{
	//-----------------------↓SerializeField↓---------------------------//
	/// <summary>
	/// 選択ボタンのスプライト配列
	///　1:ビギナー,2:初心者歓迎,4:必勝指南,8:ループ,16:時短,32:歴戦の猛者
	///	InitInfo.m_IsVisibleTagBitの値によってスプライトを変化させてます
	/// </summary>
	[SerializeField]
	exSprite[] m_TagButtonSpritList = null;
	[SerializeField]
	GameObject m_Window;
	//-----------------------↑SerializeField↑---------------------------//

	//-----------------------↓CachedObject↓-----------------------------//
	/// <summary>
	/// 現在選択してるタグ
	/// </summary>
	int m_CurrentTagBit = 1; 
	/// <summary>
	/// Number of selected tags; starts at 1 to match the single bit in m_CurrentTagBit and is
	/// recounted by every UpdateButtonSprite call.
	/// </summary>
	int m_CurrentTagCount = 1;
	Action<int> m_OnClickOkButton = null; // OKボタン
	//-----------------------↑CachedObject↑-----------------------------//

	void Start()
	{
		Vector3 scale = m_Window.transform.localScale;
		scale.y = 0;
		m_Window.transform.localScale = scale;
	}

	/// <summary>
	/// 【PUBLIC】ダイアログを表示
	/// </summary>
	public void Open( Action<int> onClickBackButton = null )
	{
		m_OnClickOkButton = onClickBackButton;
		UpdateButtonSprite( m_TagButtonSpritList, m_CurrentTagBit );
		iTween.ScaleTo( m_Window.gameObject, iTween.Hash( 
			"y", 1, 
			"islocal", true,
			"time", 0.2f 
		)); 
	}

	//--------------イベントリスナー--------------//
	/// <summary>
	/// 【イベントリスナー】タグボタンタップ
	/// </summary>
	void OnPressTagButton( EX2D_Button button )
	{
		int currentBit = button.ButtonID;
		// The button's ButtonID is used as its tag bit. E.g. with mask 5 (bits 1 and 4) and count
		// 2, tapping 4 clears it to mask 1; tapping 1 then only shows the minimum-selection
		// dialog.
		if((m_CurrentTagBit & currentBit) != 0)
		{
			if( m_CurrentTagCount <= 1 )
			{
				EL_Singleton<RaidAreaUIController>.I.OpenDialog( 1, GameString.GetString("RAID_AREA_TAG_SELECT_MIN"), null, null );
				return;
			}
			m_CurrentTagBit &= ~currentBit;
		}
		else
		{
			// Adding a tag is refused once three are on.
			if(m_CurrentTagCount >= 3)
			{
				EL_Singleton<RaidAreaUIController>.I.OpenDialog( 1, GameString.GetString("RAID_AREA_TAG_SELECT_MAX"), null, null );
				return;
			}
			m_CurrentTagBit |= currentBit;
		}

		UpdateButtonSprite( m_TagButtonSpritList, m_CurrentTagBit );
	}

	/// <summary>
	/// タグボタンのスプライトを更新
	/// </summary>
	void UpdateButtonSprite( exSprite[] targetSpriteArray, int targetBit )
	{
//-------------------↓更新部分↓-------------------//
		m_CurrentTagCount = 0;
		// The count is rebuilt from the mask here, so the tap limits depend on this call; each
		// index is cast to RaidRoomFilter.TagIdx to pick its bit, and an index with no matching
		// case stays off.
		int length = targetSpriteArray.Length;
		for( int i = 0 ; i < length ; i++ )
		{
			bool isOn = false;
			switch((RaidRoomFilter.TagIdx)i)
			{
				case RaidRoomFilter.TagIdx.EveryBody:
					isOn = (1 & targetBit ) != 0;
					break;
				case RaidRoomFilter.TagIdx.NewComer:
					isOn = (2 & targetBit ) != 0;
					break;
				case RaidRoomFilter.TagIdx.Helper:
					isOn = (4 & targetBit ) != 0;
					break;
				case RaidRoomFilter.TagIdx.Loop:
					isOn = (8 & targetBit ) != 0;
					break;
				case RaidRoomFilter.TagIdx.ShortTurn:
					isOn = (16 & targetBit ) != 0;
					break;
				case RaidRoomFilter.TagIdx.Veteran:
					isOn = (32 & targetBit ) != 0;
					break;
			}

			// Selected buttons get the OK sprite and a height of 56, the others get the sort
			// sprite and 48.
			Utils.ReplaceSpriteByName(targetSpriteArray[i], isOn ? "4_btn_card_ok" : "2_btn_sort");
			if(isOn)
			{
				m_CurrentTagCount++;
				targetSpriteArray[i].height = 56;
			} 
			else 
			{
				targetSpriteArray[i].height = 48;
			}
		}
//-------------------↑更新部分↑-------------------//
	}

	private void OnCloseButtonPressed()
	{
		Close( false );
	}

	private void OnOKButtonPressed()
	{
		Close( true );
	}
	public void Close( bool isOK )
	{
		if( isOK )
		{
			// The callback receives the final mask before the close animation starts; the close
			// button shuts the dialog without calling it.
			if( m_OnClickOkButton != null ) m_OnClickOkButton( m_CurrentTagBit );
		}

		// アニメーションしながら閉じる
		Hashtable ht = new Hashtable();
		// iTween invokes the method named by oncomplete on oncompletetarget, this object, so
		// OnCloseComplete destroys the dialog once the window reaches zero scale.
		ht.Add( "oncomplete", "OnCloseComplete" );
		ht.Add( "scale", Vector3.zero );
		ht.Add( "islocal", true );
		ht.Add( "time", 0.2f );
		ht.Add( "oncompletetarget", gameObject );
		iTween.ScaleTo( m_Window, ht ); 
	}

	private void OnCloseComplete()
	{
		GameObject.Destroy( gameObject );
	}
}
