#define TestGenericInside
#define UsePassError_ForTestApp
#define ReleaseSystemUseNewHttp
#if ReleaseSystemUseNewHttp
#undef UseHttpClient
#endif //ReleaseSystemUseNewHttp

using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;


using System.Net.Sockets;



#if CRIWARE
#pragma warning disable 618
using CriWare;
#endif

public partial class GameManager : EL_Singleton<GameManager>
{
	public void requestLoadGuildBannerImage()
	{
		List<string > path = new List<string>();
		if ( pvnEvData != null )
		{
			path.Add( "pvn/banner/" + pvnEvData.imgName + ".png" );
		}
		if ( pvnOlyEvData != null )
		{
			path.Add( "pvn/banner/" + pvnOlyEvData.imgName + ".png" );
		}
		if ( pvnEvPresent != null )
		{
			path.Add( "pvn/banner/" + pvnEvPresent.bannerImg + ".png" );
		}
		if ( m_pvnEvPresentTotal != null )
		{
			path.Add( "pvn/banner/" + m_pvnEvPresentTotal.bannerImg + ".png" );
		}
		if ( m_pvnEvTeamPresent != null )
		{
			path.Add( "pvn/banner/" + m_pvnEvTeamPresent.bannerImg + ".png" );
		}
		if ( m_pvnEvPresentPersonal != null && 0 < m_pvnEvPresentPersonal.Count ){
			foreach ( PvnEventPresentPersonalData personal in m_pvnEvPresentPersonal ){
				path.Add( "pvn/banner/" + personal.bannerImg + ".png" );
			}
		}
		
		string pathList = string.Empty;
		foreach ( string p in path )
		{
			pathList += p + System.Environment.NewLine;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(
			path.ToArray(),
			new NetworkRequestManager.RecievedAllTextures( loadGuildBannerImageComplete )
		);
	}
	public void loadGuildBannerImageComplete( int result, Texture2D[] texList  )
	{
		if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if (DialogManager.RESULT_NO == _result)
						EL_Singleton<GameManager>.GetInstance().ChangeScene( SceneState.FATAL );
					else
						requestLoadGuildBannerImage();
				}
			);

			return;
		}

		int tex_i = 0;
		//イベントバナー
		m_texPvnEvPersonalBanner.Clear();

		if ( pvnEvData != null )
		{
			m_texPvnEvBanner = texList[tex_i];
			++tex_i;
		}
		if ( pvnOlyEvData != null )
		{
			m_texPvnEvOBanner = texList[tex_i];
			++tex_i;
		}
		if ( pvnEvPresent != null )
		{
			m_texPvnEvPresentBanner = texList[tex_i];
			++tex_i;
		}
		if ( m_pvnEvPresentTotal != null )
		{
			m_texPvnEvTotalBanner = texList[tex_i];
			++tex_i;
		}
		//個人、ギルド対抗バナー画像
		if ( m_pvnEvTeamPresent != null )
		{
			m_texPvnEvTeamPresent = texList[tex_i];
			++tex_i;
		}
		if ( m_pvnEvPresentPersonal != null && 0 < m_pvnEvPresentPersonal.Count ){
			for ( int i = tex_i; i < texList.Length; ++i )
			{
				m_texPvnEvPersonalBanner.Add( texList[i] );
			}
			tex_i += texList.Length;
		}
		//共闘イベント用リクエスト
		if( m_raidPresentTotal == null )
		{
			CurrentState = State.CHANGE_SCENE;
		}
		else
		{
			requestLoadRaidBannerImage();
		}
	}
	
	public void requestLoadRaidBannerImage()
	{
		List<string > path = new List<string>();
		if ( m_raidPresentTotal != null )
		{
			path.Add( "coopraid/banner/" + m_raidPresentTotal.bannerImg + ".png" );
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(
			path.ToArray(),
			new NetworkRequestManager.RecievedAllTextures( loadRaidBannerImageComplete )
		);
	}
	public void loadRaidBannerImageComplete( int result, Texture2D[] texList  )
	{
		if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if (DialogManager.RESULT_NO == _result)
						EL_Singleton<GameManager>.GetInstance().ChangeScene( SceneState.FATAL );
					else
						requestLoadRaidBannerImage();
				}
			);
			return;
		}

		if ( 0 < texList.Length ){
			m_texRaidTotalBanner = texList[0];
		}
		CurrentState = State.CHANGE_SCENE;
	}

	// プレゼントBOXのデータリストを取得（他ゲームからきたプレゼント用　＋　フィルター対応）
	public void requestNewPresentList(int _page, OnRequestPresentListDelegate handle = null)
	{
		PlayersStatus pData = EL_Singleton<PlayersStatus>.GetInstance();
		this.present_page = _page;
		this.onRequestPresentListDelegate = handle;
		NetworkRequestManager.GetInstance().RequestNewPresentBoxList(AbstractNetworkAction.userId, _page,
			pData.presentFilterCategoryID,
			pData.presentFilterAttr,
			pData.presentFilterEvolType,
			this.DelegateNewPresentList);
	}

	public void DelegateNewPresentList(int result, int total, int pageMax, System.Collections.ArrayList list, int filterTotal)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if (DialogManager.RESULT_NO == _result)
						ChangeScene( SceneState.FATAL );
					else
					{
						PlayersStatus pData = EL_Singleton<PlayersStatus>.GetInstance();
						NetworkRequestManager.GetInstance().RequestNewPresentBoxList(AbstractNetworkAction.userId, present_page,
							pData.presentFilterCategoryID,
							pData.presentFilterAttr,
							pData.presentFilterEvolType,
							DelegateNewPresentList);
					}
				}
			);
			return;
		}

		presentList = (list != null) ? list : new System.Collections.ArrayList();
		presentPageMax = pageMax;
		presentNum = total;
		presentFilterTotal = filterTotal;
		presentTextureIndex = new System.Collections.ArrayList();

		AtlasBundleManager aMngr = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (aMngr != null)
			aMngr.DestroyAtlasTextureHavingNoReferenceCount();
		Resources.UnloadUnusedAssets();

		presentTexture = new List<Texture2D>();
		System.Collections.ArrayList requestImgPathList = new System.Collections.ArrayList();

		for (int i = 0; i < presentList.Count; i++)
		{
			PresentData data = (PresentData)presentList[i];
			// カード
			if (data.type == (int)Consts.PRESENT_TYPE.CARD )
			{
				string cardImagePath = Cards.GetImagePath(data.card.smallImg);
				requestImgPathList.Add(cardImagePath);
				presentTextureIndex.Add(i);
			}
			if( data.type == (int)Consts.PRESENT_TYPE.STAMP )
			{
				//ゲーム内部ID(cardId)とマスターデータ項目名が混合しているため、こうしている。
				string stampImage = Utils.GetStampShoutImagePath(data.shout.image);
				requestImgPathList.Add( stampImage );
				presentTextureIndex.Add( i );
			}
		}

		string[] pathList = new string[requestImgPathList.Count];
		for (int i = 0; i < pathList.Length; i++)
		{
			pathList[i] = (string)requestImgPathList[i];
		}

		if (pathList.Length <= 0)
		{
			//サーバから来たプレゼントがカード無し（拠点、BP）だった場合
			for (int i = 0; i < presentList.Count; i++)
			{
				Texture2D tex = new Texture2D(1, 1);
				presentTexture.Add(tex);
			}
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
		}
		else
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(
				pathList,
				new NetworkRequestManager.RecievedAllTextures(DelegatePresentTexture)
			);
		}
	}

	// プレゼントBOXのデータリストを取得
	public void requestPresentList(int _page, OnRequestPresentListDelegate handle = null )
	{
		this.present_page = _page;
		this.onRequestPresentListDelegate = handle;
		NetworkRequestManager.GetInstance().requestPresentList(AbstractNetworkAction.userId, present_page,
			this.DelegatePresentList);
	}
	private void DelegatePresentList(int result, int total, int pageMax, System.Collections.ArrayList list)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
			    {
					if (DialogManager.RESULT_NO == _result)
						ChangeScene( SceneState.FATAL );
					else
						NetworkRequestManager.GetInstance().requestPresentList(AbstractNetworkAction.userId, present_page,
							DelegatePresentList);
				}
			);
			return;
		}

		presentList = (list != null) ? list : new System.Collections.ArrayList();
		presentPageMax = pageMax;
		presentNum = total;
		presentTextureIndex = new System.Collections.ArrayList();

		AtlasBundleManager aMngr = EL_Singleton<AtlasBundleManager>.GetInstance();
		if (aMngr != null)
			aMngr.DestroyAtlasTextureHavingNoReferenceCount();
		Resources.UnloadUnusedAssets();

		presentTexture = new List<Texture2D>();
		System.Collections.ArrayList requestImgPathList = new System.Collections.ArrayList();

		for (int i = 0; i < presentList.Count; i++)
		{
			PresentData data = (PresentData)presentList[i];
			// カード
			if (data.type == (int)Consts.PRESENT_TYPE.CARD)
			{
				string cardImagePath = Cards.GetImagePath(data.card.smallImg);
				requestImgPathList.Add (cardImagePath);
				presentTextureIndex.Add(i);
			}
		}

		string[] pathList = new string[requestImgPathList.Count];
		for (int i = 0; i < pathList.Length; i++) {
			pathList [i] = (string)requestImgPathList[i];
		}

		if (pathList.Length <= 0) {
			//サーバから来たプレゼントがカード無し（拠点、BP）だった場合
			for (int i = 0; i < presentList.Count; i++) {
				Texture2D tex = new Texture2D (1, 1);
				presentTexture.Add (tex);
			}
			EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData (DelegatePresentUserStatus);
		} else {
			NetworkRequestManager.GetInstance().requestImagesByPath(
				pathList,
				new NetworkRequestManager.RecievedAllTextures (DelegatePresentTexture)
			);
		}
	}
	
	private void DelegatePresentTexture(int result, Texture2D[] textureArray)
	{
		int texIndex = 0;
		for (int index = 0; index < presentList.Count; index++) {

			int presentTexIndex = (textureArray == null || texIndex >= textureArray.Length) ? -1 : (int)presentTextureIndex[texIndex];
			if (index == presentTexIndex) {
				Texture2D texture = textureArray [texIndex];
				presentTexture.Add (texture);
				++texIndex;
			} else {
				Texture2D tex = new Texture2D (1, 1);
				presentTexture.Add(tex);
			}
		}
		EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
	}

	private void DelegatePresentUserStatus(int result)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if (DialogManager.RESULT_NO == _result)
						ChangeScene( SceneState.FATAL );
					else
						EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(DelegatePresentUserStatus);
				}
			);

			return;
		}

		if (onRequestPresentListDelegate != null) {
			onRequestPresentListDelegate ();
			onRequestPresentListDelegate = null;
		}
	}

	private void DelegateTutorialChoosingCardList(int result, System.Collections.ArrayList userCardDataList)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if( DialogManager.RESULT_NO == _result )
						ChangeScene( GameManager.SceneState.FATAL );
					else
						NetworkRequestManager.GetInstance().requestTutorialChoosingCardList(DelegateTutorialChoosingCardList);
				}
			);

			return;
		}

		tutorialChoosingCardList = userCardDataList;
		if (tutorialChoosingCardList.Count > 0)
		{
			string[] pathList = new string[tutorialChoosingCardList.Count];
			for (int index = 0; index < pathList.Length; index++)
			{
				UserCardData cardData = (UserCardData)tutorialChoosingCardList[index];
				pathList[index] = Cards.GetImagePath(cardData.middleImg);
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath(
				pathList,
				new NetworkRequestManager.RecievedAllTextures(DelegateTutorialChoosingCardTexture)
			);
		}
		else
		{
			CurrentState = State.CHANGE_SCENE;
		}
	}
	
	private void DelegateTutorialChoosingCardTexture(int result, Texture2D[] textureArray)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if( DialogManager.RESULT_NO == _result )
						ChangeScene( GameManager.SceneState.FATAL );
					else
						DelegateTutorialChoosingCardList(0, tutorialChoosingCardList);
				}
			);

			return;
		}

		Utils.DestroyTexture(ref tutorialChoosingCardTexture);
		tutorialChoosingCardTexture = textureArray;
		
		CurrentState = State.CHANGE_SCENE;
	}
	
	/// <summary>
	/// シリアルリクエストデリゲート
	/// </summary>
	/// <param name="serialList">シリアルリスト</param>
	public void DelegateSerialList(int status, List<SerialData> serialList)
	{
		if (status == -1 || status >= 0 )
		{
			serialDataList = (serialList != null) ? serialList : new List<SerialData>();
			CurrentState = State.CHANGE_SCENE;
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, status, delegate(int _result)
				    {
						if (DialogManager.RESULT_NO == _result)
							ChangeScene( GameManager.SceneState.FATAL );
						else
							NetworkRequestManager.GetInstance().requestSendSerialList(DelegateSerialList);
					}
				);
		}
	}
	
	/// <summary>
	/// クエストリザルトデリゲート
	/// </summary>
	/// <param name="result">リザルト有効判定　0>= の場合 有効</param>
	/// <param name="_qReward">クエスト完了によって得る報酬を</param>
	/// <param name="_sReward">スコアを規定値まで取ることによって発生する報酬</param>
	/// <param name="_aReward">広告を見ることによって得られる報酬</param>
	/// <param name="_tReward">宝箱から取れる報酬</param>
	/// <param name="_user">レスポンスされるユーザーステータス</param>
	/// <param name="levelDataList">レベルアップしてればデータが入る</param>
	/// <param name="actScoreQuestData">GoodActionのクエストの報告</param>
	/// <param name="evaEventResultData">イベントクエストのリザルト</param>
	private void DelegateQuestResult( int result
	                                , RewardData _qReward
	                                , RewardData _sReward
	                                , RewardData _aReward
	                                , RewardData _tReward
	                                , RewardAdData adData
	                                , UserStatusData _user
	                                , System.Collections.ArrayList levelDataList
	                                , SubmissionReceiveData  smRecvData = null
	                                , EvDungeonPointData evDungeonPointData = null
	                                , ActScoreQuestData actScoreQuestData = null
	                                , EventResultData evaEventResultData = null
	                                , EventPictBookResultData eventPictBookResultData = null
	                                , AdditionalResultUesrStatusData addResultUserStatusData = null
	                                , int overwriteParcialLimitType = -1)
	{
		
		if ( result < 0 )
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}
		
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.SetDisableResume();
		GameManager gManager = EL_Singleton<GameManager>.GetInstance();
		gManager.SetGotoOutGame(true);
		
		if( _tReward != null )
		{
			for( int index = 0; index < _tReward.treasureList.Count; index ++ )
			{
				_tReward.treasureList[index] = true;
			}
		}
		
		if( _qReward != null && _tReward !=null )
		{
			_qReward.exp += _tReward.exp;
			_qReward.money += _tReward.money;
			_qReward.crystal += _tReward.crystal;
			_qReward.cardDataList.AddRange( _tReward.cardDataList );
			_qReward.treasureList.AddRange( _tReward.treasureList );
			
			this.questReward = _qReward;
		}
		else if( _qReward != null && _tReward == null )
		{
			this.questReward = _qReward;
		}
		else if( _qReward == null && _tReward != null )
		{
			this.questReward = _tReward;
		}
		
		pvnEvResultData = null;
		m_defRewardData = null;
		m_defDamageRankingData = null;
		m_raidSmResultRecvData = null;
		
		m_rewardAdData = adData;
		
		this.m_completeSubmissionStageId = 0;
		
		this.m_submissionRecvData = smRecvData;
		if ( smRecvData != null ){
			this.m_completeSubmissionStageId = smRecvData.compStageId;
		}
		
		m_evDungeonPointData = evDungeonPointData;
		m_actScoreQuestData = actScoreQuestData;
		m_eveEventResultData = evaEventResultData;
		m_eventPictBookResultData = eventPictBookResultData;
		m_addResultUserStatusData = addResultUserStatusData;
		
		m_overwriteLimitType = overwriteParcialLimitType;
		
		this.questLevelUp = levelDataList;
		
		playerStatus.SetUserStatusData(_user);
		
		if( evDungeonPointData != null && evDungeonPointData.pointImageName != null )
		{
			string[] pathList = new string[1] { "gacha/button/" + evDungeonPointData.pointImageName + ".png" };
			m_resultRequest = () => NetworkRequestManager.GetInstance().requestImagesByPath( pathList, new NetworkRequestManager.RecievedAllTextures( DelegateCompleteLoadEventDungeonImageIconTexture ) );
			m_resultRequest();
		}
		else
		{
			RequestGoNextPreparingQuestResult( result );
		}
	}

	private void DelegateCompleteLoadEventDungeonImageIconTexture( int result, Texture2D[] textureArray )
	{
		if( result < 0 || textureArray == null || textureArray.Length <= 0 ) {
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}
		
		if( m_evDungeonPointData != null ){
			m_evDungeonPointData.texturePointImage = textureArray[0];
		}
		RequestGoNextPreparingQuestResult( result );
	}
	
	private void RequestGoNextPreparingQuestResult( int result )
	{
		m_resultRequest = () => RequestGoNextPreparingQuestResult( result );
		if ( questReward != null && 0 < questReward.cardDataList.Count )
		{
			string[] pathList = new string[questReward.cardDataList.Count];
			for( int index = 0; index < questReward.cardDataList.Count; index ++ )
			{
				pathList[index] = "card/small/" + ((CardData)questReward.cardDataList[index]).smallImg + ".png";
			}
			
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList, new NetworkRequestManager.RecievedAllTextures( OnResultRewardImagesComplete ) );
		}
		else if ( m_addResultDialogData != null ) {
			RequestLoadAddResultDialogImage( result );
		}
		else if( m_rewardAdData != null ) {
			requestLoadAdImages( result );
		}
		else
		{
			this.onResultConnectionCompleteDelegate(result);
		}
	}

	//PVNクエストリザルトデリゲート
	private void DelegatePvnQuestResult(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd
		, System.Collections.ArrayList _PvnMatchUserResultData, System.Collections.ArrayList _levelDataList, PvnEvResultData _pvnEvResultData )
	{
		if (result < 0)
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return ;
		}
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.SetDisableResume();
		GameManager gManager = EL_Singleton<GameManager>.GetInstance();
		gManager.SetGotoOutGame( true );
		playerStatus.SetUserStatusData(_usd);
		questReward = _data;
		m_rewardAdData = null;
		questLevelUp = _levelDataList;

		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = _PvnMatchUserResultData;
		pvnEvResultData = _pvnEvResultData;

		pvnLastGetMedal = PvnOlyConsts.Medal.Max;
		switch ( pvnUserResultData.order )
		{
			case 1:
				pvnLastGetMedal = PvnOlyConsts.Medal.Gold;
				break;
			case 2:
				pvnLastGetMedal = PvnOlyConsts.Medal.Silver;
				break;
			case 3:
				pvnLastGetMedal = PvnOlyConsts.Medal.Bronze;
				break;
			default:
				break;
		}

		int dataCnt = ( ( questReward == null ) || ( questReward.cardDataList == null ) ) ? 0 : questReward.cardDataList.Count;
		if ( 0 < dataCnt )
		{
			string [] pathList = new string[dataCnt];
			int pathIndex = 0;
			for( int index = 0; index < _data.cardDataList.Count; index ++ )
			{
				pathList[pathIndex] = "card/small/" + ((CardData)_data.cardDataList[index]).smallImg + ".png";
				++pathIndex;
			}		
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList, new NetworkRequestManager.RecievedAllTextures( OnResultRewardImagesComplete ) );
		}
		else if ( pvnEvResultData != null ){
			requestLoadPvnEvLogoImage();
		}
		else
		{
			this.onResultConnectionCompleteDelegate(result);
		}
	}
	//共闘クエストリザルトデリゲート
	private void DelegateRaidResult( int result
	                                , RewardData _qReward
	                                , RewardData _sReward
	                                , RewardData _aReward
	                                , RewardData _tReward
	                                , RewardAdData adData
	                                , UserStatusData _user
	                                , System.Collections.ArrayList levelDataList
	                                , DefenceBattleRewardData _defReward
	                                , DefenceDamageRankingData _defDamageRanking
	                                , RaidSubmissionResultReceiveData smResultRecvData )
	{
		
		if ( result < 0 )
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}
		
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.SetDisableResume();
		GameManager gManager = EL_Singleton<GameManager>.GetInstance();
		gManager.SetGotoOutGame(true);
		
		if( _qReward != null && _tReward !=null )
		{
			_qReward.exp += _tReward.exp;
			_qReward.money += _tReward.money;
			_qReward.crystal += _tReward.crystal;
			_qReward.cardDataList.AddRange( _tReward.cardDataList );
			
			this.questReward = _qReward;
		}
		else if( _qReward != null && _tReward == null )
		{
			this.questReward = _qReward;
		}
		else if( _qReward == null && _tReward != null )
		{
			this.questReward = _tReward;
		}
		
		pvnEvResultData = null;
		
		m_rewardAdData = adData;
		
		m_defRewardData = _defReward;
		m_defDamageRankingData = _defDamageRanking;
		m_raidSmResultRecvData = smResultRecvData;
		
		this.questLevelUp = levelDataList;
		
		playerStatus.SetUserStatusData(_user);

		//共闘ログ作成完了＆post処理
		if ( EL_Singleton<RaidLogManager>.GetInstance() != null ){

			if ( m_defDamageRankingData != null ){
			foreach( DefenceDamageRankingData.RankingData each in m_defDamageRankingData.rankingList ){

				RaidLogManager.FinishData.RecvData recv = new RaidLogManager.FinishData.RecvData();
				recv.pt = each.point;
				recv.mid = each.memberID;
				recv.rank = each.ranking;
				recv.reward = each.rewardBits;
				recv.alive = each.isAlive;

				EL_Singleton<RaidLogManager>.GetInstance().m_finishData.recvData.Add( recv );
			}

			EL_Singleton<RaidLogManager>.GetInstance().m_finishData.teamAcc = m_defDamageRankingData.teamAccuracyRate;

			if ( m_defDamageRankingData.teamAccuracyRate <= 0 ){
				EL_Singleton<AsyncManager>.GetInstance().PostSubData( AsyncManager.PostType.RAID_RESULT_ERROR, EL_Singleton<RaidLogManager>.GetInstance().Parse() );
			}
			}

			GameObject.Destroy( EL_Singleton<RaidLogManager>.GetInstance().gameObject );
		}

		if ( m_defDamageRankingData != null && m_defDamageRankingData.iconResData != null ){
			StartCoroutine( m_defDamageRankingData.iconResData.LoadMVPTextureASync(null) );
		}

		if( ( _qReward != null || _tReward != null ) && questReward.cardDataList.Count > 0)
		{
			string[] pathList = new string[questReward.cardDataList.Count];
			for( int index = 0; index < questReward.cardDataList.Count; index ++ )
			{
				pathList[index] = "card/small/" + ((CardData)questReward.cardDataList[index]).smallImg + ".png";
			}
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList, new NetworkRequestManager.RecievedAllTextures( OnResultRewardImagesComplete ) );
		}
		else if( m_defRewardData != null ) {
			RequestLoadDefBanner( result );
		}
		else if( m_rewardAdData != null ) {
			requestLoadAdImages( result );
		}
		else
		{
			this.onResultConnectionCompleteDelegate(result);
		}
	}

	private void requestLoadAdImages( int result )
	{
		m_resultRequest = () => requestLoadAdImages( result );
		if ( m_rewardAdData == null )
		{
			onResultConnectionCompleteDelegate( result );
			return;
		}

		m_rewardAdImages = new ResultAdImages();
		List<string> pathList = new List<string>();
		pathList.Add("collabo/"+m_rewardAdData.bannerImgStr+".png");
		if ( m_rewardAdData.subData != null )
		{
			pathList.Add("collabo/"+m_rewardAdData.subData.dialogImgStr+".png");
			pathList.Add("collabo/"+m_rewardAdData.subData.buttonImgStr+".png");
			pathList.Add("collabo/"+m_rewardAdData.subData.closeImgStr+".png");
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathList.ToArray(),
			new NetworkRequestManager.RecievedAllTextures( DelegateLoadAdImages )
			);
	}

	//共闘のディフェンス報酬バナー
	private void RequestLoadDefBanner( int result )
	{
		m_resultRequest = () => RequestLoadDefBanner( result );
		if ( m_defRewardData == null )
		{
			requestLoadAdImages( result );
			return;
		}

		if ( string.IsNullOrEmpty( m_defRewardData.banner ) == true )
		{
			m_defBanner = null;
			requestLoadAdImages( result );
			return;
		}

		List<string> pathList = new List<string>();
		pathList.Add("/defenders/banner/"+m_defRewardData.banner+".png");
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathList.ToArray(),
			new NetworkRequestManager.RecievedAllTextures( DelegateLoadDefBanner )
			);
	}


	private void RequestLoadAddResultDialogImage( int result )
	{
		m_resultRequest = () => RequestLoadAddResultDialogImage( result );
		if ( m_addResultDialogData == null ) {
			requestLoadAdImages( result );
			return;
		}

		if ( string.IsNullOrEmpty( m_addResultDialogData.iconImageName ) == true ) {
			requestLoadAdImages( result );
			return;
		}
		
		List<string> pathList = new List<string>();
		pathList.Add( "mission/reward/" + m_addResultDialogData.iconImageName + ".png" );
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathList.ToArray(),
			new NetworkRequestManager.RecievedAllTextures( LoadAddResultDialogImageComplete ) );
	}
	
	private void DelegatePvnLoseResult(int result, UserStatusData _usd, PvnUserResultData _purd, System.Collections.ArrayList _levelDataList, PvnEvResultData _pvnEvResultData )
	{
		if (result < 0)
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return ;
		}
		
		PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
		playerStatus.SetDisableResume();
		GameManager gManager = EL_Singleton<GameManager>.GetInstance();
		gManager.SetGotoOutGame( true );
		playerStatus.SetUserStatusData(_usd);
		questReward = new RewardData();
		questLevelUp = _levelDataList;
		pvnUserResultData = _purd;
		pvnMatchUserResultDataList = new System.Collections.ArrayList(0);
		pvnEvResultData = _pvnEvResultData;

		if(pvnEvResultData != null) {
			requestLoadPvnEvLogoImage();
		}
		else {
			onResultConnectionCompleteDelegate( result );
		}
	}

	private void requestLoadPvnEvLogoImage() {
		string[] pathList = new string[1] { "/pvn/banner/" + pvnEvResultData.bannerName + ".png" };
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, new NetworkRequestManager.RecievedAllTextures(OnPvnEvResultImageByPathComplete));
	}

	public void GameManagerSetDeck( int[] in_deckset )
	{
		IS_CHANGE_DECK = true;
		gm_deck_set = in_deckset;
	}

	public void CloseSystemWindow()
	{
		if ( EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().DestroyAll();
			EL_Singleton<DialogManager>.GetInstance().DestroyExtensionDialog();
		}
		if ( EL_Singleton<ProfileManager>.GetInstance() != null)
		{
			EL_Singleton<ProfileManager>.GetInstance().Close();
		}
		if ( EL_Singleton<TopMenu>.GetInstance() != null)
		{
			EL_Singleton<TopMenu>.GetInstance().TopMenuList_Button_PushBack();
		}
		if ( EL_Singleton<ShopManager>.GetInstance() != null)
		{
			EL_Singleton<ShopManager>.GetInstance().Close();
		}
		
		ResultManager resultManager = EL_Singleton<ResultManager>.GetInstance();
		if ( resultManager != null )
		{
			resultManager.forceCloseClearInfoDialog();
		}
	}

	private void DelegateSetBattleEnemyData(int result, int imageSizeType)
	{
	}

	/// <summary>
	/// 画像読み込み完了コールバック
	/// </summary>
	/// <param name="result">読み込み結果（0未満はエラー）</param>
	/// <param name="textureArray">Texture array.</param>
	private void OnPvnImagesByPathComplete(  int result, Texture2D[] textureArray )
	{
		if (result < 0 )
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}
		
		SetPvnMatchUserTexture( textureArray );
		
		this.onResultConnectionCompleteDelegate(result);
	}
	
	/// <summary>
	/// 画像読み込み完了コールバック
	/// </summary>
	/// <param name="result">読み込み結果（0未満はエラー）</param>
	/// <param name="textureArray">Texture array.</param>
	private void OnResultRewardImagesComplete( int result, Texture2D[] textureArray )
	{
		
		if ( result < 0 ){
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}
		
		this.SetResultCardTextures(textureArray);

		if(pvnEvResultData != null) {
			requestLoadPvnEvLogoImage();
		}
		else if ( m_defRewardData != null ) {
			RequestLoadDefBanner( result );
		}
		else if ( m_addResultDialogData != null ) {
			RequestLoadAddResultDialogImage( result );
		}
		else if( m_rewardAdData != null ) {
			requestLoadAdImages( result );
		}
		else {
			this.onResultConnectionCompleteDelegate(result);
		}
	}

	private void DelegateLoadDefBanner( int result, Texture2D[] texList )
	{
		if ( result < 0 )
		{
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}

		m_defBanner = texList;
		requestLoadAdImages( result );
	}

	private void LoadAddResultDialogImageComplete( int result, Texture2D[] texList ) {
		if ( result < 0 ) {
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}

		m_addResultDialogData.iconTexture = texList[0];
		requestLoadAdImages( result );
	}

	private void DelegateLoadAdImages( int result, Texture2D[] texList )
	{
		if ( result < 0 ) {
			OpenNetworkErrorDialog( (int)DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result );
			return;
		}

		m_rewardAdImages.m_bannerImg = texList[0];
		if ( m_rewardAdData.subData != null )
		{
			m_rewardAdImages.m_dialogImg = texList[1];
			m_rewardAdImages.m_buttonImg = texList[2];
			m_rewardAdImages.m_closeImg = texList[3];
		}

		onResultConnectionCompleteDelegate( result );
	}

	private void OnPvnEvResultImageByPathComplete( int result, Texture2D[] textureArray) {
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result, delegate(int _result)
					{
						requestLoadPvnEvLogoImage();
					}
				);
			return;
		}
		m_texPvnEvLogoBanner = textureArray[0];
		onResultConnectionCompleteDelegate( result );
	}
	
	private void OpenNetworkErrorDialog( int _type, int result )
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( (DialogManager.NETWORK_ERROR_TYPE)_type, result, (DelegateCloseNetworkErrorDialog));
	}

}
