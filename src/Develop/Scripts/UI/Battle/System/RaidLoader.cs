/*
 * Loads everything a raid battle needs and reports the outcome once through an int callback: 1 on
 * success, 0 on failure. Request spawns a RaidPreLoad prefab to preload battle and dungeon
 * textures, then asks GameManager to download the raid asset bundles.
 * OnCompleteDownloadRaidAssetData checks each bundle category and hands each one to GameManager.
 * If the quest has event shout images, the thumbnails are fetched first, then the full images. The
 * animation event data is requested last. The preloader instance is the state shared across these
 * steps and is destroyed on success and on the asset-check failure paths.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レイドバトル用のロードクラス
/// </summary>
public class RaidLoader {
	/// <summary>
	/// Preloader spawned by the current Request; ResetPreloaderStatus destroys it and clears this
	/// field.
	/// </summary>
	private RaidPreLoad		m_raidPreloader = null;
	/// <summary>
	/// Callback for the current Request; OnCompleteAction clears it before invoking it.
	/// </summary>
	private System.Action<int>	m_onCompleteAction = null;

	/// <summary>
	/// Destroys any existing preloader object, so calling Request again never leaves an old
	/// instance alive.
	/// </summary>
	private void ResetPreloaderStatus() {
		if( m_raidPreloader != null ) {
			GameObject.Destroy( m_raidPreloader.gameObject );
			m_raidPreloader = null;
		}
	}

	/// <summary>
	/// Destroys the preloader without invoking the pending callback.
	/// </summary>
	public void Release() {
		ResetPreloaderStatus();
	}

	/// <summary>
	/// ロードを始める
	/// </summary>
	/// <param name="data">ロード対象のクエスト</param>
	/// <param name="onComplete">完了後にコールする処理</param>
	public void Request( QuestData data, System.Action<int> onComplete ) {
		// Stored before the null check so that a null quest still reports 0 through
		// OnCompleteAction.
		m_onCompleteAction = onComplete;

		if( data == null ) {
			OnCompleteAction( 0 );
			return;
		}

		// Texture paths are prefixed by folder: a b_texture entry "x" becomes "battle/x" and a
		// d_texture entry "y" becomes "dungeon/y". Null or empty names are skipped.
		List<string> needPreloadTextureNameList = new List<string>();
		foreach( var assetName in data.b_texture ) {
			if( string.IsNullOrEmpty( assetName ) ) continue;
			needPreloadTextureNameList.Add( "battle/" + assetName );
		}
		foreach( var assetName in data.d_texture ) {
			if( string.IsNullOrEmpty( assetName ) ) continue;
			needPreloadTextureNameList.Add( "dungeon/" + assetName );
		}

		ResetPreloaderStatus();
		m_raidPreloader = ((GameObject) (GameObject.Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/RaidPreLoad" ) ))).GetComponent<RaidPreLoad>();
		m_raidPreloader.transform.localPosition = Vector3.zero;
		m_raidPreloader.transform.localScale = Vector3.one;
		// The preload result is ignored: the bundle download starts whatever value LoadData
		// reports.
		m_raidPreloader.LoadData( needPreloadTextureNameList, ( _ret ) =>
		{
			GameManager.I.RequestDownloadRaidAssetData( data , (Dictionary<string, ResourceHolder> list) => {
				OnCompleteDownloadRaidAssetData( data , list );
			});
		});
	}


	/// <summary>
	/// アセットデータダウンロードが完了した
	/// </summary>
	private void OnCompleteDownloadRaidAssetData( QuestData quest , Dictionary<string, ResourceHolder> resourceHolderList ) {
		// A null or empty bundle dictionary means nothing was downloaded, so the load fails with
		// 0.
		if( resourceHolderList == null || resourceHolderList.Count <= 0 ) {
			ResetPreloaderStatus();
			OnCompleteAction( 0 );
			return;
		}

		{
			// Accumulated with &=, so once one key is missing it stays false. Later categories and
			// later loop items are then not handed to GameManager, while categories stored earlier
			// keep their values. For example, if "rea_" plus the second animation name is absent,
			// the animation list is not set, no model holders are added, and the load ends with 0.
			bool result = true;

			//-- アニメーション
			List<ResourceHolder> resourceAnimHolderList = new List<ResourceHolder>();
			for( int i = 0; i < quest.enemyAnimAssetNameList.Length; i++ ) {
				string key = "rea_" + quest.enemyAnimAssetNameList[i];
				result &= ResourceManager.IsValidAssetBundle( resourceHolderList, key );

				if( result ) {
					resourceAnimHolderList.Add( resourceHolderList[key] );
				}
			}
			if( result ) {
				GameManager.I.ResourceHolderEnemyAnimationList = resourceAnimHolderList;
			}

			//-- モデル
			List<ResourceHolder> resourceModelHolderList = new List<ResourceHolder>();
			for( int i = 0; i < quest.enemyModelAssetNameList.Length; i++ ) {
				string key = "rem_" + quest.enemyModelAssetNameList[i];
				result &= ResourceManager.IsValidAssetBundle( resourceHolderList, key );

				if( result ) {
					resourceModelHolderList.Add( resourceHolderList[key] );
				}
			}
			if( result ) {
				GameManager.I.ResourceHolderEnemyModelList = resourceModelHolderList;
			}

			//-- AIデータ
			// クエストにひとつもAIスクリプトがない場合はここで待つ必要はないため
			// 取得していなくともOKとする
			if( quest.hasAIScriptAsset ) {
				List<ResourceHolder> resoruceAIScriptHolderList = new List<ResourceHolder>();
				for( int i = 0; i < quest.aiScriptAssetNameList.Length; i++ ) {
					string key = "rai_" + quest.aiScriptAssetNameList[i];
					result &= ResourceManager.IsValidAssetBundle( resourceHolderList, key );

					if( result ) {
						resoruceAIScriptHolderList.Add( resourceHolderList[key] );
					}
				}
				if( result ) {
					GameManager.I.ResourceHolderAIScriptList = resoruceAIScriptHolderList;
				}
			}

			//-- 補充が起こる場合の敵データ
			if( quest.raidRepopEnemyAssetBundleDataList != null && quest.raidRepopEnemyAssetBundleDataList.Count > 0 ) {
				Dictionary<string, ResourceHolder> retAnimDict = new Dictionary<string, ResourceHolder>();
				Dictionary<string, ResourceHolder> retModelDict = new Dictionary<string, ResourceHolder>();
				Dictionary<string, ResourceHolder> retAIScriptDict = new Dictionary<string, ResourceHolder>();
				for( int i = 0; i < quest.raidRepopEnemyAssetBundleDataList.Count; i++ ) {
					string animKey = "rea_" + quest.raidRepopEnemyAssetBundleDataList[i].enemyAnimAssetName;
					string modelKey = "rem_" + quest.raidRepopEnemyAssetBundleDataList[i].enemyModelAssetName;
					string aiScriptKey = "rai_" + quest.raidRepopEnemyAssetBundleDataList[i].aiScriptAssetName;

					result &= ResourceManager.IsValidAssetBundle( resourceHolderList, animKey );
					result &= ResourceManager.IsValidAssetBundle( resourceHolderList, modelKey );
					result &= ResourceManager.IsValidAssetBundle( resourceHolderList, aiScriptKey );

					if( result ) {
						if( !retAnimDict.ContainsKey( animKey ) ) {
							retAnimDict.Add( animKey, resourceHolderList[animKey] );
						}
						if( !retModelDict.ContainsKey( modelKey ) ) {
							retModelDict.Add( modelKey, resourceHolderList[modelKey] );
						}
						if( !retAIScriptDict.ContainsKey( aiScriptKey ) ) {
							retAIScriptDict.Add( aiScriptKey, resourceHolderList[aiScriptKey] );
						}
					}
				}
				if( result ) {
					GameManager.I.ResourceHolderRepopEnemyAnimationDict = retAnimDict;
					GameManager.I.ResourceHolderRepopEnemyModelDict = retModelDict;
					GameManager.I.ResourceHolderRepopAIScriptDict = retAIScriptDict;
				}
			}

			//-- カメラアニメーション
			string cameraAnimKey = "rcm_" + quest.camAnimAssetName;
			result &= ResourceManager.IsValidAssetBundle( resourceHolderList, cameraAnimKey );
			if( result ) {
				GameManager.I.ResourceHolderCameraAnimation = resourceHolderList[cameraAnimKey];
			}

			//-- バトルマップ
			string battleMapKey = "rbm_" + quest.battleMapAssetName;
			result &= ResourceManager.IsValidAssetBundle( resourceHolderList, battleMapKey );
			if( result ) {
				GameManager.I.ResourceHolderBattleMap = resourceHolderList[battleMapKey];
			}

			//-- SE
			// もしかしたらSEがないクエストがあるかもしれないので合ったら追加、なかったら作成しない
			if( quest.hasAssetSE ) {
				string seKey = "rse_" + quest.seAssetName;
				result &= ResourceManager.IsValidAssetBundle( resourceHolderList, seKey );
				if( result ) {
					GameManager.I.ResourceHolderSe = resourceHolderList[seKey];
				}
			}

			//-- アバターモデル
			// もしかしたらアバターモデルがないクエストがあるかもしれないので合ったら追加、なかったら作成しない
			if( quest.hasAvatarModelAsset ) {
				string avatarModelKey = "ram_" + quest.avatarModelAssetName;
				result &= ResourceManager.IsValidAssetBundle( resourceHolderList, avatarModelKey );
				if( result ) {
					GameManager.I.ResourceHolderAvatarModel = resourceHolderList[avatarModelKey];
				}
			}

			//-- レイド限定アセット
			Dictionary<string, ResourceHolder> extraAsset = new Dictionary<string, ResourceHolder>();
			if( quest.raidExtraAssetData != null && quest.raidExtraAssetData.elementsDataList != null ) {
				for( int i = 0; i < quest.raidExtraAssetData.elementsDataList.Count; ++i ) {
					RaidExtraAssetData.ElementsData elementsData = quest.raidExtraAssetData.elementsDataList[i];
					if( elementsData == null ) {
						continue;
					}
					string _assetPrefix = string.Empty;
					// Types 1 to 3 select a prefix. Any other type leaves the prefix empty, so the
					// key is the bare asset name. The stored dictionary is keyed by the asset name
					// without the prefix.
					switch( elementsData.type ) {
					case 1: _assetPrefix = "eact_"; break;
					case 2: _assetPrefix = "es_"; break;
					case 3: _assetPrefix = "uip_"; break;
					}
					string key = _assetPrefix + elementsData.assetName;
					result &= ResourceManager.IsValidAssetBundle( resourceHolderList , key );
					if( result ) {
						extraAsset.Add( elementsData.assetName , resourceHolderList[key] );
					}
				}
				if( result ) {
					GameManager.I.ResourceHolderExtraAssetDict = extraAsset;
				}
			}

			// Any missing bundle in any category ends the load here, before any shout download.
			if( result == false ) {
				ResetPreloaderStatus();
				OnCompleteAction( 0 );
				return;
			}
		}

		// イベントシャウトの画像があればダウンロード
		if( quest.raidShoutNewLocalData != null && quest.raidShoutNewLocalData.HaveImgData() ) {
			List<string> imgList = quest.raidShoutNewLocalData.GetShoutThumbnailImgList();
			NetworkRequestManager.GetInstance().requestImagesByPath( imgList, (result, texArray) => {
				OnCompleteDownloadShoutThumbnailImg( quest, result, texArray );
			}, 0, false );
		}
		else {
			CompleteDownloadShoutAll( quest );
		}
	}

	/// <summary>
	/// Last step of a successful load: the preloader is destroyed and 1 is reported only after the
	/// animation event data for raidEfid has been requested and its callback fires.
	/// </summary>
	private void CompleteDownloadShoutAll( QuestData data ) {
		// アニメーション関係を初期化
		GameManager.I.RequestAnimEventData( data.raidEfid , () => {
			ResetPreloaderStatus();
			OnCompleteAction( 1 );
		} );
	}

	/// <summary>
	///　イベントシャウトのサムネイル画像ダウンロード完了
	/// </summary>
	private void OnCompleteDownloadShoutThumbnailImg( QuestData quest, int result, Texture2D[] texArray ) {
		// ダウンロードに失敗した
		if( !IsTextureDownloadCompleted( result, texArray ) ) {
			// Reports 0 here; the preloader object is not destroyed on this path.
			OnCompleteAction( 0 );
			return;
		}
		GameManager.I.SetEventShoutThumbnailImg( CreateTextureDict( quest , texArray ) );

		// Full-size images are requested only after the thumbnails have been stored.
		List<string> imgList = quest.raidShoutNewLocalData.GetShoutImgList();
		NetworkRequestManager.GetInstance().requestImagesByPath( imgList, (imgListResult, imgListTexArray) => {
			OnCompleteDownloadShoutlImg( quest, imgListResult, imgListTexArray );
		}, 0, false );
	}

	/// <summary>
	///　イベントシャウトの画像ダウンロード完了
	/// </summary>
	private void OnCompleteDownloadShoutlImg( QuestData quest, int result, Texture2D[] texArray ) {
		// ダウンロードに失敗した
		if( !IsTextureDownloadCompleted( result, texArray ) ) {
			OnCompleteAction( 0 );
			return;
		}
		GameManager.I.SetEventShoutImg( CreateTextureDict(quest, texArray) );

		// Both image sets are stored before the load continues to the animation data step.
		CompleteDownloadShoutAll( quest );
	}

	/// <summary>
	/// テクスチャのダウンロードに成功したか確認
	/// </summary>
	/// <param name="result"></param>
	/// <param name="texArray"></param>
	/// <returns></returns>
	private bool IsTextureDownloadCompleted( int result, Texture2D[] texArray ) {
		// A negative result code, a null array or an empty array counts as a failed download.
		if( result < 0
		|| texArray == null
		|| texArray.Length <= 0
		) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// shoutID;Texture2Dの辞書を作成
	/// </summary>
	private Dictionary<int, Texture2D> CreateTextureDict( QuestData quest, Texture2D[] texArray ) {
		Dictionary<int, Texture2D> retDict = new Dictionary<int, Texture2D>();
		for( int i = 0; i < texArray.Length; i++ ) {
			// Relies on the textures arriving in the same order as the requested list: texture i
			// is keyed by the shout ID at index i.
			retDict.Add( quest.raidShoutNewLocalData.GetshoutIDByIdx( i ), texArray[i] );
		}
		return retDict;
	}

	/// <summary>
	/// ロードが完了したことを知らせる
	/// </summary>
	private void OnCompleteAction( int result ) {
		// The field is cleared before the call, so each Request reports at most once. A Request
		// made from inside the callback keeps its new callback.
		if( m_onCompleteAction != null ) {
			var temp = m_onCompleteAction;
			m_onCompleteAction = null;
			temp( result );
		}
	}
}
