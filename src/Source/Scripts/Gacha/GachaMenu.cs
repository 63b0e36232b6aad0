/*
 * Builds the scrollable gacha selection screen once at start and then turns row presses into gacha
 * plays. If the bottom menu reports gacha as disabled, it shows an OK dialog that returns to the
 * world scene, and builds nothing. Otherwise it stacks banners, one row per gacha entry, an
 * optional explanation block and the agreement block under swipe_parent. A running height moves
 * each element downward, and rows of the same kind share a menu card that the first such row
 * creates. The total height then sets the swipe bounds. Row presses go through OnPressedList,
 * which blocks further presses until OnPlayComplete either changes scene or reopens the menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ガチャメニュー
/// </summary>
public class GachaMenu : MonoBehaviour
{
	/// <summary>
	/// 状態
	/// </summary>
	enum STATE
	{
		/// <summary>
		/// MAIN is the only state in which OnPressedList accepts a press.
		/// </summary>
		MAIN = 0,
		/// <summary>
		/// PLAY is set as a play starts and is cleared only by a non-positive result in
		/// OnPlayComplete.
		/// </summary>
		PLAY,
	}
	/// <summary>
	/// This field is shared by OnPressedList and OnPlayComplete to keep at most one play running at
	/// a time.
	/// </summary>
	STATE state = STATE.MAIN;

	/// <summary>
	/// ガチャリストオブジェクトのy座標 バナーの場合
	/// </summary>
	float list_default_y = 220;

    /// <summary>
    /// ガチャリストオブジェクトのy座標 仲間の場合
    /// </summary>
    float list_mate_y = 266;

	/// <summary>
	/// ガチャバナー高さ
	/// </summary>
	float list_height_baner = 100;

    /// <summary>
	/// ガチャ仲間高さ
	/// </summary>
	float list_height_mate = 50;
    
    /// <summary>
    /// Height added after a FRIEND_10 row, which is taller than the 50 used for a single friend
    /// row.
    /// </summary>
    float list_height_mate_10 = 80;

	/// <summary>
	/// ガチャ仲間MENU高さ
	/// </summary>
	float list_height_mateMenu = 176;

	/// <summary>
	/// ガチャクリスタル高さ
	/// </summary>
	float list_height_crystalCard_old = 352;

	/// <summary>
	/// ガチャクリスタルMENU高さ
	/// </summary>
	float list_height_crystalMenu = 353;

	/// <summary>
	/// ガチャクリスタル高さ
	/// </summary>
	float list_height_crystal = 104;

	/// <summary>
	/// ガチャ10連高さ
	/// </summary>
	float list_height_card10 = 64;

	/// <summary>
	/// ガチャイベントMENU高さ
	/// </summary>
	float list_height_eventMenu = 491;

	/// <summary>
	/// 同意高さ
	/// </summary>
	float list_height_agreement = 32;

	/// <summary>
	/// ガチャイベントポイントMENU高さ
	/// </summary>
	float list_height_eventPointMenu = 370;

	/// <summary>
	/// ガチャイベントポイント高さ
	/// </summary>
	float list_height_eventPoint10 = 100;

	/// <summary>
	/// スワイプ移動量調整
	/// </summary>
	float swipe_max_y_offset = -400;


	/// <summary>
	/// ガチャリストオブジェクト配列 バナー
	/// </summary>
	GameObject[] gacha_banner_list;
	/// <summary>
	/// Next free slot in gacha_banner_list; after the banner loop it equals the number of banners
	/// placed.
	/// </summary>
	int gacha_banner_list_index = 0;

	/// <summary>
	/// ガチャリストオブジェクト配列
	/// </summary>
	GameObject[] gacha_list;
	/// <summary>
	/// Next free slot in gacha_list, advanced once per row actually created. It also serves as the
	/// index passed to GetGachaDiscountIconTexture, so a discount icon is looked up by the row's
	/// slot rather than by iconIndex.
	/// </summary>
	int gacha_list_index = 0;

	/// <summary>
	/// ガチャ仲間メニューオブジェクト
	/// </summary>
	GameObject m_gachaMateMenu = null;

	/// <summary>
	/// ガチャクリスタルメニューオブジェクト
	/// </summary>
	GameObject m_gachaCrystalMenu = null;

	/// <summary>
	/// ガチャイベントメニューオブジェクト
	/// </summary>
	GameObject m_gachaEventMenu = null;

	/// <summary>
	/// ガチャ説明オブジェクト
	/// </summary>
	GameObject m_gachaExplain = null;

	/// <summary>
	/// ガチャ同意オブジェクト
	/// </summary>
	GameObject m_gachaAgreement = null;

	/// <summary>
	/// ガチャ複数イベントオブジェクトリスト
	/// </summary>
	Dictionary<string, GameObject> m_multiGachaEventMenuList = null;

    /// <summary>
    /// スワイプコントロール親オブジェクト
    /// </summary>
    public GameObject swipe_parent;
    /// <summary>
    /// References to GameManager's banner textures, copied element by element in BuildPage and
    /// handed to Utils.DestroyTexture both on destroy and before each rebuild.
    /// </summary>
    private Texture2D[] gachaBannerDataTexture;

    /// <summary>
    /// Unity calls this when the menu object is destroyed, so the banner textures are passed to
    /// Utils.DestroyTexture together with the menu.
    /// </summary>
    void OnDestroy()
    {
        Utils.DestroyTexture(ref gachaBannerDataTexture);
    }

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
	{
		// Keyed by evGachaMultiInfoId, so the single and 10-pull rows of one event share one menu
		// card. Both MakeMultiGachaLayout and MakeEventPointGachaLayout register their menus here.
		m_multiGachaEventMenuList = new Dictionary<string, GameObject>();
		m_multiGachaEventMenuList.Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// The page is built a single time here; no other path in this class rebuilds it.
		BuildPage();
	}

	/// <summary>
	/// 画面構築
	/// </summary>
	private void BuildPage()
	{
		// ガチャパークが無効であれば初期化
		BottomMenuManager bottomMenuManager = EL_Singleton<BottomMenuManager>.GetInstance();
		// When no BottomMenuManager instance exists, the enable check is skipped and the page is
		// built as usual.
		if(bottomMenuManager != null)
		{
			if (bottomMenuManager.CheckButtonEnableGacha() == false)
			{
				// The dialog is instantiated first so that the DialogManager singleton can be
				// configured. Its close callback moves to the WORLD scene, and the return leaves
				// the menu empty.
				UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_OMIT"));
				EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
				EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
				});
				return;
			}
		}

		
		// ガチャ情報リスト取得
		var gachaBannerDataList = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataList();
		// The texture array is fetched separately from the data list. Its Length sizes the local
		// copy, while the data count sizes the banner objects, and the banner loop reads textures
		// by the banner's index.
		var gachaBannerDataTextureList = EL_Singleton<GameManager>.GetInstance().GetGachaBannerDataTexture();
        // Any textures held from an earlier build are released before the field is replaced.
        Utils.DestroyTexture(ref gachaBannerDataTexture);
        // With a null or empty banner list, neither array is allocated. The banner loop then does
        // nothing: it is skipped for null and runs zero times for an empty list.
        if (gachaBannerDataList != null && gachaBannerDataList.Count > 0)
        {
            gachaBannerDataTexture = new Texture2D[gachaBannerDataTextureList.Length];
            for (int i = 0; i < gachaBannerDataTexture.Length; i++)
            {
                gachaBannerDataTexture[i] = gachaBannerDataTextureList[i];
            }
            gacha_banner_list = new GameObject[gachaBannerDataList.Count];
        }

		// Entry order in this list decides the top-to-bottom order of rows and the order in which
		// icon textures are consumed.
		var gachaDataList = EL_Singleton<GameManager>.GetInstance().GetGachaDataList();
		// One slot is reserved per entry. Entries that create no row, such as tutorial friend
		// entries or unmatched ids, leave their slots null.
		gacha_list = new GameObject[gachaDataList.Count];

		// Downward offset accumulated so far. Each element is placed at a base y minus height, and
		// then height grows by that element's size.
		float height = 0;
		// Position in the GetGachaIconTexture array. It advances only for rows that set an icon,
		// so FRIEND, FRIEND_10 and old-style CRYSTAL rows consume none.
		int iconIndex = 0;

		// In tutorial mode banners and friend rows are hidden, but the friend costs are still
		// recorded with GachaManager.
		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		// Decides, for CRYSTAL entries, between the large standalone old-style card and the shared
		// crystal menu with a compact row.
		bool isEnableCard_10 = checkEnableCard_10(gachaDataList);

		// バナー
		if (isTutorial == false && gachaBannerDataList != null)
		{
			for (int i = 0; i < gachaBannerDataList.Count; i++)
			{
                // For example, with two banners the first sits at y 220 and the second at 120,
                // leaving height at 200 for whatever follows.
                gacha_banner_list[gacha_banner_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_banner"));
				gacha_banner_list[gacha_banner_list_index].transform.parent = swipe_parent.transform;
				gacha_banner_list[gacha_banner_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
				gacha_banner_list[gacha_banner_list_index].GetComponent<GachaList_banner>().Setup(gachaBannerDataTexture[i]);
				++gacha_banner_list_index;

				height += list_height_baner;
			}
		}

		foreach (GachaData gachaData in gachaDataList)
		{
			Consts.GACHA_ID id = (Consts.GACHA_ID)gachaData.id;
			switch (id)
			{
				//-----------------------
				case Consts.GACHA_ID.FRIEND:	// 仲間部
					// The cost is recorded even in tutorial mode, before the tutorial check hides
					// the row.
					EL_Singleton<GachaManager>.GetInstance().SetMateGachaCost(gachaData.costFriendPoint);
					if (isTutorial == false)
					{
						// FRIEND and FRIEND_10 share one mate menu, which whichever entry comes
						// first creates.
						if (m_gachaMateMenu == null)
						{
							m_gachaMateMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_mateCard"));
							m_gachaMateMenu.transform.parent = swipe_parent.transform;
							// The menu card sits 24 units above the current height.
							m_gachaMateMenu.transform.localPosition = new Vector3(0, list_default_y - height - 24, -1);
							m_gachaMateMenu.GetComponent<GachaList_mate>().SetInfo(EL_Singleton<GameManager>.GetInstance().IsGachaFree());
							height += list_height_mateMenu;
						}
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_mate"));
                        gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
                        // Friend rows use the base y of 266 instead of 220. For example, after two
                        // banners (200) and the mate menu (176), height is 376, so the row lands
                        // at 266 − 376 = −110.
                        gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_mate_y - height, -1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
						++gacha_list_index;

						height += list_height_mate;
					}
					break;
                case Consts.GACHA_ID.FRIEND_10:
                    EL_Singleton<GachaManager>.GetInstance().Set10LenMateGachaCost(gachaData.costFriendPoint);
                    if (isTutorial == false)
                    {
						EL_Singleton<GachaManager>.GetInstance().SetEventGachaCost(gachaData.costCrystal);
                        if (m_gachaMateMenu == null)
                        {
                            m_gachaMateMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_mateCard"));
                            m_gachaMateMenu.transform.parent = swipe_parent.transform;
							m_gachaMateMenu.transform.localPosition = new Vector3(0, list_default_y - height - 24, -1);
							m_gachaMateMenu.GetComponent<GachaList_mate>().SetInfo(EL_Singleton<GameManager>.GetInstance().IsGachaFree());
							height += list_height_mateMenu;
                        }
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_mate10Len"));
                        gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
                        // 10-pull friend rows sit a further 20 units lower than single friend
                        // rows.
                        gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_mate_y - height - 20, -1);
                        gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
                        // The shared mate menu is resized whenever a 10-pull friend row exists,
                        // whichever friend entry created it.
                        m_gachaMateMenu.GetComponent<GachaList_mate>().Set10LenSize();
                        ++gacha_list_index;

						height += list_height_mate_10;
                    }
                    break;

				//-----------------------
				case Consts.GACHA_ID.CRYSTAL:	// クリスタル
					EL_Singleton<GachaManager>.GetInstance().SetRareGachaCost(gachaData.costCrystal);
					// When no entry in the list has id 3, a standalone old-style card that is 352
					// tall is used. Otherwise the shared crystal menu (353) is followed by a
					// 104-tall row that also consumes an icon.
					if (isEnableCard_10 == false )
					{
						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystal_OLD"));
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
						++gacha_list_index;

						height += list_height_crystalCard_old;
					}
					else
					{
						if (m_gachaCrystalMenu == null)
						{
							m_gachaCrystalMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystalCard"));
							m_gachaCrystalMenu.transform.parent = swipe_parent.transform;
							m_gachaCrystalMenu.transform.localPosition = new Vector3(0, list_default_y - height, -1);
							m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.CRYSTAL);
							height += list_height_crystalMenu;
						}

						gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystal"));
						gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
						gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
						gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
						// The icon is taken from the shared icon array at iconIndex, so rows that
						// consume icons must appear in the same order as that array.
						gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);
						iconIndex++;
						++gacha_list_index;

						height += list_height_crystal;
					}
					break;

				//-----------------------
				case Consts.GACHA_ID.CARD_10:	// 10連ガチャ
					EL_Singleton<GachaManager>.GetInstance().Set10LenGachaCost(gachaData.costCrystal);
					// CRYSTAL and CARD_10 share m_gachaCrystalMenu, so the first of them to appear
					// places the menu.
					if (m_gachaCrystalMenu == null)
					{
						m_gachaCrystalMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_crystalCard"));
						m_gachaCrystalMenu.transform.parent = swipe_parent.transform;
						m_gachaCrystalMenu.transform.localPosition = new Vector3(0, list_default_y - height, -1);
						m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.CRYSTAL);
						height += list_height_crystalMenu;
					}

					// Only discounted entries set discount info on the crystal menu; its texture
					// is looked up by this row's gacha_list slot.
					if(gachaData.isDiscount == true)
					{
						Texture2D gachaDiscItemtexture = EL_Singleton<GameManager>.GetInstance().GetGachaDiscountIconTexture(gacha_list_index);
						m_gachaCrystalMenu.GetComponent<GachaCardReplace>().Set10RenDiscountInfo(gachaDiscItemtexture, gachaData.isDiscount);
					}
					
					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_10card"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);
					iconIndex++;
					++gacha_list_index;

					height += list_height_card10;
					break;

				//-----------------------
				case Consts.GACHA_ID.EVENT:		// イベント
					EL_Singleton<GachaManager>.GetInstance().SetEventGachaCost(gachaData.costCrystal);
					// EVENT and EVENT_10 share m_gachaEventMenu. Its first creator places it 24
					// units above the current height and adds 491.
					if (m_gachaEventMenu == null)
					{
						m_gachaEventMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventCard"));
						m_gachaEventMenu.transform.parent = swipe_parent.transform;
						m_gachaEventMenu.transform.localPosition = new Vector3(0, list_default_y - height - 24, -1);
						m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.EVENT);
						height += list_height_eventMenu;
					}

					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);
					// The event menu background grows by one tab for each event row, whereas
					// height grows by 104 here and by 64 for EVENT_10 rows.
					m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG(104); // 104は１タブの高さ
					iconIndex++;
					++gacha_list_index;
					
					height += list_height_crystal;
					break;
				
				//-----------------------
				case Consts.GACHA_ID.EVENT_10:	// イベント10連
					EL_Singleton<GachaManager>.GetInstance().SetEvent10LenGachaCost(gachaData.costCrystal);
					if (m_gachaEventMenu == null)
					{
						m_gachaEventMenu = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventCard"));
						m_gachaEventMenu.transform.parent = swipe_parent.transform;
						m_gachaEventMenu.transform.localPosition = new Vector3(0, list_default_y - height - 24, -1);
						m_gachaEventMenu.GetComponent<GachaCardReplace>().Initialize(GachaCardReplace.GachaType.EVENT);
						height += list_height_eventMenu;
					}

					if (gachaData.isDiscount == true)
					{
						Texture2D gachaDiscItemtexture = EL_Singleton<GameManager>.GetInstance().GetGachaDiscountIconTexture(gacha_list_index);
						m_gachaEventMenu.GetComponent<GachaCardReplace>().Set10RenDiscountInfo(gachaDiscItemtexture, gachaData.isDiscount);
					}

					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event10Len"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(gachaData, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);
					m_gachaEventMenu.GetComponent<GachaCardReplace>().AddHeightBG(104); // 104は１タブの高さ
					iconIndex++;
					++gacha_list_index;

					height += list_height_card10;
					break;

				//-----------------------
				default:		// 多言語, ポイント
					{
						// Ids that the multi-event check accepts go to the multi layout first.
						// Only the rest in 200–299 get the point layout, and any other id creates
						// no row and leaves height and iconIndex unchanged.
						int gachaId = gachaData.id;
						// 多言語
						if (EL_Singleton<GachaManager>.GetInstance().CheckMultiEventGacha(gachaId))
						{
							// height and iconIndex are passed by ref so that the helper's
							// placements continue the same running stack and icon sequence.
							MakeMultiGachaLayout(gachaData, ref height, ref iconIndex);
						}
						else if ( 200 <= gachaId && gachaId <= 299 )	// ポイントイベント
						{
							MakeEventPointGachaLayout( gachaData, ref height, ref iconIndex );
						}
					}
					break;
			}
		}


		// 説明
		{
			// When explanation data exists, a 32-unit gap is added before the block, and Setup's
			// return value adds the block's own height. Without the component, only the gap
			// counts.
			GachaExplainData explainData = EL_Singleton<GameManager>.GetInstance().GetGachaExplainData();
			if (explainData != null)
			{
				height += 32;
				m_gachaExplain = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_explain"));
				m_gachaExplain.transform.parent = swipe_parent.transform;
				m_gachaExplain.transform.localPosition = new Vector3(0, list_default_y - height, -1);

				GachaList_explain explainComponent = m_gachaExplain.GetComponent<GachaList_explain>();
				if (explainComponent != null)
				{
					height += explainComponent.Setup(explainData);
				}
			}
		}

		// 同意
		height += 32;
		// The agreement block is always created. Probability info is shown only when GameManager
		// provides it and the component is present.
		m_gachaAgreement = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_agreement"));
		m_gachaAgreement.transform.parent = swipe_parent.transform;
		m_gachaAgreement.transform.localPosition = new Vector3(0, list_default_y - height, -1);
		{
			GachaProbInfo info = EL_Singleton<GameManager>.GetInstance().GetGachaProbInfo();
			if (info != null)
			{
				GachaList_agreement agreeComponent = m_gachaAgreement.GetComponent<GachaList_agreement>();
				if (agreeComponent != null)
				{
					agreeComponent.ActivateProbability(info);
				}
			}
		}
		// The agreement's own 32-unit height is added after placement, so it counts toward the
		// swipe range.
		height += list_height_agreement;


		// スワイプ範囲調整
		{
			// スワイプ範囲調整
			EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
			swipeInfo.target = swipe_parent;
			// The bounds come from height − 400. For example, a height of 1500 gives max 1100 and
			// min 0, while a height of 300 gives max 0 and min −100, so short pages can still move
			// 100 units.
			swipeInfo.pos_max = new Vector2(0, Mathf.Max(0, height + swipe_max_y_offset));
			swipeInfo.pos_min = new Vector2(0, Mathf.Min(0, height + swipe_max_y_offset));

			EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);

			// ストーン
			if (EL_Singleton<GameManager>.GetInstance().GachaOnShop == true)
			{
				EL_Singleton<GameManager>.GetInstance().GachaOnShop = false;
				Utils.OpenShop(new Vector3(0.0f, 0.0f, -450.0f), null, null);
			}
		}
    }

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// 10連が出来るカードが一つでもあるならtrue
	/// </summary>
	/// <returns></returns>
	private bool checkEnableCard_10(ArrayList gachaList)
	{
		// Each ArrayList element is cast to GachaData. The scan stops at the first id of 3, and an
		// empty list returns false.
		foreach (GachaData data in gachaList)
		{
			if (data.id == 3) return true;
		}

		return false;
	}

	/// <summary>
	/// ガチャリストオブジェクトが押された
	/// </summary>
	void OnPressedList(Consts.GACHA_ID id, string subId)
	{
		// A press is ignored while a play is running or while GachaManager disallows presses.
		if (state != STATE.MAIN || EL_Singleton<GachaManager>.GetInstance().canPressButton != true)
		{
			return;
		}
		// The state is set before Play is called, so any press that arrives during the play is
		// rejected.
		state = STATE.PLAY;

		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();
		// The free flag and tutorial flag are read at press time, and the subId from the row is
		// forwarded to Play together with the completion callback.
		EL_Singleton<GachaManager>.GetInstance().Play(id, subId, EL_Singleton<GameManager>.GetInstance().IsGachaFree(), isTutorial, OnPlayComplete);
	}

	/// <summary>
	/// ガチャプレイ完了
	/// </summary>
	void OnPlayComplete(int result)
	{
        // A positive result moves to the EVENT scene and leaves the state at PLAY. Zero or a
        // negative value returns to MAIN, so the rows accept presses again.
        if (result > 0)
        {
            EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
        }
		else
		{
			state = STATE.MAIN;
		}
	}

	//-------------------------------------------------
	/// <summary>
	/// 多言語対応
	/// </summary>
	/// <param name="gachaData">Gacha data.</param>
	/// <param name="height">Height.</param>
	/// <param name="iconIndex">Icon index.</param>
	private void MakeMultiGachaLayout(GachaData data, ref float height, ref int iconIndex)
	{
		// The display data and the menu dictionary are both keyed by evGachaMultiInfoId.
		int id = data.id;
		int num = data.num;
		string evGachaMultiInfoId = data.evGachaMultiInfoId;

		GachaEventDisplayData dispData = EL_Singleton<GameManager>.GetInstance().SearchMultiEventGachaDisplayData(evGachaMultiInfoId);
		// Every early return leaves height, iconIndex and gacha_list_index unchanged, so the
		// entry's reserved slot stays null and no icon is consumed.
		if(dispData == null)
		{
			return;
		}

		// 多言語対応ガチャか
		if (EL_Singleton<GachaManager>.GetInstance().CheckMultiEventGacha(id) == false)
		{
			return;
		}
		
		// Only pull counts of 1 and 10 create anything; any other num silently creates no row.
		switch(num)
		{
			case 1:
			case 10:		// １連：通常1枚|10連：通常9枚と天井1枚
				// リソースチェック
				Texture2D[] texList = dispData.cardTextureList;
				// A missing or empty card texture list, or a missing ribbon texture, aborts the
				// layout for this entry.
				if (texList == null || texList.Length <= 0)
				{
					return;
				}

				if (dispData.ribbonTexture == null)
				{
					return;
				}


				// MENU
				GameObject menuPrefab = null;
				// Reusing the registered menu means only the first row of an id creates and places
				// it, so later rows with that id stack under it.
				if (m_multiGachaEventMenuList.ContainsKey(evGachaMultiInfoId) == true)
				{
					menuPrefab = m_multiGachaEventMenuList[evGachaMultiInfoId];
				}

				if (menuPrefab == null)
				{
					menuPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventCard"));
					menuPrefab.transform.parent = swipe_parent.transform;
					menuPrefab.transform.localPosition = new Vector3(0, list_default_y - height - 24, -1);
					// The menu and its rows get a "Multi_" prefix on their object names.
					menuPrefab.name = "Multi_" + menuPrefab.name;

					GachaCardReplace gachaCardReplace = menuPrefab.GetComponent<GachaCardReplace>();
					gachaCardReplace.Initialize(GachaCardReplace.GachaType.MULTI_EVENT, evGachaMultiInfoId);
					// The menu's 491 height is added before the row is placed, so the first row
					// sits directly beneath it.
					height += list_height_eventMenu;

					// 管理リストに登録
					m_multiGachaEventMenuList.Add(evGachaMultiInfoId, menuPrefab);
				}
                
				// 1連or10連
				float addHeight = 0;
				if (data.num == 1)
				{
					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].name = "Multi_" + gacha_list[gacha_list_index].name;
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);

					// MENU背景をタブの高さ分増やす
					menuPrefab.GetComponent<GachaCardReplace>().AddHeightBG(104);

					// A single-pull row advances height by 104, matching the 104 added to the menu
					// background.
					addHeight = list_height_crystal;
				}
				else
				{
					// 割引対応
					if (data.isDiscount == true)
					{
						Texture2D gachaDiscItemtexture = EL_Singleton<GameManager>.GetInstance().GetGachaDiscountIconTexture(gacha_list_index);
						menuPrefab.GetComponent<GachaCardReplace>().Set10RenDiscountInfo(gachaDiscItemtexture, data.isDiscount);
					}

					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_event10Len"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].name = "Multi_" + gacha_list[gacha_list_index].name;
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);

					// MENU背景をタブの高さ分増やす
					menuPrefab.GetComponent<GachaCardReplace>().AddHeightBG(104);

					// A 10-pull row advances height by 64 although the background still grows by
					// 104.
					addHeight = list_height_card10;
				}

				// 画像シートの次を指示
				iconIndex++;

				++gacha_list_index;

				height += addHeight;
				break;
		}
	}

	//-------------------------------------------------
	/// <summary>
	/// ポイント制対応
	/// </summary>
	/// <param name="gachaData">Gacha data.</param>
	/// <param name="height">Height.</param>
	/// <param name="iconIndex">Icon index.</param>
	private void MakeEventPointGachaLayout( GachaData data, ref float height, ref int iconIndex )
	{
		// Follows the same pattern as MakeMultiGachaLayout but uses point-card prefabs, and it
		// also requires the user's gacha status for this id.
		int id = data.id;
		int num = data.num;
		string evGachaMultiInfoId = data.evGachaMultiInfoId;

		GachaEventDisplayData dispData = EL_Singleton<GameManager>.GetInstance().SearchMultiEventGachaDisplayData(evGachaMultiInfoId);
		// The status is looked up before the display-data check. It only matters for 1 and 10
		// pulls, where a null status aborts.
		GachaUserStatus userStatusData = EL_Singleton<GameManager>.GetInstance().SearchGachaUserStatusData(evGachaMultiInfoId);
		if(dispData == null)
		{
			return;
		}

		// ポイントガチャか
		if( id < 200 || id > 299 )
		{
			return;
		}
		
		switch(num)
		{
			case 1:
			case 10:		// １連：通常1枚|10連：通常9枚と天井1枚
				// リソースチェック
				if (dispData.ribbonTexture == null)
				{
					return;
				}

				if (userStatusData == null)
				{
					return;
				}


				// MENU
				GameObject menuPrefab = null;
				if (m_multiGachaEventMenuList.ContainsKey(evGachaMultiInfoId) == true)
				{
					menuPrefab = m_multiGachaEventMenuList[evGachaMultiInfoId];
				}

				if (menuPrefab == null)
				{
					menuPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventPointCard"));
					menuPrefab.transform.parent = swipe_parent.transform;
					// The point menu card sits 102 units above the current height, whereas event
					// menus sit 24 units above.
					menuPrefab.transform.localPosition = new Vector3(0, list_default_y - height - 102, -1);

					GachaList_eventPointCard gachaCardReplace = menuPrefab.GetComponent<GachaList_eventPointCard>();
					gachaCardReplace.Initialize(dispData, userStatusData);
					// The point menu adds 370 to height, smaller than the 491 of an event menu.
					height += list_height_eventPointMenu;

					// 管理リストに登録
					m_multiGachaEventMenuList.Add(evGachaMultiInfoId, menuPrefab);
                }

				// 1連or10連
				float addHeight = 0;
				if (data.num == 1)
				{
					gacha_list[gacha_list_index] = (GameObject)Instantiate(Resources.Load("Prefabs/Gacha/GachaList_eventPoint"));
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);

					// MENU背景をタブの高さ分増やす
					menuPrefab.GetComponent<GachaList_eventPointCard>().AddHeightBG(104);

					// A single point row adds 104, the same as the tab height added to the menu
					// background.
					addHeight = list_height_crystal;
				}
				else
				{
					gacha_list[ gacha_list_index ] = ( GameObject )Instantiate( Resources.Load("Prefabs/Gacha/GachaList_eventPoint10Len") );
					gacha_list[gacha_list_index].transform.parent = swipe_parent.transform;
					gacha_list[gacha_list_index].transform.localPosition = new Vector3(0, list_default_y - height, -1);
					gacha_list[gacha_list_index].GetComponent<GachaList>().SetInfo(data, OnPressedList);
					gacha_list[gacha_list_index].GetComponent<GachaList_Icon>().SetIconTexture(EL_Singleton<GameManager>.GetInstance().GetGachaIconTexture()[iconIndex]);

					// MENU背景をタブの高さ分増やす
					menuPrefab.GetComponent<GachaList_eventPointCard>().AddHeightBG(104);

					// A 10-pull point row adds 100, while the menu background still grows by 104.
					addHeight = list_height_eventPoint10;
				}

				// 画像シートの次を指示
				iconIndex++;

				// The slot index advances only after a row is actually placed, keeping gacha_list
				// and the discount-icon index in step.
				++gacha_list_index;

				height += addHeight;
				break;
		}
	}
}
