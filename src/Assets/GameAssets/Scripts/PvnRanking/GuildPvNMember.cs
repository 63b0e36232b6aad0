/*
 * Builds the PvN member list when the scene starts: the player's own row first, then one row per
 * matched user from GameManager. Each row is a FriendList prefab that slides from x
 * dbg_list_default_pos to x 0 with a staggered delay. A running height total sets both the row
 * positions and the swipe range. Rows are made non-interactive, and on one tutorial step a pointer
 * finger is attached to obj_button. OnPressedNext leaves for the quest scene.
 */
using System.Collections;
using UnityEngine;

public class GuildPvNMember : MonoBehaviour
{
    // ======================================
    // private menber variables.

    [SerializeField] private GameObject obj_button;
    /// <summary>
    /// Tutorial pointer created in Start; any earlier one is destroyed before a new one is made.
    /// </summary>
    private GameObject finger;

    #region DEBUG PARAMS
    // demo params.
    public GameObject scroll_parent;
    public float dbg_list_time = 0.5f;
    public float dbg_list_delay = 0.1f;
    public float dbg_list_delay_offset = 0.5f;
    public float dbg_list_default_pos = 600;
    public float dbg_bg_delay = 1.5f;
    public float dbg_bg_speed = 100.0f;
    public float list_default_y = 150;
    public float list_line_height = 5;
    /// <summary>
    /// Added to the total list height to give the swipe limit.
    /// </summary>
    public float swipe_max_y_offset = -400;

    // リスト関係
    public float tounament_teamname_height = 25f;       // トーナメント時にチーム名がある場合の追加高さ
    #endregion
    private static string PATH_PREFAB_PVN_LIST_WITH_TEAMNAME = "Prefabs/Friend/FriendListWithTeamName";

    // ======================================
    // MonoBihavior method.

    // Use this for initialization
    void Start()
    {
        
        ArrayList pvn_member_data = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
        Texture2D[] pvn_member_texture = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserTexture();
        // 表示数
        int list_count = pvn_member_data.Count + 1;		
		
		float totalListHeight = 0f;
		// Set on the self row when the player's event team has a name. From then on, every later
		// row also gets tounament_teamname_height added, whether or not that user has a team name.
		bool isShowTeamName = false;	// トーナメント表示時のみ
        
        for (int i=0; i<list_count;++i )
        {
            // プレハブを読み込む
            var prefab= (GameObject)Resources.Load(PATH_PREFAB_PVN_LIST_WITH_TEAMNAME);
            GameObject list_object = ((GameObject)GameObject.Instantiate(prefab));
            FriendList list = list_object.GetComponent<FriendList>();
            list_object.transform.parent = scroll_parent.transform;
            // Each row sits below the heights of all earlier rows. Example: with list_default_y
            // 150, a row height of 100 and a line height of 5, row 0 is at y 150 and row 1 at y
            // 45.
            list_object.transform.localPosition = new Vector3(
                dbg_list_default_pos,
                list_default_y - totalListHeight,
                -1);
            // Scale is one, or 0.97 on 16:9 Android screens. The slide delay grows with the index,
            // so with the defaults row 0 starts at 0.5 s and row 3 at 0.8 s.
            list_object.transform.localScale = Vector3.one;
            if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
            {
                list_object.transform.localScale = new Vector3(0.97f, 0.97f, 1f);
            }

            // スライドイン
            iTween.MoveTo(
                list_object, iTween.Hash(
                "x", 0,
                "islocal", true,
                "time", dbg_list_time,
                "delay", dbg_list_delay * i + dbg_list_delay_offset,
                "easetype", iTween.EaseType.easeOutQuart
              )
            );

            // Height is added after this row is placed, so it only shifts the rows that follow.
            totalListHeight += list.GetHeight();
            totalListHeight += list_line_height;

			// On the self row this flag is still false here, so that row gets its team-name height
			// in the self branch instead.
			if( isShowTeamName ){
				// トーナメント表示時はチーム名の高さを足す
				totalListHeight += tounament_teamname_height;

			}

			// --------------
			// リストの各値を確定させる

			FriendData friend_data = new FriendData();

			Texture2D tex = null;

			// 先頭は自分、それ以外は他の人
			bool self_data = (i == 0);

			if( self_data ){
                PvnOlyEvData pklmEvData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
                if (pklmEvData != null && !string.IsNullOrEmpty(pklmEvData.teamInfo.name))
                {
                    isShowTeamName = true;
                    friend_data.teamName = pklmEvData.teamInfo.name;
                    totalListHeight += tounament_teamname_height;
                }

				// 自分だった場合
				friend_data.name = EL_Singleton<PlayersStatus>.GetInstance().UserName;
				friend_data.level = EL_Singleton<PlayersStatus>.GetInstance().Level;
				friend_data.appealComment = EL_Singleton<PlayersStatus>.GetInstance().Comment;
				friend_data.leaderCardAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().attr;
				friend_data.leaderCardSubAttr = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().GetSubAttribute();
				friend_data.leaderCardRarity = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().rarity;

				tex = EL_Singleton<GameManager>.GetInstance().GetLeaderUserDeckData().smallTexture;

			} else {
				// 自分以外だった場合!!
				PvnMatchUserData match_user_data = (PvnMatchUserData)pvn_member_data[i-1];

				// Other users are read at i-1 because row 0 is the player. The same offset picks
				// their texture, so the data list and the texture array are paired by position.
				if (match_user_data.evTeamInfo != null && !string.IsNullOrEmpty(match_user_data.evTeamInfo.name))
				{
					friend_data.teamName = match_user_data.evTeamInfo.name;
				}

				friend_data.name = match_user_data.name;
				friend_data.level = match_user_data.lv;
				friend_data.appealComment = match_user_data.comment;
				friend_data.leaderCardAttr = match_user_data.leaderCard.attr;
				friend_data.leaderCardSubAttr = match_user_data.leaderCard.GetSubAttribute();
				friend_data.leaderCardRarity = match_user_data.leaderCard.rarity;
					
				// 小サイズ
				tex = pvn_member_texture[i-1];

				
			}
			// セットアップ
			list.Setup( friend_data, tex, false, false, self_data);

			// タッチ無効
			list.SetButtonType( FriendList.BUTTON_TYPE.NONE, FriendList.BUTTON_STATE.NONE);
			list.SetOnPressedBGDelegate(null);

        }

        // スワイプ制御
        EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
        swipeInfo.target = scroll_parent;
		// The scroll limit is the total height plus swipe_max_y_offset, clamped at 0. With the
		// default -400, a total of 600 allows 200 of scrolling and a total of 300 allows none.
		swipeInfo.pos_max = new Vector2(0.0f, System.Math.Max(0f,totalListHeight+swipe_max_y_offset));
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);

		// チュートリアル表示
		Consts.TUTORIAL_ID tutorial_id = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();

		//まだチュートリアル終わってない
		if(tutorial_id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR)
		{

            GameObject.Destroy(finger);
            finger = ((GameObject)GameObject.Instantiate(
                Resources.Load("Prefabs/Tutorial/Finger")));
			finger.transform.parent = this.obj_button.transform;
			finger.transform.localPosition = new Vector3(0.0f,0.0f, -100.0f);
			finger.GetComponent<Finger>().Setup(Finger.TYPE.UP, true);

		}
    }

    /// <summary>
    /// Stores stage id 999 and clears the last PvN rank in the singletons before asking for the
    /// QUEST scene, so both values are set when the scene change begins.
    /// </summary>
    private void OnPressedNext(EX2D_Button button)
    {
        EL_Singleton<PlayersStatus>.GetInstance().SetStageId( 999 );
        EL_Singleton<GameManager>.GetInstance().SetPvnLastRank(null);
        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.QUEST);

    }
}
