/*
 * Builds a drop-down select. Setup clones the ListItem template once per string under ListGroup,
 * stacks the clones one row apart and hides them. SelectStart, wired to the caption button,
 * toggles those rows, resizes the exSpriteBorder between one row and the whole list, and clears
 * any prior choice. SelectItem, wired to each row's button, recovers the index from the row's
 * name, shows the chosen text in the caption, collapses the list and reports the choice. Setup
 * must run before either handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class EX2D_Select : MonoBehaviour {

	public int SelectedIndex {
		get { return m_SelectedIndex; }
		set { m_SelectedIndex = value; }
	}

	public string SelectedString {
		get { return m_SelectedString ?? string.Empty; }
	}

    /// <summary>
    /// -1 with a null string means nothing is chosen; SelectStart resets to this state.
    /// </summary>
    private int m_SelectedIndex = -1;
	private string m_SelectedString;
    List<string> ListItems;
    [SerializeField]
    GameObject ListItem;
    exSpriteBorder spriteBorder;
    Vector3 StartPosition;
    [SerializeField]
    GameObject ListGroup;
    [SerializeField]
    SysFontText Caption;
    string mCaption;

    List<GameObject> mListItems = new List<GameObject>();

	System.Action<int, string> m_OnSelectItem;
	System.Action<int, string> m_OnSelectStart;

	public void Setup( string caption, List<string> items, System.Action<int, string> onSelectItem = null, System.Action<int, string> onSelectStart = null ) {
		mCaption = caption;
		this.Caption.Text = caption;
		this.ListItems = items;
		this.m_OnSelectItem = onSelectItem;
		this.m_OnSelectStart = onSelectStart;

		this.spriteBorder = this.GetComponent<exSpriteBorder>();
		

		// Numbering starts at 1, so row i sits i row heights below the caption and its name ends
		// in i; SelectItem subtracts 1 to get the list index.
		int i = 1;
		foreach ( string item in this.ListItems ) {
			GameObject child = (GameObject)Object.Instantiate( this.ListItem );
			child.transform.parent = this.ListGroup.transform;
			child.transform.name = "SelectItem_" + i;
			child.transform.localPosition = new Vector3( 0f, child.GetComponent<exSprite>().height * i * -1, -10f );
			child.GetComponentInChildren<SysFontText>().Text = item;
			child.gameObject.SetActive( false );

			this.mListItems.Add( child );
			i++;
		}

		this.ListItem.SetActive( false );
		this.spriteBorder.Commit();
	}

	public void SelectItem( EX2D_Button iButton ) {
		// Index 保存
		string name = iButton.name.Replace( "SelectItem_", string.Empty );
		// For example, "SelectItem_3" parses to 3, giving index 2.
		this.m_SelectedIndex = int.Parse( name )-1;
		this.m_SelectedString = this.ListItems[this.SelectedIndex];

		// 選択状態反映
		this.Caption.Text = this.ListItems[this.SelectedIndex];

		// リスト部分非表示
		foreach ( GameObject child in this.mListItems ) {
			child.SetActive( false );
		}

		// Borderのサイズ戻す
		this.spriteBorder.height = ListItem.GetComponent<exSprite>().height;

		this.spriteBorder.Commit();

		// コールバック呼ぶ
		if ( this.m_OnSelectItem != null ) {
			this.m_OnSelectItem( this.m_SelectedIndex, this.m_SelectedString );
		}
	}

	public void SelectStart( EX2D_Button iButton ) {

		// リストが開いてるか
		bool isListActive = this.mListItems[0].activeInHierarchy;

		// 保存してた Index クリア
		this.m_SelectedIndex = -1;
		this.m_SelectedString = null;

		// キャプションにテキストを戻す
		this.Caption.Text = this.mCaption;

		// 表示オンオフ
		if ( isListActive == false ) {
			foreach ( GameObject child in this.mListItems ) {
				child.SetActive( true );
			}
			// One extra row covers the caption, so three items give a border four rows high.
			this.spriteBorder.height = ListItem.GetComponent<exSprite>().height * (this.ListItems.Count+1);
		}
		else {
			foreach ( GameObject child in this.mListItems ) {
				child.SetActive( false );
			}
			this.spriteBorder.height = ListItem.GetComponent<exSprite>().height;
		}

		// 反映
		this.spriteBorder.Commit();

		// コールバック実行
		if ( this.m_OnSelectStart != null && isListActive == false ) {
			this.m_OnSelectStart( this.m_SelectedIndex, this.m_SelectedString );
		}
		// Closing the list without a choice reports -1 and null through the item callback.
		if ( this.m_OnSelectItem != null ) {
			if ( isListActive == true ) {
				this.m_OnSelectItem( this.m_SelectedIndex, this.m_SelectedString );
			}
		}
	}

}
