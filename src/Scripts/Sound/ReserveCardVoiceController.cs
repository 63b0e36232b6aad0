/*
 * Holds one reserve card's tap voice names, grouped by VoiceType, and plays them through
 * SoundManager. Setup parses the card's voice dictionary into m_voiceTable, and CreateFileList
 * flattens that table for download. Play and PlayRand choose an entry, and Play records the last
 * index per type so that PlayRand can avoid an immediate repeat. Until Setup has filled the table,
 * Play only invokes the callback and CreateFileList returns an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReserveCardVoiceController
{
	/// <summary>
	/// レアコインボタン用ボイスの種類
	/// </summary>
	public enum VoiceType
	{
		VoiceTypeIconTapVoice = 0,	// アイコンのタップ音声
		VoiceTypeImgTapVoice,		// カードイメージのタップ音声
	};

	int								m_cardId = 0;
	/// <summary>
	/// Keyed by (int)VoiceType; each list holds the trimmed names from one '|'-separated field.
	/// </summary>
	Dictionary<int, List<string>>	m_voiceTable		= new Dictionary<int, List<string>>();
	/// <summary>
	/// Last index played for each type, written only by Play.
	/// </summary>
	Dictionary<int, int>			m_voiceIndexHistory	= new Dictionary<int, int>();
	//-------------------------------------------------------

	public int		CardID { get { return m_cardId; } }

	/// <summary>
	/// ユーザーレアコイン情報を元に音声コントローラのセットアップ
	/// </summary>
	/// <param name="reserveCardData">レアコインデータ</param>
	public void Setup(
		ReserveCardData reserveCardData
	){
		if( reserveCardData == null ) return;

		m_cardId = reserveCardData.cardID;

		// ボイスキー情報を設定する
		m_voiceTable.Clear();
		// The table was cleared above, so a card without voices leaves it empty and later playback
		// only calls back.
		if( reserveCardData.voice == null || reserveCardData.voice.Count <= 0 ) return;

		// タップ:アイコン(tapVoiceAsset)
		m_voiceTable[ (int)VoiceType.VoiceTypeIconTapVoice ] = AddVoiceNameToDict(
			reserveCardData
		,	"tapVoiceAsset"
		);

		// タップ:カードイメージ(tapVoiceAsset_2)
		m_voiceTable[ (int)VoiceType.VoiceTypeImgTapVoice ] = AddVoiceNameToDict(
			reserveCardData
		,	"tapVoiceAsset_2"
		);
	}

	// 指定のボイスキー格納先にカードの決められたキーののボイスを格納する
	List<string> AddVoiceNameToDict(
		ReserveCardData		reserveCardData
	,	string				voiceType
	){
		List<string> ret = new List<string>();

		// A missing key returns an empty list that is still stored, so Play finds the type but
		// rejects every index.
		if( !reserveCardData.voice.ContainsKey( voiceType ) )	return ret;

		// CVを切り出してリストに格納
		// Dictionaryと指定値のパース
		List<string> list = Utils.MakeSplitStrList( reserveCardData.voice[ voiceType ], '|' );
		if( list.Count <= 0 )									return ret;

		for( int i = 0; i < list.Count; i++ )
		{
			// Trimming turns "a | b" into "a" and "b", matching the bare names used for download.
			list[ i ] = list[ i ].Trim();
			ret.Add(list[ i ]) ;
		}
		return ret;
	}

	/// <summary>
	/// 指定のキーとインデックスのボイスを鳴らします
	/// </summary>
	/// <param name="type">ボイスキー</param>
	/// <param name="index">指定インデックス（範囲外なら鳴らさずにコールバック）</param>
	/// <param name="onCompleteCallback"></param>
	public void Play( 
		ReserveCardVoiceController.VoiceType				type
	,	SoundManager.VOICE_PRIORITY		_priority
	,	int								index				= 0
	,	System.Action					onCompleteCallback	= null
	){
		// ボイスを持つかチェック
		if( m_voiceTable.ContainsKey( (int)type ) == false ) {
			if( onCompleteCallback != null ) onCompleteCallback();
			return;
		}

		// 要素数外なら鳴らさない
		if( index < 0 || m_voiceTable[ (int)type ].Count <= index )
		{
			if( onCompleteCallback != null ) onCompleteCallback();
			return;
		}

		// Recorded before playing so that the next PlayRand can skip this index.
		m_voiceIndexHistory[ (int)type ] = index;
		// Stops any voice on the same priority so the new one replaces it.
		SoundManager.GetInstance().StopVoice( _priority );
		// The "voice_" prefix is added only here, while CreateFileList returns names without it.
		SoundManager.GetInstance().PlayVoice( "voice_" + m_voiceTable[ (int)type ][ index ], _priority, onCompleteCallback );
	}

	/// <summary>
	/// 指定のキーのランダムのボイスを鳴らします
	/// </summary>
	/// <param name="type">ボイスキー</param>
	public void PlayRand( 
		ReserveCardVoiceController.VoiceType				type
	,	SoundManager.VOICE_PRIORITY		_priority
	,	System.Action					onCompleteCallback	= null
	){
		int count = 0;
		if( m_voiceTable.ContainsKey( (int)type ) )
		{
			count = m_voiceTable[ (int)type ].Count;
		}
		// The integer Range excludes the upper bound, so the result is 0 to count-1.
		int rand = UnityEngine.Random.Range( 0, count );
		if( m_voiceIndexHistory.ContainsKey( ((int) type) ) )
		{
			if( rand == m_voiceIndexHistory[ (int) type ] )
			{
				// 最後に鳴らしたインデックスと同じならずらす
				rand = ( rand + 1 + count ) % count;
			}
		}

		Play( type, _priority, rand, onCompleteCallback );
	}

	/// <summary>
	/// ダウンロード用リスト。ボイス種別ごとのファイル名をまとめたリストを返します
	/// </summary>
	public List<string> CreateFileList()
	{
		List<string> ret = new List<string>();
		foreach( KeyValuePair<int,List<string>> pair in m_voiceTable )
		{
			ret.AddRange( pair.Value );
		}
		return ret;
	}

	public void StopVoice()
	{
		// Passes UNKNOWN priority rather than the priority that Play used.
		SoundManager.GetInstance().StopVoice( SoundManager.VOICE_PRIORITY.UNKNOWN );
	}
}
