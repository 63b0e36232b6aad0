/*
 * Fills one row of a PvN ranking list from a player's profile and score: name, level, optional
 * team name, turn count or time difference, clear time, and previous rank with an up, down or same
 * marker. It also fills a leader card icon, a medal sprite or numeric rank, and a highlighted
 * background for the local player. Setup routes to the turn layout and SetupTimeAttack to the
 * time-attack layout, and both run the same rank and icon steps. Ranks are zero-based and shown
 * plus one. The card icon is built from a prefab on the first setup and reused afterwards.
 */
using UnityEngine;

public class GuildPvNList : MonoBehaviour {

	// EX2D Sprite
	[SerializeField] exSprite obj_BG;
	[SerializeField] exSprite obj_rank;
	[SerializeField] exSprite obj_rank_frame;
	[SerializeField] exSprite obj_rank_change;

	// common card icon prefab
	[SerializeField] GameObject obj_icon;


	// 名前
	[SerializeField] SysFontText text_name;
	// レベル
	[SerializeField] SysFontText text_lv;
	// 現在のスコア
	[SerializeField] SysFontText text_turn_title;
	[SerializeField] SysFontText text_turn;
	// 現在のスコア
	[SerializeField] SysFontText text_time_title;
	[SerializeField] SysFontText text_time;
	// スコア詳細
	[SerializeField] SysFontText text_before;

	// チーム名
	[SerializeField] SysFontText text_team_name;

	// 4位以下テキスト
	[SerializeField] exSpriteFont text_rank_other;

    [SerializeField] GameObject obj_tounament_teamname;
    [SerializeField] SysFontText obj_tounament_teamname_text;

	/// <summary>
	/// Created on the first setup call and kept, so later setups on the same row reuse one icon
	/// instead of adding another under obj_icon.
	/// </summary>
	private CardIconBase m_CharaIcon;


	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup(FriendData friend_data, Texture2D texture, PvnResult.PvnScore score_data, PvnResult.TYPE type, bool is_myself)
	{
		SetupTurnMode (friend_data, texture, score_data, type, is_myself);
	}
	
	/// <summary>
	/// セットアップ(自己ベスト版)
	/// </summary>
	public void SetupTimeAttack(FriendData friend_data, Texture2D texture, PvnResult.PvnScore score_data, PvnResult.TYPE type, bool is_myself, float diffTime)
	{
		SetupTimeMode (friend_data, texture, score_data, type, is_myself, diffTime);
	}

	// 高さ取得
	public static float GetHeight()
	{
		// Constant row height of 100, whatever the row contains.
		return 100.0f;
	}

	void SetupTurnMode(FriendData friend_data, Texture2D texture, PvnResult.PvnScore score_data, PvnResult.TYPE type, bool is_myself)
	{
		int index;

		// 名前
		text_name.Text = friend_data.name;

		// レベル
		text_lv.Text = "Lv." + friend_data.level;

		// ターン数
		text_turn.Text = score_data.turn.ToString();

        // Both tournament team-name references may be left unassigned; if either is missing, this
        // step is skipped.
        if (obj_tounament_teamname != null && obj_tounament_teamname_text != null) {
            if (!string.IsNullOrEmpty(friend_data.teamName)) {
                obj_tounament_teamname.SetActive(true);
                obj_tounament_teamname_text.Text = friend_data.teamName;
            }
            else {
                obj_tounament_teamname.SetActive(false);
            }
        }

		text_team_name.Text = string.Empty;

		// クリアタイム
		string time = string.Format("{0:f2}", score_data.time).Replace(".00", string.Empty);
		// PVN_SEC is a localized format string that receives the time text as its first argument.
		text_time.Text = string.Format(GameString.GetString("PVN_SEC"), time);

		// A negative rank_last means there is no previous ranking to compare with.
		if (score_data.rank_last >= 0){
			// 1つ前が存在する
			// 前
			text_before.Text = string.Format(GameString.GetString ("PVN_ORDER"),(score_data.rank_last+1));
	
			// 変動
			string rank_icon;
			// A smaller rank number is better, so last 4 and now 2 selects rankUP.
			if( score_data.rank_now < score_data.rank_last ){
				rank_icon = "rankUP";
			} else if( score_data.rank_now > score_data.rank_last ){
				rank_icon = "rankDOWN";
			} else {
				rank_icon = "rankNoCHANGE";
			}
			index = obj_rank_change.atlas.GetIndexByName(rank_icon);
			obj_rank_change.SetSprite(obj_rank_change.atlas, index, false);
			obj_rank_change.Commit();
		} else {
			// 1つ前が存在しない
			// 前
			text_before.Text = "-";
			// 表示しない
			obj_rank_change.gameObject.SetActive(false);
		}

		// マスクアイコン
		if( m_CharaIcon == null ){
			
			m_CharaIcon = ((GameObject)GameObject.Instantiate(
				Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			
			// Parenting under obj_icon with a zero local position places the icon at that slot's
			// origin.
			m_CharaIcon.transform.parent = obj_icon.transform;
			m_CharaIcon.transform.localPosition = new Vector3 (0f, 0f, 0f);

		}

		SetupInfo setup_info = new SetupInfo ();
		setup_info.elem = friend_data.leaderCardAttr;
		setup_info.subElem = friend_data.leaderCardSubAttr;
		setup_info.rarity = friend_data.leaderCardRarity;
		// Passes the leader card's element, sub-element and rarity with the given texture, and no
		// option parameters.
		m_CharaIcon.SetupCardIconParam (setup_info,texture,(CardIconBase.OptionParam)null);
		
		// ランキングアイコン
		if (score_data.rank_now < 3) {
			// BGアイコン
			index = obj_rank.atlas.GetIndexByName("tournament_ranking" + (score_data.rank_now+1) );
			// rank_now 0 to 2 selects tournament_ranking1 to 3; for example, rank_now 1 uses
			// tournament_ranking2.
			obj_rank.SetSprite(obj_rank.atlas, index, false); obj_rank.Commit();
			// 4位以下アイコン
			text_rank_other.gameObject.SetActive(false);
			// Only the FINAL result type adds the matching rankingFrame sprite for the top three.
			if (type == PvnResult.TYPE.FINAL) {
				// フレーム枠アイコン
				index = obj_rank_frame.atlas.GetIndexByName("rankingFrame" + (score_data.rank_now+1) );
				obj_rank_frame.SetSprite(obj_rank_frame.atlas, index, false); obj_rank_frame.Commit();
			}
			else {
				// フレーム枠を使用しない
				obj_rank_frame.gameObject.SetActive(false);
			}
		} else {
			// 4位以下テキスト
			text_rank_other.text = (score_data.rank_now+1).ToString();
			// From fourth place on, the rank is drawn as text instead of a medal, so rank_now 5
			// shows 6.
			text_rank_other.Commit();
			// フレーム枠を使用しない
			obj_rank_frame.gameObject.SetActive(false);
		}

		// BG
		if (is_myself) {
			// Only the local player's row switches to bg_frame_player; other rows keep the sprite
			// they already show.
			index = obj_BG.atlas.GetIndexByName("bg_frame_player");
			obj_BG.SetSprite(obj_BG.atlas, index, false); 
			obj_BG.Commit();
		}

	}

	/// <summary>
	/// Differs from the turn layout in three ways: the turn slot shows the time difference, the
	/// clear time has no PVN_SEC format, and the team-name check tests only the container object.
	/// </summary>
	void SetupTimeMode(FriendData friend_data, Texture2D texture, PvnResult.PvnScore score_data, PvnResult.TYPE type, bool is_myself, float diffTime)
	{
		int index;

		// 名前
		text_name.Text = friend_data.name;

		// レベル
		text_lv.Text = "Lv." + friend_data.level;

		text_team_name.Text = string.Empty;

        if (obj_tounament_teamname != null) {
            if (!string.IsNullOrEmpty(friend_data.teamName)) {
                obj_tounament_teamname.SetActive(true);
                obj_tounament_teamname_text.Text = friend_data.teamName;
            }
            else {
                obj_tounament_teamname.SetActive(false);
            }
        }

		// ターン数
		text_turn_title.Text = string.Empty;
		// The turn title is cleared, and the turn field is reused for the difference at font size
		// 24.
		text_turn.FontSize = 24;
		// A negative diffTime prints a dash; otherwise it prints a signed two-decimal value, so
		// 1.5 gives +1.50 and 0 gives +0.00.
		text_turn.Text = diffTime < 0 ? "-" : string.Format("+{0:f2}", diffTime);

		// クリアタイム
		string time = string.Format("{0:f2}", score_data.time).Replace(".00", string.Empty);
		// Shows only the number, with ".00" stripped the same way as in the turn layout.
		text_time.Text = time;


		if (score_data.rank_last >= 0){
			// 1つ前が存在する
			// 前
			text_before.Text = string.Format(GameString.GetString ("PVN_ORDER"),(score_data.rank_last+1));
			
			// 変動
			string rank_icon;
			if( score_data.rank_now < score_data.rank_last ){
				rank_icon = "rankUP";
			} else if( score_data.rank_now > score_data.rank_last ){
				rank_icon = "rankDOWN";
			} else {
				rank_icon = "rankNoCHANGE";
			}
			// Uses the same up, down or same rule as the turn layout: a smaller current number
			// means rankUP.
			index = obj_rank_change.atlas.GetIndexByName(rank_icon);
			obj_rank_change.SetSprite(obj_rank_change.atlas, index, false);
			obj_rank_change.Commit();
		} else {
			// 1つ前が存在しない
			// 前
			text_before.Text = "-";
			// 表示しない
			obj_rank_change.gameObject.SetActive(false);
		}

		// マスクアイコン
		if( m_CharaIcon == null ){
			
			m_CharaIcon = ((GameObject)GameObject.Instantiate(
				Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			
			m_CharaIcon.transform.parent = obj_icon.transform;
			m_CharaIcon.transform.localPosition = new Vector3 (0f, 0f, 0f);
			
		}
		
		SetupInfo setup_info = new SetupInfo ();
		setup_info.elem = friend_data.leaderCardAttr;
		setup_info.subElem = friend_data.leaderCardSubAttr;
		setup_info.rarity = friend_data.leaderCardRarity;
		m_CharaIcon.SetupCardIconParam (setup_info,texture,(CardIconBase.OptionParam)null);
		
		// ランキングアイコン
		if (score_data.rank_now < 3) {
			// BGアイコン
			index = obj_rank.atlas.GetIndexByName("tournament_ranking" + (score_data.rank_now+1) );
			// Medal sprite for places one to three only.
			obj_rank.SetSprite(obj_rank.atlas, index, false); obj_rank.Commit();
			// 4位以下アイコン
			text_rank_other.gameObject.SetActive(false);
			if (type == PvnResult.TYPE.FINAL) {
				// フレーム枠アイコン
				index = obj_rank_frame.atlas.GetIndexByName("rankingFrame" + (score_data.rank_now+1) );
				obj_rank_frame.SetSprite(obj_rank_frame.atlas, index, false); obj_rank_frame.Commit();
			}
			else {
				// フレーム枠を使用しない
				obj_rank_frame.gameObject.SetActive(false);
			}
		} else {
			// 4位以下テキスト
			text_rank_other.text = (score_data.rank_now+1).ToString();
			// Numeric rank text for places four and below; the frame is hidden next.
			text_rank_other.Commit();
			// フレーム枠を使用しない
			obj_rank_frame.gameObject.SetActive(false);
		}
		
		// BG
		if (is_myself) {
			// The local player's row gets the highlighted background, the same as in the turn
			// layout.
			index = obj_BG.atlas.GetIndexByName("bg_frame_player");
			obj_BG.SetSprite(obj_BG.atlas, index, false); 
			obj_BG.Commit();
		}
		
	}

}
