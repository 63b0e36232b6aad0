/*
 * Collects the voice file names listed in a card's or an enemy's voice dictionary, then plays them
 * or measures their length through SoundManager. Setup chooses which kinds to load from the Type
 * and from the leader and helper flags. It stores each kind's trimmed name list in m_voiceTable
 * under the kind's int value. Play, GetVoiceLength and PlayRand read that table, add the "voice_"
 * prefix to names, and record the chosen index in m_voiceIndexHistory so the next PlayRand can
 * avoid repeating it. A Setup overload must run first, since until then every kind reads as having
 * no voices.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardVoiceController
{
	int								m_cardId			= 0	;
	string							m_cardGUID			;

	CardVoiceConsts.Type			m_type				;
	bool							m_isLeader			= false;
	bool							m_isHelper			= false;

	/// <summary>
	/// A missing key means the card has no voices of that kind, so every reader checks ContainsKey
	/// before it indexes the table.
	/// </summary>
	Dictionary<int, List<string>>	m_voiceTable		= new Dictionary<int, List<string>>();
	/// <summary>
	/// Setup clears only m_voiceTable, so indices recorded here survive a re-setup and can still
	/// steer the next PlayRand.
	/// </summary>
	Dictionary<int, int>			m_voiceIndexHistory	= new Dictionary<int, int>();
	//-------------------------------------------------------

	public int						CardID				{ get { return m_cardId;} }
	public string					CardGUID			{ get { return m_cardGUID; } }

	public bool						IsLeader			{ get { return m_isLeader; } }
	public bool						IsHelper			{ get { return m_isHelper; } }

	/// <summary>
	/// ユーザーカードを元に音声コントローラのセットアップ
	/// </summary>
	/// <param name="card">ユーザーカードデータ</param>
	/// <param name="type">十三魔軍出撃時かUIの表示時かでセットするキーの種類が変わります</param>
	/// <param name="isLeader">リーダーかどうか事実上、出撃時専用</param>
	/// <param name="isHelper">助っ人かどうか事実上、出撃時専用</param>
	public void Setup(
		UserDeckData			card
	,	CardVoiceConsts.Type	type
	,	bool					isLeader
	,	bool					isHelper
	){
		m_cardId	= card.cardId ;
		m_cardGUID	= card.GetGUID();
		m_type		= type;
		m_isLeader	= isLeader;
		m_isHelper	= isHelper;

		// ボイスキー情報を設定する
		m_voiceTable.Clear();

		// Because the table was just cleared, a Type other than UI or ROUTINE leaves it empty, and
		// a kind this card lacks keeps no leftover entry from an earlier setup.
		if( type == CardVoiceConsts.Type.UI )
		{
			// 詳細ズーム、詳細ボイス(詳細の説明と詳細ズーム時のボイスが同一キーになりました)
			AddVoiceNameToDict( card, CardVoiceConsts.Kind.DETAIL_ZOOM		, ref m_voiceTable );
			AddVoiceNameToDict( card, CardVoiceConsts.Kind.DETAIL_VOICE	, ref m_voiceTable );
		}
else
		if( type == CardVoiceConsts.Type.ROUTINE )
		{
			// 必殺前、必殺後１(カード取得ボイスと同一なのでAPIのVoice内容を反映)
			AddVoiceNameToDict( card, CardVoiceConsts.Kind.SS_1, ref m_voiceTable );
			AddVoiceNameToDict( card, CardVoiceConsts.Kind.SS_2, ref m_voiceTable );

			// isLeader and isHelper change the loaded kinds only under ROUTINE; under UI they are
			// still stored and still compared by IsSameSetting.
			if( isLeader )
			{
				// リーダー限定の物
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.START_BATTLE	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.LONG_TURN	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.COLLECT		, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.DAMAGE		, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.WIN_BATTLE	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.CLEAR_QUEST	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.TO_LEGEND	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.GAME_OVER	, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.CONTINUE		, ref m_voiceTable );
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.DEAD			, ref m_voiceTable );
			}
			if( isHelper )
			{
				// 助っ人
				AddVoiceNameToDict( card, CardVoiceConsts.Kind.HELPER		, ref m_voiceTable );
			}
		}
	}

	/// <summary>
	/// 敵データを元に音声コントローラのセットアップ
	/// </summary>
	/// <param name="enemy">敵データ</param>
	/// <param name="type">十三魔軍出撃時かUIの表示時かでセットするキーの種類が変わります</param>
	public void Setup( 
		EnemyData				enemy 
	,	CardVoiceConsts.Type	type
	){
		m_cardId	= enemy.cardId;
		m_cardGUID	= enemy.GetGUID();
		m_type		= type;
		// Enemies are never leader or helper, so both flags are reset rather than kept from a
		// previous card setup.
		m_isLeader	= false;
		m_isHelper	= false;

		// ボイスキー情報を設定する
		m_voiceTable.Clear();

		if( type == CardVoiceConsts.Type.UI )
		{
			// 詳細ズーム、詳細ボイス(詳細の説明と詳細ズーム時のボイスが同一キーになりました)
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.DETAIL_ZOOM, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.DETAIL_VOICE, ref m_voiceTable );
		}
		else
		if( type == CardVoiceConsts.Type.ROUTINE )
		{
			// 敵の戦闘ボイス
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_START_BATTLE, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_ATTACK_SKILL, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_SUPPORT_SKILL, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_DAMAGE, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_ANGRY, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_DEAD, ref m_voiceTable );
			AddVoiceNameToDict( enemy, CardVoiceConsts.Kind.E_RESURRECTION, ref m_voiceTable );
		}
	}


	/// <summary>
	/// 設定が同一か
	/// </summary>
	/// <param name="card"></param>
	/// <param name="type"></param>
	/// <param name="isLeader"></param>
	/// <param name="isHelper"></param>
	/// <returns></returns>
	public bool IsSameSetting(
		UserDeckData			card
	,	CardVoiceConsts.Type	type
	,	bool					isLeader
	,	bool					isHelper
	){
		// The GUID is not compared, so two copies with the same card id and equal type and flags
		// count as the same setting.
		if( m_cardId	!= card.cardId	) return false;
		if( m_type		!= type			) return false;
		if( m_isLeader	!= isLeader		) return false;
		if( m_isHelper	!= isHelper		) return false;
		return true;
	}

	/// <summary>
	/// 指定のキーが持つボイスの個数を返します
	/// </summary>
	/// <param name="kind">ボイスキー</param>
	/// <returns>個数</returns>
	public int GetVoiceCount( CardVoiceConsts.Kind kind )
	{
		if( m_voiceTable.ContainsKey( (int)kind ) == false ) return 0;
		return m_voiceTable[ (int)kind ].Count;
	}

	/// <summary>
	/// 指定のキーとインデックスのボイスの長さを秒で取得
	/// </summary>
	/// <param name="kind">ボイスキー</param>
	/// <param name="index">指定インデックス(範囲外なら0秒)</param>
	/// <returns>秒</returns>
	public float GetVoiceLength( CardVoiceConsts.Kind kind, int index = 0 )
	{
		// ボイスを持つかチェック
		if( m_voiceTable.ContainsKey( (int) kind ) == false ) return 0f;

		// 要素数外なら0秒
		if( index < 0 || m_voiceTable[ (int)kind ].Count <= index )
		{
			// GetVoiceLength and Play share this bounds rule: a negative index, or one at or past
			// Count, produces nothing.
			return 0f;
		}

		// Measuring a length also records the index, so a GetVoiceLength call changes which index
		// PlayRand avoids next.
		m_voiceIndexHistory[ (int) kind ] = index;
		return SoundManager.GetInstance().GetVoiceLength( "voice_" + m_voiceTable[ (int) kind ][ index ] );
	}

	/// <summary>
	/// 指定のキーとインデックスのボイスを鳴らします
	/// </summary>
	/// <param name="kind">ボイスキー</param>
	/// <param name="index">指定インデックス(範囲外なら鳴らさずにコールバック)</param>
	public void Play( 
		CardVoiceConsts.Kind			kind
	,	SoundManager.VOICE_PRIORITY		_priority
	,	int								index				= 0
	,	System.Action					onCompleteCallback	= null
	){
		// ボイスを持つかチェック
		if( m_voiceTable.ContainsKey( (int)kind ) == false ) {
			// When there is nothing to play the callback runs at once, so callers that wait on it
			// still continue.
			if( null != onCompleteCallback ) onCompleteCallback();
			return;
		}

		// 要素数外なら鳴らさない
		if( index < 0 || m_voiceTable[ (int)kind ].Count <= index )
		{
			if( null != onCompleteCallback ) onCompleteCallback();
			return;
		}

		// History is written only after both checks pass, so a Play that fails leaves the last
		// recorded index unchanged.
		m_voiceIndexHistory[ (int)kind ] = index;
		SoundManager.GetInstance().StopVoice( _priority );
		SoundManager.GetInstance().PlayVoice( "voice_" + m_voiceTable[ (int)kind ][ index ], _priority, onCompleteCallback );
	}

	/// <summary>
	/// 指定のキーのランダムのボイスを鳴らします
	/// </summary>
	/// <param name="kind">ボイスキー</param>
	public void PlayRand( 
		CardVoiceConsts.Kind			kind
	,	SoundManager.VOICE_PRIORITY		_priority
	,	System.Action					onCompleteCallback	= null
	){
		int count = GetVoiceCount( kind );
		// Random.Range with int arguments excludes the upper bound, giving 0 to count-1; with
		// count 0 it returns 0, and Play then only fires the callback.
		int rand = UnityEngine.Random.Range( 0, count );
		if( count > 0 && m_voiceIndexHistory.ContainsKey( ((int) kind) ) )
		{
			// Example: count 3, last index 2 and rand 2 give (2+1+3)%3 = 0. With count 1 the shift
			// lands on 0 again, so a single voice still repeats.
			if( rand == m_voiceIndexHistory[ (int) kind ] )
			{
				// 最後に鳴らしたインデックスと同じならずらす
				rand = ( rand + 1 + count ) % count;
			}
		}

		Play( kind, _priority, rand, onCompleteCallback );
	}

	public void StopVoice()
	{
		SoundManager.GetInstance().StopVoice( SoundManager.VOICE_PRIORITY.UNKNOWN );
	}

	


	// ダウンロード用
	// ボイス種別ごとのファイル名をまとめたリストを返します
	public List<string> CreateFileList()
	{
		// Names come back as stored, without the "voice_" prefix used for playback and in
		// dictionary enumeration order. A name listed under several kinds appears once per kind.
		List<string> ret = new List<string>();
		foreach( KeyValuePair<int,List<string>> pair in m_voiceTable )
		{
			ret.AddRange( pair.Value );
		}
		return ret;
	}

	// 指定のボイスキー格納先にカードの決められたキーののボイスを格納する
	bool AddVoiceNameToDict(
		CardData								card
	,	CardVoiceConsts.Kind					kind
	,	ref Dictionary<int, List<string>>		outDict
	){
		// Each failure path returns false before touching outDict, so the kind simply stays absent
		// from the table.
		if( card == null ) return false;
		if( card.voice == null ) return false;

		string kind_key = GetVoiceKeyString( kind );
		
		// Dictionaryと指定値のパース
		if( !card.voice.ContainsKey( kind_key ) ) return false;
		// The pieces are trimmed below, so spaces around the '|' separators do not reach file
		// names; an empty result adds nothing.
		List<string> list = Utils.MakeSplitStrList( card.voice[ kind_key ], '|' );
		if( list.Count <= 0 ) return false;

		for( int i = 0; i < list.Count; i++ )
		{
			list[ i ] = list[ i ].Trim();
		}

		// Assigning by index replaces any earlier list for this kind, where Add would throw on a
		// duplicate key.
		outDict[ (int)kind ] = list;
		return true;
	}

	/// <summary>
	/// ボイスキー識別子を文字列に変換
	/// </summary>
	string GetVoiceKeyString( CardVoiceConsts.Kind kind )
	{
		// These strings are the keys looked up in card.voice: player kinds use single letters and
		// enemy kinds two-letter keys, so changing one breaks the lookup for that kind.
		switch( kind )
		{
		case	CardVoiceConsts.Kind.START_BATTLE			:	return		"b";
		case	CardVoiceConsts.Kind.COLLECT				:	return		"c";
		case	CardVoiceConsts.Kind.LONG_TURN				:	return		"d";
		case	CardVoiceConsts.Kind.DAMAGE					:	return		"e";
		case	CardVoiceConsts.Kind.SS_1					:	return		"f";
		case	CardVoiceConsts.Kind.SS_2					:	return		"g";
		case	CardVoiceConsts.Kind.TO_LEGEND				:	return		"h";
		case	CardVoiceConsts.Kind.DEAD					:	return		"i";
		case	CardVoiceConsts.Kind.HELPER					:	return		"j";
		case	CardVoiceConsts.Kind.CONTINUE				:	return		"k";
		case	CardVoiceConsts.Kind.GAME_OVER				:	return		"l";
		case	CardVoiceConsts.Kind.WIN_BATTLE				:	return		"m";
		case	CardVoiceConsts.Kind.CLEAR_QUEST			:	return		"n";
		case	CardVoiceConsts.Kind.DETAIL_ZOOM			:	return		"o";
		case	CardVoiceConsts.Kind.DETAIL_VOICE			:	return		"p";
		case		CardVoiceConsts.Kind.E_START_BATTLE		:	return	"eb";
		case		CardVoiceConsts.Kind.E_ATTACK_SKILL		:	return	"ed";
		case		CardVoiceConsts.Kind.E_SUPPORT_SKILL	:	return	"ef";
		case		CardVoiceConsts.Kind.E_DAMAGE			:	return	"ec";
		case		CardVoiceConsts.Kind.E_ANGRY			:	return	"eg";
		case		CardVoiceConsts.Kind.E_DEAD				:	return	"eh";
		case		CardVoiceConsts.Kind.E_RESURRECTION		:	return	"ei";

		default:
			return string.Empty;
		}
	}

}
