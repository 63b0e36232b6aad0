/*
 * Finds the scroll list, list cell, banner title, comment and scroll collision objects under the
 * root object, and on 16:10 Android screens moves or resizes some of them to fit a shorter layout.
 * Parse runs the base Parse first, which calls this class's ParseUIObject, then fills the banner
 * buttons from the festival data held by AwardResourceDataManager. ParseUIObject returns false at
 * the first required object it cannot find, and any fields it set before that point keep their
 * values.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 進化フェスターキケン
public class EvolFestivalListWindow : EvolFestivalWindowBase
{
	#region ▽ Const

	/// <summary>
	/// These layout values are applied only on 16:10 screens: the y position of PivotBottomRight,
	/// the height of the BG_LEFT and BG_RIGHT borders, and the y position of the banner's bottom
	/// border root.
	/// </summary>
	private readonly float POSY_SHORT_PIVOT_BOTTOM_RIGHT = -249.0f;
	private readonly float HEIGHT_SHORT_BG = 565.0f;
	private readonly float POSY_SHORT_BORDER_BOTTOM = -566.0f;

	#endregion ▲ Const

	#region ▽ Declaration

	private GameObject m_scrollListRootObj;
	private GameObject m_swipeRoot;
	private GameObject m_cellObj;
	private List<GameObject> m_listButtons;
	private GameObject m_titleImageObj;
	private GameObject m_commentRootObj;
	private GameObject m_selectionPartsRootObj;
	private GameObject m_groupPartsRootObj;
	private GameObject m_scrollCollisionObj;
	private GameObject m_cellBgFrameObj;

	// スクロールリスト親オブジェクト
	public GameObject ScrollListRootObj{ get{ return m_scrollListRootObj; } }

	// スワイプ親オブジェクト
	public GameObject SwipeRoot{ get{ return m_swipeRoot; } }

	// リスト1項目分
	public GameObject CellObj{ get{ return m_cellObj; } }

	// リスト状のバナーボタン一覧
	public List<GameObject> ListButtons{ get{ return m_listButtons; } }

	// リストのタイトル画像
	public GameObject TitleImageObj{ get{ return m_titleImageObj; } }

	// タイトル下の説明文
	public GameObject CommentRootObj{ get{ return m_commentRootObj; } }

	// 進化キャラ１選択・２選択ボタン
	public GameObject SelectionPartsRootObj{ get{ return m_selectionPartsRootObj; } }

	// 属性選択
	public GameObject GroupPartsRootObj{ get{ return m_groupPartsRootObj; } }

	// スクロールバー判定
	public GameObject ScrollCollisionObj{ get{ return m_scrollCollisionObj; } }

	// 枠背景
	public GameObject CellBgFrameObj{ get{ return m_cellBgFrameObj; } }

	/// <summary>
	/// Children are matched with Contains, so a suffixed name such as UI_LIST_01 also matches.
	/// </summary>
	private static readonly string LAYER_NAME_CUSTOM_UI = "CustomUI";
	private static readonly string NAME_LIST = "UI_LIST";
	private static readonly string NAME_SCROLL_VIEW = "ScrollView";
	private static readonly string NAME_SCROLL_LIST = "ScrollList";
	private static readonly string NAME_SCROLL_SWIPE_ROOT = "SwipeRoot";
	private static readonly string NAME_SCROLL_ITEM_BASE = "ListItemBase";
	private static readonly string NAME_TOP_BANNER = "UI_TOP_BANNER";
	private static readonly string NAME_TOP_BANNER_TITLE = "TITLE";
	private static readonly string NAME_TOP_COMMENT = "UI_TOP_COMMENT";
	private static readonly string NAME_PIVOT_BOTTOM_RIGHT = "PivotBottomRight";
	private static readonly string NAME_BG = "UI_BG";
	private static readonly string NAME_BG_LEFT = "BG_LEFT";
	private static readonly string NAME_BG_RIGHT = "BG_RIGHT";
	private static readonly string NAME_TOP_BORDER_BOTTOM_ROOT = "BORDER_ROOT_BOTTOM";
	private static readonly string NAME_COLLISION_TOUCH = "TouchCollision";
	private static readonly string NAME_COLLISION = "Collision";
	private static readonly string NAME_BG_FRAME = "Bg_frame";
	private static readonly string NAME_ROOT_SELECTION_PARTS = "SelectionParts";
	private static readonly string NAME_ROOT_GROUP_PARTS = "GroupParts";

	#endregion ▲ Declaration

	#region ▽ Function

	/// <summary>
	/// The list buttons are set up only after the whole base parse succeeds, including the back
	/// button and the top info.
	/// </summary>
	public override bool Parse()
	{
		if (!base.Parse())
		{
			return false;
		}

		SetupListButtons();

		return true;
	}

	protected override bool ParseUIObject()
	{
		// The base call sets TopInfoObjRoot before any child below is examined.
		if (!base.ParseUIObject())
		{
			return false;
		}

		bool isShort = false;
		if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AS_16_10)
		{
			isShort = true;
		}

		// The branches are tested in order: list, then background (short screens only), then
		// banner, then comment. A child whose name matches several branches takes only the first.
		// If several children match one branch, the last one wins.
		foreach (Transform child in m_rootObject.transform)
		{
			if (child.name.Contains(NAME_LIST))
			{
				GameObject listObj = child.gameObject;
				// ScrollView is required. ScrollList is optional: when it is missing, the cell
				// fields stay unset, but the touch collision must still be found.
				Transform scrollView = listObj.transform.Find(NAME_SCROLL_VIEW);
				if (scrollView == null)
				{
					return false;
				}

				Transform scrollList = scrollView.Find(NAME_SCROLL_LIST);
				if (scrollList != null)
				{
					m_scrollListRootObj = scrollList.gameObject;

					// The CustomUI layer is set before the child lookups, so it covers the whole
					// scroll list subtree.
					Utils.SetLayerChildren(m_scrollListRootObj, LAYER_NAME_CUSTOM_UI);

					Transform swipeRoot = scrollList.Find(NAME_SCROLL_SWIPE_ROOT);
					if (swipeRoot == null)
					{
						return false;
					}
					m_swipeRoot = swipeRoot.gameObject;

					Transform listItem = swipeRoot.Find(NAME_SCROLL_ITEM_BASE);
					if (listItem == null)
					{
						return false;
					}
					m_cellObj = listItem.gameObject;

					Transform selectionParts = listItem.Find(NAME_ROOT_SELECTION_PARTS);
					Transform groupParts	 = listItem.Find(NAME_ROOT_GROUP_PARTS);
					// Both part roots inside the list item are required. The background frame
					// below is optional.
					if (selectionParts == null || groupParts == null)
					{
						return false;
					}

					m_selectionPartsRootObj = selectionParts.gameObject;
					m_groupPartsRootObj     = groupParts.gameObject;

					Transform bgFrame = listItem.Find(NAME_BG_FRAME);
					if (bgFrame != null)
					{
						m_cellBgFrameObj = bgFrame.gameObject;
					}
				}
					
				// The collision is looked up under ScrollView, not under ScrollList, so it is
				// required whether or not ScrollList exists.
				Transform collisionTouch = scrollView.Find(NAME_COLLISION_TOUCH);
				if (collisionTouch == null)
				{
					return false;
				}

				Transform collision = collisionTouch.Find(NAME_COLLISION);
				if (collision == null)
				{
					return false;
				}

				m_scrollCollisionObj = collision.gameObject;

				if (isShort)
				{
					Transform pivotBottomRight = scrollView.Find(NAME_PIVOT_BOTTOM_RIGHT);
					if (pivotBottomRight != null)
					{
						// 短い画面用の調整を行う.
						Vector3 pivotBottomRightPos = pivotBottomRight.localPosition;
						pivotBottomRightPos.y = POSY_SHORT_PIVOT_BOTTOM_RIGHT;
						pivotBottomRight.localPosition = pivotBottomRightPos;
					}
				}
			}
			else if (isShort && child.name.Contains(NAME_BG))
			{
				GameObject bgObj = child.gameObject;
				// Only children named BG_LEFT or BG_RIGHT that carry an exSpriteBorder get the
				// short height. Other children are left as they are.
				foreach (Transform bg in bgObj.transform)
				{
					exSpriteBorder spriteBorder = null;
					if (bg.name.Contains(NAME_BG_LEFT) || bg.name.Contains(NAME_BG_RIGHT))
					{
						spriteBorder = bg.gameObject.GetComponent<exSpriteBorder>();
					}
					
					if (spriteBorder != null)
					{
						// 短い画面用の調整を行う.
						spriteBorder.height = HEIGHT_SHORT_BG;
					}
				}
			}
			else if (child.name.Contains(NAME_TOP_BANNER))
			{
				// タイトル画像
				Transform title = child.Find(NAME_TOP_BANNER_TITLE);
				// A banner without a TITLE child fails the whole parse.
				if (title == null)
				{
					return false;
				}
				m_titleImageObj = title.gameObject;

				if (isShort)
				{
					Transform bottomRoot = child.Find(NAME_TOP_BORDER_BOTTOM_ROOT);
					if (bottomRoot != null)
					{
						GameObject bottomRootObj = bottomRoot.gameObject;
						if (bottomRootObj != null)
						{
							Vector3 bottomRootObjPos = bottomRootObj.transform.localPosition;
							bottomRootObjPos.y = POSY_SHORT_BORDER_BOTTOM;
							bottomRootObj.transform.localPosition = bottomRootObjPos;
						}
					}
				}
			}
			else if (child.name.Contains(NAME_TOP_COMMENT))
			{
				// 下部の説明文
				m_commentRootObj = child.gameObject;
			}
		}

		return true;
	}

	/// <summary>
	/// Maps button i to data entry i. For example, with 5 buttons and 3 entries, buttons 0 to 2 are
	/// shown when their textures load, and buttons 3 and 4 are hidden.
	/// </summary>
	private void SetupListButtons()
	{
		// On an early return, every button keeps its current active state.
		if (ListButtons == null ||
			ListButtons.Count <= 0 ||
			!EL_Singleton<AwardResourceDataManager>.IsValid())
		{
			return;
		}

		// バナーに使用する情報一覧.
		List<EvolFestivalData> listData = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
		if (listData == null ||
			listData.Count <= 0)
		{
			return;
		}

		for (int i = 0; i < ListButtons.Count; ++i)
		{
			GameObject obj = ListButtons[i];

			// index がデータ数を超える場合は非表示.
			if (i < listData.Count)
			{
				obj.SetActive(true);
				EvolFestivalData data = listData[i];

				// テクスチャがあればセットする.
				Texture2D tex = EL_Singleton<AwardResourceDataManager>.I.GetTexture(data.imgPath);
				// A button whose texture cannot be loaded is hidden instead of being shown without
				// an image.
				if (tex != null)
				{
					obj.renderer.material.mainTexture = tex;
				}
				else
				{
					obj.SetActive(false);
				}
			}
			else
			{
				obj.SetActive(false);
			}
		}
	}

	#endregion ▲ Function
}
