/** キャラ投票画面用のキャラクター情報
 */
public class AwardVoteCharaData : AbstractData {
    public AwardVoteCharaData() {
    }

	/// <summary>
	/// -1 marks a value the response did not supply; validateData rejects the character id and the
	/// event id when they still hold it.
	/// </summary>
	private const int DEFAULT_CHARA_ID	= -1;
	private const int DEFAULT_EVENT_ID	= -1;


    private static readonly string KEY_VOTE_CHARA_ID = "id";
    private static readonly string KEY_VOTE_CHARA_ENTRY_NO = "entryNo";
    private static readonly string KEY_VOTE_CHARA_IMG_PATH = "ab";
	private static readonly string KEY_VOTE_CHARA_NAME = "b";
    private static readonly string KEY_VOTE_CHARA_VOICE_LIST = "vcList";
    private static readonly string KEY_VOTE_CHARA_VOICE_VER = "vcVer";
    private static readonly string KEY_VOTE_CHARA_MAIN_ATTR = "d";
	private static readonly string KEY_VOTE_CHARA_EVENT_ID = "ctId";
	private static readonly string KEY_VOTE_CHARA_BIG_IMG = "ae";

	private int m_voteCharaId = DEFAULT_CHARA_ID;
	/// <summary>
	/// 投票対象のID
	/// </summary>
	public int VoteCharaId{ get{ return m_voteCharaId; } }

	/// <summary>
	/// The entry number shares the character-id default of -1, and validateData does not check it.
	/// </summary>
	private int m_contestEntryNo = DEFAULT_CHARA_ID;
	/// <summary>
	/// エントリー番号
	/// </summary>
	public int ContestEntryNo{ get{ return m_contestEntryNo; } }

	private string m_charaThumbnailPath = string.Empty;
	/// <summary>
	/// キャラクター画像のパス(中サイズ。投票画面で使われるもの)
	/// </summary>
	public string CharaThumbnailPath{ get{ return m_charaThumbnailPath; } }

	private string m_charaName = string.Empty;
	/// <summary>
	/// キャラクター名
	/// </summary>
	public string CharaName{ get{ return m_charaName; } }

	private string m_normalCharaName = string.Empty;
	/// <summary>
	/// キャラ一覧ソート用の正規化されたキャラクター名
	/// </summary>
	public string NormalCharaName{ get{ return m_normalCharaName; } }

	private AssetFileData m_voiceAsset = null;
	/// <summary>
	/// ボイスアセット
	/// </summary>
	public AssetFileData VoiceAsset{ get{ return m_voiceAsset; } }

	private int m_mainAttr = 0;
	/// <summary>
	/// キャラのメイン属性フラグ用数値
	/// </summary>
	public int MainAttrIndex{ get{ return m_mainAttr; } }
	/// <summary>
	/// A plain cast of the stored number; C# does not check that the value names a defined
	/// ATTR_INDEX member.
	/// </summary>
	public Consts.ATTR_INDEX MainAttr{ get{ return (Consts.ATTR_INDEX)m_mainAttr; } }

	private int m_eventId = DEFAULT_EVENT_ID;
	public int EventID{ get{ return m_eventId; } }
	private string m_voteBigImg = string.Empty;
	public string VoteBigImg{ get{ return m_voteBigImg; } }
	/// <summary>
	/// Missing fields fall back to -1 ids, empty strings, version 1 and attribute 0, so a non-null
	/// input always leaves a filled object and validateData decides whether it is usable.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		if( jsonObject == null ){
			return;
		}

		//キャラID
		m_voteCharaId = jsonObject.GetInt( KEY_VOTE_CHARA_ID, DEFAULT_CHARA_ID );

		// contestEntryNo
		m_contestEntryNo = jsonObject.GetInt( KEY_VOTE_CHARA_ENTRY_NO, DEFAULT_CHARA_ID );

		//中サイズ画像アセット情報
		m_charaThumbnailPath				= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(KEY_VOTE_CHARA_IMG_PATH, string.Empty), false );
		


		//キャラ名
		m_charaName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_VOTE_CHARA_NAME, string.Empty), false);
		// Computed from the already converted display name, not from the raw JSON string.
		m_normalCharaName = Utils.TransrateNormalizeString(m_charaName);

		//ボイスアセット
		int version = jsonObject.GetInt( KEY_VOTE_CHARA_VOICE_VER, 1 );
		string charaVoiceURL = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(KEY_VOTE_CHARA_VOICE_LIST, string.Empty), false );
		// Built even when vcList is missing, which gives an asset with an empty name.
		m_voiceAsset = new AssetFileData( charaVoiceURL, version );

		//属性
		m_mainAttr = jsonObject.GetInt( KEY_VOTE_CHARA_MAIN_ATTR, 0 );

		//イベントID
		m_eventId = jsonObject.GetInt( KEY_VOTE_CHARA_EVENT_ID, DEFAULT_EVENT_ID );

		m_voteBigImg = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(KEY_VOTE_CHARA_BIG_IMG, string.Empty), false );



	}

	/** パース後、このデータがきちんとパースされているか
	 */
	public override bool validateData(){
		// キャラIDは必須 デフォルトの値以外が入っているか？
		if( this.VoteCharaId == DEFAULT_CHARA_ID ) {
			// Each required field is checked in turn, and the first failing check returns false.
			return false;
		}

		// 中型画像ファイル +　名前は必須
		if( string.IsNullOrEmpty( this.CharaThumbnailPath ) || string.IsNullOrEmpty( this.VoteBigImg )) {
			return false;
		}
		if( string.IsNullOrEmpty( this.CharaName ) ) {
			return false;
		}

		// イベントIDは必須 デフォルトの値以外が入っているか？
		if( this.EventID == DEFAULT_EVENT_ID ) {
			return false;
		}
		
		// Passing needs a non-default character id and event id, plus a non-empty thumbnail path,
		// large image and name; the entry number, voice asset and attribute are not checked.
		return true;
	}
}
