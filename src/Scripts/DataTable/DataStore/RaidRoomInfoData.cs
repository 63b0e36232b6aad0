/*
 * Parses and rebuilds the member state of a raid room. json2Data reads the room status, tags and
 * public flag, then builds one RoomMemberData for each entry in the member list. Data2Json writes
 * that member list back out. Both methods first call ChangeShortName when isShortJsonVersion is
 * true. This rewrites the card keys on the instance itself, so every later call uses the short
 * keys. json2Data appends to memberList rather than replacing it. It reads the tutorial navigation
 * deck only when the RaidAreaDataHolder singleton exists and is in tutorial mode.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaidRoomInfoData : AbstractData
{
	//Local usage
	[Serializable]
	public class RoomMemberData
	{
		/// <summary>
		/// Backing stores for the memberID and loginTime properties, which simply get and set them.
		/// </summary>
		private long local_memberID;
		private long local_loginTime;
		public enum STATUS
		{
			INIT,
			DECK_SELECTED,
		};
		public STATUS status;
		public int userID;
		public int level;
		public string name;
		public string apealComment;	// 現在は使われていない（詳細情報のデータ）

		/// <summary>
		/// Zero-based, so the first player is 0.
		/// </summary>
		public int playerNo;		// 0番スタート
		public bool isMe;
		public bool isReadyToBattle;// 進出ボタンを押した　INIT状態のみ
		public bool isCompletedSyncEnemyInfo;	//ボスの敵情報のダウンロードが完了したか
		public int totalDamage;					//合計ダメージ
		public int totalQuiz;					//合計クイズ数
		public int correctCount;					//正解数
		public int excellentNum;
		public int nonHpMaxNum;
		//Deckデータ		
		public int cardAtk;
		public int cardHP;		
		public int cardId;
		public int cardAttr;
		public int cardSubAttr = -1;
		public string cardName = string.Empty;
		public int cardRarity;
		public Texture2D cardIcon;
		public int cardFlashIconType;	// FlashIconManager.FlashIconType
		/// <summary>
		/// Five slots read by ContainsDeckAttr. A new array holds zeros, and each zero tests bit 0
		/// of the mask.
		/// </summary>
		public int[] deckAttr = new int[5];	// deckAttr[索引リーダ]... どれか１つでも立っていれば成功
		public bool isLoadDeckAttr;		//color のPNGが　２D Xml で作った物か
		
		public int isDeadAttr;	//一部のクエストで使用中　0x4 だけを持つ
        
        public Dictionary<string, string> skillTypeDic = new Dictionary<string,string>();
		//shout
		public RaidShoutNewElementData[] stampData = new RaidShoutNewElementData[6];	//サーバーから送信時は6つ

		public long memberID
		{
			get { return local_memberID; }
			set
			{
				local_memberID = value;
			}
		}
		
		public long loginTime
		{
			get { return local_loginTime; }
			set
			{
				local_loginTime = value;
			}
		}

		/// <summary>
		/// Treats targetAttr as a bit mask and each deck entry as a bit position, skipping negative
		/// entries, and stops at the first match. Example: deckAttr {2, -1, 0, 0, 0} with
		/// targetAttr 4 gives (1 &lt;&lt; 2) &amp; 4 = 4, so the result is true. The same deck with
		/// targetAttr 8 checks bits 2 and 0, finds neither, and returns false.
		/// </summary>
		public bool ContainsDeckAttr( int targetAttr )
		{
			bool ret = false;
			foreach(int attr in deckAttr)
			{
				if( attr >= 0 && ((1 << attr) & targetAttr) != 0)
				{//１つでも持っていれば、存在する
					ret = true;
					break;
				}
			}
			return ret;
		}
		
		public bool IsStateInit()
		{
			return( status == STATUS.INIT );
		}
	}

    public enum ROOM_STATUS
    {
        UNLOCK = 0,				//フレンド部屋　パスワード設定が出来る状態
        LOCK,					//リーダーが待機させているか、バトル中
        BATTLE_FINISH,			//リーダー以外がすべて抜けてしまった状況、もしくは戦闘終了
        NONE,
    }


    //=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public List<RoomMemberData> memberList = new List<RoomMemberData>();
    /// <summary>
    /// Stays NONE until a JSON object with the room status key is read.
    /// </summary>
    public ROOM_STATUS roomStatus = ROOM_STATUS.NONE;
	public ArrayList tutorialNaviDeck;		// チュートリアルの戦闘か
	
	public int Tags;
	public bool isRoomPublic;						// RAID プレイ部屋自動生成が有効か
	public bool isBattleSpeedMode;					// バトルスピードが高速モードか
    /// <summary>
    /// Key of the member array; it is used both when reading and when writing.
    /// </summary>
    readonly string MEMBER_LIST = "rml";
	readonly string TUTORIAL_NAVI_DECK = "ttlm";
	
	// 部屋情報に関する キー
    //=-=-=-=-=-=-=-=-=-=- Shorten -=-=-=-=-=-=-=-=-=-=-

    //Shorten　共通
    readonly string KEY_ROOM_STATUS = "rmbs";
    readonly string KEY_ROOM_TAGS = "tags";
    readonly string KEY_ROOM_PUBLIC = "rmps";

	//部屋メンバー
    readonly string MEMBER_ID = "mi";
    readonly string LOGIN_TIME = "ert";
    readonly string KEY_STATUS = "ers";
	
	//User/Member info
    readonly string USER_INFO = "data";					// この中に下記の２つが入っている
    readonly string USER_STATUS = "status";
    readonly string CARD_STATUS = "card";
	
	//User Element
	readonly string USER_ID = "userId";
    readonly string LEVEL = "level";
    readonly string NAME = "name";
    readonly string COMMENT = "appealComment";
	readonly string SHOUT = "shout";

	// Card Element
	// 短縮対応	Start---
	string CARD_ID = "id";
    string CARD_ATK = "attack";	
    string CARD_HP = "health";	
    string CARD_ATTR = "attr";
    string CARD_SUBATTR = "subAttr";
    string CARD_RARITY = "rarity";
    string CARD_NAME = "smallImg";
    string CARD_FLASH_ICON = "fIcn";
	// 短縮対応	End---

	//	Data 2 Json
	public JSONObject Data2Json(JSONObject _obj)
	{
		// A null argument gets a fresh object. Otherwise the member list is added as a field of
		// the caller's object, next to its existing fields.
		if(_obj == null)	_obj = new JSONObject(JSONObject.Type.OBJECT);

		// 短縮対応されていたら名称を切り替える
		if (isShortJsonVersion()) ChangeShortName();

		JSONObject memberListObj = new JSONObject(JSONObject.Type.ARRAY);
		foreach(RoomMemberData data in memberList)
		{
			JSONObject obj = new JSONObject();
			
			//部屋属性
			obj.AddField(MEMBER_ID, data.memberID.ToString());
			obj.AddField(LOGIN_TIME, data.loginTime.ToString());
			
			//Card
			if(data.memberID != 0
			   || data.loginTime != 0)
			{
				JSONObject userInfoObj = new JSONObject();
				JSONObject userObj = new JSONObject();
				userObj.AddField(USER_ID, data.userID);
				userObj.AddField(LEVEL, data.level);
				// Null or empty text is written as an empty string; any other text goes through
				// EncodeUTF8ToUnicodeAll.
				if (string.IsNullOrEmpty(data.name))
				{
					userObj.AddField( NAME, string.Empty );
				}
				else
				{
					userObj.AddField( NAME, AbstractData.EncodeUTF8ToUnicodeAll(data.name) );
				}
				if (string.IsNullOrEmpty(data.apealComment))
				{
					userObj.AddField( COMMENT, string.Empty );
				}
				else
				{
					userObj.AddField( COMMENT, AbstractData.EncodeUTF8ToUnicodeAll(data.apealComment) );
				}
				
				userInfoObj.AddField( USER_STATUS, userObj );
				
				JSONObject cardObj = new JSONObject();
				cardObj.AddField(CARD_ATK, data.cardAtk);
				cardObj.AddField(CARD_HP, data.cardHP);
				cardObj.AddField(CARD_ID, data.cardId);
				cardObj.AddField(CARD_ATTR, data.cardAttr);
				cardObj.AddField(CARD_SUBATTR, data.cardSubAttr);
				cardObj.AddField(CARD_RARITY, data.cardRarity);
				cardObj.AddField(CARD_NAME, AbstractData.EncodeUTF8ToUnicodeAll(data.cardName) );
				cardObj.AddField(CARD_FLASH_ICON, data.cardFlashIconType);
				
				userInfoObj.AddField( CARD_STATUS, cardObj );
				
				obj.AddField(USER_INFO, userInfoObj);
			}
			
			// 一番外側の輪に追加
			memberListObj.Add( obj );
		}
		
		// 一番外側にあるフィールドに追加
		_obj.AddField( MEMBER_LIST, memberListObj );
		
		return _obj;
	}

	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
    {
		// 短縮対応されていたら名称を切り替える
		if (isShortJsonVersion()) ChangeShortName();

		// Room-level fields are overwritten only when their key is present, so missing keys keep
		// earlier values.
		if( jsonObject.HasField(KEY_ROOM_STATUS ) )
		{
			roomStatus = (ROOM_STATUS) jsonObject.GetInt( KEY_ROOM_STATUS, 0 );
		}
		if( jsonObject.HasField(KEY_ROOM_TAGS))
		{
			Tags = jsonObject.GetInt(KEY_ROOM_TAGS, 0);
		}
		if(jsonObject.HasField(KEY_ROOM_PUBLIC))
		{
			isRoomPublic = ( jsonObject.GetInt( KEY_ROOM_PUBLIC, 0 ) == 0 ? true : false ); 
		}

        if (jsonObject.HasField(MEMBER_LIST))
        {
            ArrayList memberListArray = jsonObject.GetField(MEMBER_LIST).list;
            foreach (JSONObject obj in memberListArray)
            {
                //部屋情報
                RoomMemberData data = new RoomMemberData();
				
				// The type check reads an ID given as a quoted string, as Data2Json writes it,
				// with long.Parse, and a numeric ID with getJsonLongField.
				if(obj.GetField(MEMBER_ID).type == JSONObject.Type.STRING)
				{
					data.memberID = long.Parse( this.getJsonStrField(obj, MEMBER_ID) );
				}
				else
				{
                	data.memberID = this.getJsonLongField(obj, MEMBER_ID, 0);
				}
				if(obj.GetField(LOGIN_TIME).type == JSONObject.Type.STRING)
				{
					data.loginTime = long.Parse( this.getJsonStrField(obj, LOGIN_TIME) );
				}
				else
				{
                	data.loginTime = this.getJsonLongField(obj, LOGIN_TIME, 0);
				}
				// Without the status key, the member keeps the default INIT status.
				if( obj.HasField(KEY_STATUS) )
				{
					data.status = (RoomMemberData.STATUS) obj.GetInt( KEY_STATUS, 0 );
				}

				if( obj.HasField(USER_INFO) )
				{
	                //Card
				    JSONObject userInfo = obj.GetField(USER_INFO);
				
				    //User
				    if ( userInfo.HasField(USER_STATUS) )
				    {
				        JSONObject userObj = userInfo.GetField(USER_STATUS);
				        data.userID = this.getJsonIntField(userObj, USER_ID, 0);
				        data.level = this.getJsonIntField(userObj, LEVEL, 0);
				        data.name = AbstractData.convertJSONUnicode2UTF8(this.getJsonStrField(userObj, NAME));
				        data.apealComment = AbstractData.convertJSONUnicode2UTF8( this.getJsonStrField(userObj, COMMENT) );
				    }
				
				    //deck
				    if( userInfo.HasField(CARD_STATUS) )
				    {
				        JSONObject cardObj = userInfo.GetField(CARD_STATUS);
				        data.cardAtk = this.getJsonIntField(cardObj, CARD_ATK, 0);
				        data.cardHP = this.getJsonIntField(cardObj, CARD_HP, 0);
				        data.cardId = this.getJsonIntField(cardObj, CARD_ID, 0);
				        data.cardAttr = this.getJsonIntField(cardObj, CARD_ATTR, 0);
				        // A missing sub-attribute is stored as -1, the same as the field's
				        // default, rather than 0.
				        if( cardObj.HasField(CARD_SUBATTR) )
						{
				        	data.cardSubAttr = this.getJsonIntField(cardObj, CARD_SUBATTR, 0);
						}
						else
						{
							data.cardSubAttr = -1;
						}
				        data.cardRarity = this.getJsonIntField(cardObj, CARD_RARITY, 0);
				        data.cardName = AbstractData.convertJSONUnicode2UTF8(this.getJsonStrField(cardObj, CARD_NAME));
                        data.cardFlashIconType = this.getJsonIntField(cardObj, CARD_FLASH_ICON, 0);
				    }
					if(userInfo.HasField(SHOUT))
					{
						ArrayList shoutDataArray = userInfo.GetField(SHOUT).list;
						foreach (JSONObject shoutData in shoutDataArray)
						{
							RaidShoutNewElementData shoutInfo = new RaidShoutNewElementData();
							shoutInfo.json2Data( shoutData );
							// entryNo counts from 1, so entry 3 goes into slot 2. An entry of 0, a
							// negative entry, or one above the array length (6) is dropped. A
							// repeated entryNo overwrites the earlier shout.
							if (shoutInfo.entryNo <= 0 || data.stampData.Length <= shoutInfo.entryNo -1) continue;
							data.stampData[shoutInfo.entryNo-1] = shoutInfo;
						}
					}
				}

				memberList.Add( data );
            }
        }
	
		//	チュートリアル戦闘データ
		if( EL_Singleton<RaidAreaDataHolder>.IsValid() == true )
		{
			bool isTutorial = ( EL_Singleton<RaidAreaDataHolder>.I.IsTutorial && jsonObject.HasField( TUTORIAL_NAVI_DECK ) );
			if( isTutorial )
			{
				tutorialNaviDeck = JsonManager.parseJson("card", jsonObject.GetField(TUTORIAL_NAVI_DECK));
			}
		}
    }


    //	-== Check Data is valid? ==-
    public override bool validateData() { return true; }
    //=-=-=-=-=-=-=-=-=-=- Local Method -=-=-=-=-=-=-=-=-=-=-
    public virtual void print() { }


    //長いキーを Shorten Version に切り替える
    private void ChangeShortName()
    {
        CARD_ID = "a";
        CARD_ATK = "g";
        CARD_HP = "i";    
        CARD_ATTR = "d";
        CARD_SUBATTR = "bd";
        CARD_RARITY = "c";
        CARD_NAME = "ab";
    }

}
