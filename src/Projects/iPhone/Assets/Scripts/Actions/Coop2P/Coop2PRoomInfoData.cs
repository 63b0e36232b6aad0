/*
 * Parses the room's member list into Coop2PMemberData entries, filling each member's id, login
 * time, status, card and stamps. json2Data clears the list first, so each call replaces the
 * earlier members. validateData requires at least one member, and GetMemberData returns null for
 * indices past the end. ResulectionCorrectNum returns 3, since nothing here changes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Coop2PRoomInfoData : AbstractData
{
	private const string RESPONSEDATA_COOP2P_MEMBERLIST = "rml";	// メンバーリスト
	private const string RESPONSEDATA_COOP2P_MEMBERID = "mi";
	private const string RESPONSEDATA_COOP2P_LOGINTIME = "ert";
	private const string RESPONSEDATA_COOP2P_DATAS = "data";
	private const string RESPONSEDATA_COOP2P_STATUS = "status";		// ステータス
	private const string RESPONSEDATA_COOP2P_USERID = "userId";		// プレーヤーID
	private const string RESPONSEDATA_COOP2P_LEVEL = "level";		// レベル
	private const string RESPONSEDATA_COOP2P_NAME = "name";			// プレーヤー名
	private const string RESPONSEDATA_COOP2P_COMMENT = "appealComment";	// アピールコメント
	private const string RESPONSEDATA_COOP2P_CARD = "card";			// カード
	private const string RESPONSEDATA_COOP2P_CARDID = "a";			// カードID
	private const string RESPONSEDATA_COOP2P_ATTACK = "g";			// 攻撃力
	private const string RESPONSEDATA_COOP2P_HP = "i";				// HP
	private const string RESPONSEDATA_COOP2P_ATTRIBUTE = "d";		// 属性
	private const string RESPONSEDATA_COOP2P_RARE = "c";			// レアリティ
	private const string RESPONSEDATA_COOP2P_ICON = "ab";			// アイコン画像ファイル名
	private const string RESPONSEDATA_COOP2P_SUBATTRIBUTE = "bd";	// サブアトリビュート
	private const string RESPONSEDATA_COOP2P_FLASH_ICON_TYPE = "fIcn";//アイコン画像タイプ
	private const string RESPONSEDATA_COOP2P_SHOUT = "shout";		// スタンプ

	private List<Coop2PMemberData> m_memberDataList = new List<Coop2PMemberData>();
	/// <summary>
	/// Fixed at 3; json2Data does not read it.
	/// </summary>
	private int m_resulectionCorrectNum = 3;

	public Coop2PRoomInfoData()
	{
	}

	public List<Coop2PMemberData> MemberDataList
	{
		get
		{
			return m_memberDataList;
		}
	}

	public int ResulectionCorrectNum
	{
		get
		{
			return m_resulectionCorrectNum;
		}
	}

	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data (jsonObject);
		
		m_memberDataList.Clear();
		
		// The member list sits under the member-list key; each element becomes one member.
		ArrayList memberList = jsonObject.GetField(RESPONSEDATA_COOP2P_MEMBERLIST).list;
		foreach (JSONObject memberInfo in memberList)
		{
			Coop2PMemberData memberData = new Coop2PMemberData();
			// The member id may come as a string or as a number.
			if (memberInfo.GetField(RESPONSEDATA_COOP2P_MEMBERID).type == JSONObject.Type.STRING)
			{
				memberData.memberID = long.Parse(getJsonStrField(memberInfo, RESPONSEDATA_COOP2P_MEMBERID));
			}
			else
			{
				memberData.memberID = getJsonLongField(memberInfo, RESPONSEDATA_COOP2P_MEMBERID, 0);
			}
			memberData.loginTime = memberInfo.GetLong(RESPONSEDATA_COOP2P_LOGINTIME, 0);
			// A member without a data object is skipped entirely and never added, even though its
			// id was already read.
			if (memberInfo.HasField(RESPONSEDATA_COOP2P_DATAS) == false)
			{
				continue;
			}
			JSONObject data = memberInfo.GetField(RESPONSEDATA_COOP2P_DATAS);

			JSONObject userStatus = data.GetField(RESPONSEDATA_COOP2P_STATUS);
			memberData.status.userID = userStatus.GetLong(RESPONSEDATA_COOP2P_USERID, 0);
			memberData.status.level = userStatus.GetInt(RESPONSEDATA_COOP2P_LEVEL, 0);
			// The name and comment are converted from JSON escapes before they are stored.
			memberData.status.name = convertJSONUnicode2UTF8(userStatus.GetString(RESPONSEDATA_COOP2P_NAME, string.Empty));
			memberData.status.comment = convertJSONUnicode2UTF8(userStatus.GetString(RESPONSEDATA_COOP2P_COMMENT, string.Empty));

			JSONObject cardInfo = data.GetField(RESPONSEDATA_COOP2P_CARD);
			memberData.card.cardID = cardInfo.GetInt(RESPONSEDATA_COOP2P_CARDID, 0);
			memberData.card.attack = cardInfo.GetInt(RESPONSEDATA_COOP2P_ATTACK, 0);
			memberData.card.hp = cardInfo.GetInt(RESPONSEDATA_COOP2P_HP, 0);
			memberData.card.attribute = cardInfo.GetInt(RESPONSEDATA_COOP2P_ATTRIBUTE, 0);
			memberData.card.rare = cardInfo.GetInt(RESPONSEDATA_COOP2P_RARE, 0);
			memberData.card.iconName = cardInfo.GetString(RESPONSEDATA_COOP2P_ICON, string.Empty);
			// A missing sub-attribute is stored as -1, the same as the class default.
			if (cardInfo.HasField(RESPONSEDATA_COOP2P_SUBATTRIBUTE))
			{
				memberData.card.subAttribute = cardInfo.GetInt(RESPONSEDATA_COOP2P_SUBATTRIBUTE, 0);
			}
			else
			{
				memberData.card.subAttribute = -1;
			}
			memberData.card.flashIconType = cardInfo.GetInt(RESPONSEDATA_COOP2P_FLASH_ICON_TYPE, 0);

			if (data.HasField(RESPONSEDATA_COOP2P_SHOUT))
			{
				ArrayList stampList = data.GetField(RESPONSEDATA_COOP2P_SHOUT).list;
				foreach (JSONObject shoutInfo in stampList)
				{
					RaidShoutNewElementData stamp = new RaidShoutNewElementData();
					stamp.json2Data(shoutInfo);
					// entryNo is a 1-based slot in the six-entry stampData array: entry 6 goes to
					// slot 5, while entry 7 gives 6 >= 6 and stops the loop, so later stamps in
					// the list are dropped too; a repeated entryNo overwrites the earlier stamp.
					if (stamp.entryNo - 1 >= memberData.stampData.Length)
					{
						break;
					}
					memberData.stampData[stamp.entryNo - 1] = stamp;
				}
			}
			
			m_memberDataList.Add(memberData);
		}
	}
	
	/// <summary>
	/// Rejects a response that produced no members, including one where every member lacked its
	/// data object.
	/// </summary>
	public override bool validateData()
	{
		// 人数は1人以上のはず
		return m_memberDataList.Count > 0;
	}

	public Coop2PMemberData GetMemberData(int index)
	{
		// Out of range when the count is not above the index, e.g. with 2 members index 2 gives 2
		// < 3 and returns null.
		if (m_memberDataList.Count < (index + 1))
		{
			return null;
		}

		return m_memberDataList[index];
	}
}
