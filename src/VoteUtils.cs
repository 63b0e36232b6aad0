/*
 * Groups static helpers for the vote feature. Path builders wrap an image name in a fixed folder
 * and mostly a ".png" extension. Voice helpers read an entry's voiceDict, where a value may join
 * several file names with '|'; ParseFileNameFromConcateString splits and trims these for
 * StartDownloadVoice and PlayEntryVoice. Download starters hand asset-bundle loads to
 * ResourceManager and voice loads to SoundManager. The lookups and searches return null for a null
 * entry, dictionary or list and for a missing key, and the id mappings fall back to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// VOTE用のユーティリティクラス.
/// </summary>
public static class VoteUtils
{
	public static string GetEntryPath( string imgName )
	{
		// Example: "a" gives "vote/entry/a.png"; the builders below follow the same pattern with
		// their own folder.
		return "vote/entry/" + imgName + ".png";
	}
	
	public static string GetImgPath( string imgName )
	{
		return "contest/" + imgName + ".png";
	}
	
	public static string GetNameImgPath( string imgName )
	{
		return "contest/name/" + imgName + ".png";
	}
	
	public static string GetVoteImgPath( string imgName )
	{
		return "contest/vote/" + imgName + ".png";
	}
	
	public static string GetEntryImgPath( string imgName )
	{
		return "contest/entry/" + imgName + ".png";
	}
	
	public static string GetMainImgPath( string imgName )
	{
		return "contest/detail/" + imgName + ".png";
	}
	
	public static string GetTicketImgPath( string imgName )
	{
		return "gacha/button/" + imgName + ".png";
	}

	public static string GetAnsImgPath(string imgName)
	{
		return "event/areaEvent/" + imgName + ".png";
	}
	
	/// <summary>
	/// voiceBundleName取得
	/// voiceのkeyを指定するとき、使用
	/// </summary>
	/// <returns>The string from concate.</returns>
	public static string GetVoiceBandleName( VoteEvData.EntryInfo entryInfo, string key )
	{
		// Returns the raw dictionary value, which may still hold several '|'-joined names. Returns
		// null for a null entry, a null dictionary or a missing key.
		if( null == entryInfo )
		{
			return null;
		}
		
		var voiceDict = entryInfo.voiceDict;
		if( null == voiceDict )	
		{
			return null;
		}
		
		if( voiceDict.ContainsKey(key) )
		{
			return voiceDict[key];
		}
		return null;
	}

	/// <summary>
	/// エフェクト・アクトアセットファイルのダウンロードをキューイングする
	/// </summary>
	/// <param name="nameVersionPair"></param>
	/// <param name="onComplete"></param>
	public static void StartDownloadEffectActAssetBundle(Dictionary<string,int> nameVersionPair, ResourceManager.DelegateComplete onComplete)
	{
		// Builds one LoadCommand per pair with the "voevm_" prefix, so the keys in the loaded list
		// carry that prefix. Any exception while building or handing off switches to the FATAL
		// scene, and onComplete is then not called from here.
		try
		{
			List<LoadCommand> lc_list = new List<LoadCommand>();
			foreach( var pair in nameVersionPair )
			{
				string asset_name = "voevm_" + pair.Key;
				int asset_version = pair.Value;
				var lc = new LoadCommand( asset_name, asset_version, string.Empty );
				lc_list.Add( lc );
			}
			ResourceManager rm = EL_Singleton<ResourceManager>.GetInstance();
			rm.Load( lc_list, onComplete );
		}
		catch( Exception )
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	public static AssetFileData GetVoiceBandleFileData( VoteEvData.EntryInfo entryInfo, string key )
	{
		// Uses the same checks as GetVoiceBandleName, but wraps the raw value together with the
		// entry's voiceVersiton.
		if( null == entryInfo )
		{
			return null;
		}
		
		var voiceDict = entryInfo.voiceDict;
		if( null == voiceDict )	
		{
			return null;
		}
		
		if( voiceDict.ContainsKey(key) )
		{
			return new AssetFileData( voiceDict[ key ], entryInfo.voiceVersiton );
		}
		return null;
	}

	/// <summary>
	/// 投票キャラクタの音声データダウンロード
	/// </summary>
	/// <param name="entryInfoList"></param>
	/// <param name="voiceKeys"></param>
	/// <param name="onEnd"></param>
	public static void StartDownloadVoice(List<VoteEvData.EntryInfo> entryInfoList, List<string> voiceKeys, Action<int> onEnd)
	{
		// Collects one AssetFileData per file name, for every entry and every key, using the
		// entry's voiceVersiton.
		var assetFileDataList = new List<AssetFileData>();

		var fileList = new List<string>();


		foreach (var entryInfo in entryInfoList)
		{
			// Null entries are skipped. A null voiceKeys skips every entry, so an empty set is
			// requested.
			if (entryInfo == null || voiceKeys == null)
			{
				continue;
			}
			
			foreach (var voiceKey in voiceKeys)
			{
				// ParseFileNameFromConcateString either clears this list or replaces it through
				// ref, so it holds only the current key's files.
				fileList.Clear();
				ParseFileNameFromConcateString( entryInfo.voiceDict, voiceKey, ref fileList );
                if (fileList.Count < 1)
                {
                    continue;
                }

				foreach (var file in fileList)
				{
					AssetFileData afd = new AssetFileData(file, entryInfo.voiceVersiton);
					if (afd != null)
					{
						assetFileDataList.Add(afd);
					}
				}
			}
		}

		//リストから同一のAssetFileDataを削除
		HashSet<AssetFileData> assetFileDataHashset = new HashSet<AssetFileData>(assetFileDataList);

		// The HashSet merges only items that AssetFileData's Equals and GetHashCode treat as
		// equal. The download uses the UI voice group, and onEnd receives the resulting state when
		// it is not null.
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(assetFileDataHashset, SoundManager.VOICE_GROUP.UI, ( state ) => 
		{
			if( null != onEnd )
			{
				onEnd.Invoke(state);
			}
		}, true);
	}
	/// <summary>
	/// 文字列分解.
	/// </summary>
	public static void ParseFileNameFromConcateString( Dictionary<string, string> nameDict,
	                                                   string key,
	                                                   ref List<string> list )
	{
		// A missing key empties the caller's list and returns, so callers see Count 0.
		if( !nameDict.ContainsKey( key ) )
		{
			list.Clear();
			return;
		}

		// 音声ファイルが複数ある場合を想定して | で分割
		list = Utils.MakeSplitStrList( nameDict[key], '|' );

		// もし空要素が入っていた場合
		// Q.ファイル名にスペースを入れる？
		// A. そんなことはない
		if (list.Count <= 0) { return; }

		// Trims each name, so pieces such as "v01 " and " v02" become "v01" and "v02".
		for (int i = 0; i < list.Count; ++i)
		{
			list[i] = list[i].Trim();
		}
	}

	/// <summary>
	/// キャラクターの音声を再生.
	/// </summary>
	/// <param name="entryInfo">Entry info.</param>
	/// <param name="key">Key.</param>
	public static void PlayEntryVoice(VoteEvData.EntryInfo entryInfo, string key)
	{
		// entryInfo itself must be non-null; only the dictionary is checked.
		var voiceDict = entryInfo.voiceDict;
		if( null == voiceDict )	
		{
			return;
		}
		
		List<string> list = new List<string>();
		
		if( voiceDict.ContainsKey( key ) )
		{
			ParseFileNameFromConcateString( voiceDict, key, ref list );
			
			if( 0 < list.Count )
			{
				// Random.Range on ints excludes the upper bound, so 3 names give index 0, 1 or 2
				// with equal chance. The sound played is "voice_" followed by the chosen name.
				int index = UnityEngine.Random.Range( 0, list.Count );
				EL_Singleton<SoundManager>.GetInstance()
				.PlayVoice("voice_"
				           + list[index],
				           SoundManager.VOICE_GROUP.UI,
				           SoundManager.VOICE_PRIORITY.PLAYER);
			}
		}
	}

	public static void PlayEntryVoice(Dictionary<string, AssetFileData> _voiceDict, string key)
	{
		var voiceDict = _voiceDict;
		if( null == voiceDict )	
		{
			return;
		}

		if (voiceDict.ContainsKey(key))
		{
			// Plays "voice_" plus the stored FileName without a voice group argument; a null
			// dictionary or a missing key does nothing.
			EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_"
				+ voiceDict[key].FileName,
				SoundManager.VOICE_PRIORITY.PLAYER);
		}
	}

	public static void ReleaseVoice()
	{
		// Releases the UI voice group, the group used by StartDownloadVoice and the first
		// PlayEntryVoice.
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.UI);
	}


	/// <summary>
	/// イベントクエストエリアアイコン画像パスを返す
	/// </summary>
	/// <returns>The quest area icon path.</returns>
	public static string GetEventQuestAreaIconPath(string imgName)
	{
		// Unlike the other builders, no extension is appended.
		return "area/icon/" + imgName;
	}
	
	public static string GetSpecialStageIconPath( string imgName )
	{
		return "stage/icon/" + imgName + ".png";
	}
	
	/// <summary>
	/// エリアIDからコンテストIDへの変換
	/// </summary>
	public static int GetContestIdByAreaId( int areaId )
	{
		// Only area 10000 maps to contest 1; every other id gives 0.
		int contestId = 0;

		//ちょまぐ
		if( 10000 == areaId )
		{
			contestId = 1;
		}
		
		return contestId;
	}

	/// <summary>
	/// コンテストIDへの変換
	/// </summary>
	public static int GetContestIdByEventAreaType(int eventAreaType)
	{
		// Only KONY maps to 2; every other value, including undefined ones, gives 0.
		int contestId = 0;
		
		var eatEnum = (Consts.EVENT_AREA_TYPE)eventAreaType;
		switch( eatEnum ) {
			case Consts.EVENT_AREA_TYPE.KONY:
			{
				contestId = 2;
			}
			break;
		}
		
		return contestId;
	}
	
	/// <summary>
	/// 投票用のエントリー情報を検索する.
	/// </summary>
	/// <returns>The entry info by chara identifier.</returns>
	/// <param name="charaID">Chara I.</param>
	public static VoteEvData.EntryInfo SearchEntryInfoByCharaId( int charaID )
	{
		// Scans the vote infos in list order and returns the first entry with the id; returns null
		// when GameManager holds no data.
		var data = EL_Singleton<GameManager>.GetInstance().VoteEvData;
		if( null == data )
		{
			return null;
		}
		
		foreach( var voteInfo in data.voteInfoList )
		{
			foreach( var entryInfo in voteInfo.entryInfoList )
			{
				if( entryInfo.id == charaID )
				{
					return entryInfo;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// 投票用のエントリー情報を検索する.
	/// </summary>
	/// <returns>The entry info by chara identifier.</returns>
	/// <param name="charaId">Chara I.</param>
	public static VoteEvData.EntryInfo SearchEntryInfoByCharaId(int charaId, List<VoteEvData.EntryInfo> entryList)
	{
		if ( null == entryList)
		{
			return null;
		}

		// First match wins; an empty list returns null.
		foreach (var entryInfo in entryList)
		{
			if (entryInfo.id == charaId)
			{
				return entryInfo;
			}
		}

	

		return null;
	}

	/// <summary>
	/// ランキング情報を検索する.
	/// </summary>
	/// <returns>The vote info by identifier.</returns>
	/// <param name="id">Identifier.</param>
	public static VoteEvData.RankingInfo SearchRankingInfoById( int id, List<VoteEvData.RankingInfo> rankingInfoList )
	{
		if ( null == rankingInfoList )
		{
			return null;
		}
		
		// Matches on charaId, and the first match wins.
		foreach( var voteInfo in rankingInfoList )
		{
			if( voteInfo.charaId == id )
			{
				return voteInfo;
			}
		}
		
		return null;
	}
	
	public static bool IsVoteStation( string assetName )
	{
		// Exact, case-sensitive comparison, so null gives false.
		return "VoteAsset" == assetName;
	}
	
	public static bool IsVoteResult( string assetName )
	{
		// Null or empty names give false before the comparison.
		if( string.IsNullOrEmpty( assetName ) )
		{
			return false;
		}
		return "VoteResult" == assetName;
	}

	public static bool IsStateNew(int state)
	{
		// Only 1 counts as new.
		return 1 == state;
	}
	
	public static int GetContestTypeByContestId( int contestId )
	{
		int type = 0;
		// ChroMagV gives 1, Kony gives 2, and any other id gives 0.
		switch( (Consts.CONTEST_INDEX)contestId )
		{
		case Consts.CONTEST_INDEX.ChroMagV:
			type = 1;
			break;
		case Consts.CONTEST_INDEX.Kony:
			type = 2;
			break;
		default:
			break;
		}
		return type;
	}
}
