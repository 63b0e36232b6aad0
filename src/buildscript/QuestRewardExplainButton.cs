/*
 * Lays out a grid of selectable buttons, one per card entry in the list passed to Open, and tracks
 * which one is highlighted. Open sets the layout type first, then reads the base position, spacing
 * and column count for that layout. It places the buttons row by row and highlights the first one.
 * OnButton moves the highlight to the pressed index. ClearAll destroys the buttons and starts a
 * fresh list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestRewardExplainButton : MonoBehaviour
{
	public enum BUTTON_LAYOUT_TYPE
	{
		DEFAULT,
		FOUR_COLUMNS,
	};

	public const int     BUTTON_DEFAULT_COLUMNS_NUM			= 3;
	public const int     BUTTON_FOUR_COLUMNS_NUM				= 4;
	public const float   BUTTON_FOUR_COLUMNS_SCALE_X		= 0.8f;

	/// <summary>
	/// Holds the button objects in creation order, so a button's index here equals the id it was
	/// given in Open.
	/// </summary>
	private List<GameObject> obj_buttonList;

	/// <summary>
	/// Number of buttons created by the last Open; GetButtonSpaceIndex reads it.
	/// </summary>
	private int						m_bottonCount;
	private BUTTON_LAYOUT_TYPE  	m_layoutType;

	public int GetButtonLayoutType()
	{
		return (int)m_layoutType;
	}

	/// <summary>
	/// Returns the zero-based row index of the last button. For example, 7 buttons in 3 columns
	/// gives 7/3 = 2 with remainder 1, so 2. For 6 buttons the remainder is 0, so 2 drops to 1,
	/// because the last row is full. With no buttons the result is -1.
	/// </summary>
	public int GetButtonSpaceIndex()
	{
		int i = m_bottonCount / GetButtonColumnNum();
		if( 0 == m_bottonCount % GetButtonColumnNum() )
		{
			i--;
		}
		return i;
	}

	/// <summary>
	/// cardStatusList must hold TopBannerEventData.TopBannerCardData entries and at least one of
	/// them, because the first button is highlighted through index 0 at the end.
	/// </summary>
	public  void Open(ArrayList cardStatusList, int buttonLayoutType )
	{
		obj_buttonList = new List<GameObject>();

		// Must be set before the three getters below, since each of them switches on the layout
		// type.
		m_layoutType = (BUTTON_LAYOUT_TYPE)buttonLayoutType;
		Vector2 basePos = GetButtonTopBasePos();
		Vector2 spacePos = GetButtonTopSpacePos();
		Vector2 buttonPos = basePos;
		int i = 0;

		foreach(TopBannerEventData.TopBannerCardData tempCardData in cardStatusList )
		{
			GameObject tempButton = (GameObject) Instantiate(Resources.Load("Prefabs/Quest/QuestRewardExplainButtonObject" ));
			tempButton.GetComponent<QuestRewardExplainButtonObject>().Open( transform ,
			                                                               new Vector3( buttonPos.x , buttonPos.y , -1 ) , 
				                                                       i,
			                                                               tempCardData.subTitle );

			if( m_layoutType != BUTTON_LAYOUT_TYPE.DEFAULT )
			{
				// Only non-default layouts are rescaled; the default layout keeps the prefab's own
				// width.
				ChangeButtonScale( tempButton );
			}

			obj_buttonList.Add( tempButton );

			//列より多い
			if ( ( ( i + 1 ) % GetButtonColumnNum() ) == 0 )
			{
				buttonPos.x = basePos.x;
				buttonPos.y = buttonPos.y + spacePos.y;
			}
			else
			{
				buttonPos.x = buttonPos.x + spacePos.x;
			}
			i++;
		}

		m_bottonCount = i;

		ChangeButton( true , (exSprite)obj_buttonList[0].GetComponent(typeof(exSprite)) );
	}

	public void ClearAll()
	{
		foreach( GameObject tempButton in obj_buttonList )
		{
			if( null == tempButton )
			{
				continue;
			}

			Destroy( tempButton );
		}
		obj_buttonList = new List<GameObject>();
	}

	/// <summary>
	/// Switches a button between its selected look (sprite "4_btn_card_ok", 56 high) and its
	/// unselected look (sprite "2_btn_sort", 44 high); both are 103 wide.
	/// </summary>
	private void ChangeButton( bool isEnable , exSprite sprite )
	{
		if( isEnable )
		{
			sprite.SetSprite( sprite.atlas , sprite.atlas.GetIndexByName( "4_btn_card_ok" ) );
			sprite.width  = 103;
			sprite.height = 56;
		}
		else
		{
			sprite.SetSprite( sprite.atlas , sprite.atlas.GetIndexByName( "2_btn_sort" ) );
			sprite.width  = 103;
			sprite.height = 44;
		}
	}

	/// <summary>
	/// id is the index given to each button object in Open, so it indexes obj_buttonList directly.
	/// Every button is first reset to unselected so that only the pressed one stays highlighted.
	/// </summary>
	public void OnButton( int id  )
	{
		//解放
		foreach( GameObject tempButton in obj_buttonList )
		{
			ChangeButton( false , (exSprite)tempButton.GetComponent(typeof(exSprite)) );
		}

		//押されたボタンを変更
		ChangeButton( true , (exSprite)obj_buttonList[id].GetComponent(typeof(exSprite)) );
	}


	// ---ボタン位置、数の見た目の変化
	private static readonly Vector2 BUTTON_TOP_BASE_POS 					= new Vector2(-127 , -51);
	private static readonly Vector2 BUTTON_TOP_BASE_POS_FOUR_COLUMNS 		= new Vector2(-138 , -51);
	private static readonly Vector2 BUTTON_TOP_SPACE_POS 					= new Vector2( 125 , -63);
	private static readonly Vector2 BUTTON_TOP_SPACE_POS_FOUR_COLUMNS 		= new Vector2( 92 , -60);

	// 上のボタンを置く位置を取得
	private Vector2 GetButtonTopBasePos()
	{
		switch( m_layoutType )
		{
		case BUTTON_LAYOUT_TYPE.DEFAULT:
			return BUTTON_TOP_BASE_POS;
		case BUTTON_LAYOUT_TYPE.FOUR_COLUMNS:
			return BUTTON_TOP_BASE_POS_FOUR_COLUMNS;
		}
		return BUTTON_TOP_BASE_POS;
	}

	// 上のボタンを置く間隔を取得
	private Vector2 GetButtonTopSpacePos()
	{
		switch( m_layoutType )
		{
		case BUTTON_LAYOUT_TYPE.DEFAULT:
			return BUTTON_TOP_SPACE_POS;
		case BUTTON_LAYOUT_TYPE.FOUR_COLUMNS:
			return BUTTON_TOP_SPACE_POS_FOUR_COLUMNS;
		}
		return BUTTON_TOP_SPACE_POS;
	}

	private int GetButtonColumnNum()
	{
		switch (m_layoutType)
		{
		case BUTTON_LAYOUT_TYPE.DEFAULT:
			return BUTTON_DEFAULT_COLUMNS_NUM;
		case BUTTON_LAYOUT_TYPE.FOUR_COLUMNS:
			return BUTTON_FOUR_COLUMNS_NUM;
		}
		return  BUTTON_DEFAULT_COLUMNS_NUM;
	}

	/// <summary>
	/// Any layout not listed in the switch keeps a scale of 1.0; FOUR_COLUMNS narrows each button
	/// to 0.8 of its width.
	/// </summary>
	private void ChangeButtonScale( GameObject tempButton )
	{
		float scaleX = 1.0f;

		switch (m_layoutType)
		{
		case BUTTON_LAYOUT_TYPE.FOUR_COLUMNS:
			scaleX = BUTTON_FOUR_COLUMNS_SCALE_X;
			break;
		}

		tempButton.GetComponent<QuestRewardExplainButtonObject>().ChangeButtonScaleX(scaleX);
	}
}
