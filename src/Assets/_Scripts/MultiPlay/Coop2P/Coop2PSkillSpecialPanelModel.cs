/*
 * Encodes a special-panel skill as one flat JSON object. Each panel result i contributes numbered
 * keys for each panel type j in it. Deserialize rebuilds the SpPanelResult array by probing those
 * keys until one is missing or not positive. The results, the four attrs, rate and the skill data
 * type live in panelData. base.data gets only SpecialPanel with an UNDEFINED target, so no syncing
 * is needed before base.Serialize.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// co-op2p スキル パネル種類変更
/// </summary>
public class Coop2PSkillSpecialPanelModel : Coop2PSkillModelBase {
	/// <summary>
	/// 各種データ
	/// </summary>
	public Coop2PSkillSpecialPanelData panelData = new Coop2PSkillSpecialPanelData();

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Coop2PSkillSpecialPanelModel(){ }
	
	/// <summary>
	/// Short form: uses rate 1 and type SpecialPanel and is otherwise identical to the full
	/// constructor.
	/// </summary>
	public Coop2PSkillSpecialPanelModel( QuizManager.SpPanelResult[] spPanelResultList, int attr1, int attr2, int attr3, int attr4 ) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_SPECIAL_PANEL;
		data.skillType = RaidSkillData.SkillType.SpecialPanel;
		data.targetType = SkillData.Target.UNDEFINED;
		panelData.panelResultList = spPanelResultList;
		panelData.attr1 = attr1;
		panelData.attr2 = attr2;
		panelData.attr3 = attr3;
		panelData.attr4 = attr4;
		panelData.rate = (float)1;
		panelData.skillDataType = SkillData.Type.SpecialPanel;
	}

	public Coop2PSkillSpecialPanelModel( QuizManager.SpPanelResult[] spPanelResultList, int attr1, int attr2, int attr3, int attr4, float rate, SkillData.Type skillType ) {
		PacketDetail = PACKET_TYPE_DETAIL.SS_SPECIAL_PANEL;
		data.skillType = RaidSkillData.SkillType.SpecialPanel;
		data.targetType = SkillData.Target.UNDEFINED;
		panelData.panelResultList = spPanelResultList;
		panelData.attr1 = attr1;
		panelData.attr2 = attr2;
		panelData.attr3 = attr3;
		panelData.attr4 = attr4;
		panelData.rate = rate;
		panelData.skillDataType = skillType;
	}

	///<summary>
	///json初期化
	///</summary>
	public override string Serialize( JSONObject obj ) {
		if (obj == null ) {
			obj = new JSONObject( JSONObject.Type.OBJECT );
		}

		QuizManager.SpPanelResult[] results = panelData.panelResultList;
		// spnum counts results, not panel types. Two results with three types each still write 2.
		int lenResult = results.Length;
		obj.AddField( "spnum", lenResult ); // パネル効果数

		for( int resultCnt = 0; resultCnt < lenResult; resultCnt++ ) {
			for( int i = 0; i < results[resultCnt].panelTypes.Count; i++ ) {
				string sptypKey = "sptyp";
				string sprtyKey = "sprty";
				string sprvlKey = "sprvl";
				// The first type of a result uses the bare prefix. Later types insert (i+1) and an
				// underscore before the result index. Result 0 therefore writes sptyp0, sptyp2_0,
				// sptyp3_0.
				if( i > 0 ) {
					sptypKey += (i+1).ToString() + "_";
					sprtyKey += (i+1).ToString() + "_";
					sprvlKey += (i+1).ToString() + "_";
				}
				int key = results[resultCnt].panelTypes[i];
				obj.AddField( sptypKey + resultCnt.ToString(), key);

				int data = 0;
				// TryGetValue leaves 0 when the type has no ratio entry, so a 0 is always written.
				results[resultCnt].ratioTypeDic.TryGetValue(key, out data);
				obj.AddField( sprtyKey + resultCnt.ToString(), data);
				
				int value = 0;
				results[resultCnt].ratioValueDic.TryGetValue(key, out value);
				obj.AddField( sprvlKey + resultCnt.ToString(), value);
				
				// The sub and ext keys are built from the sprty prefix, for example sprty0sub or
				// sprty2_0ext. Deserialize builds them the same way, so both sides must change
				// together.
				string sprvlSubKey = sprtyKey + resultCnt.ToString() + "sub";
				// Written only when the dictionary exists and holds this type. Deserialize relies
				// on HasField to tell absent from 0.
				if( results[resultCnt].ratioValueSubDic != null && results[resultCnt].ratioValueSubDic.ContainsKey(key) ) {
					int valueSub = results[resultCnt].ratioValueSubDic[key];
					obj.AddField( sprvlSubKey, valueSub);
				}
				string sprvlExtKey = sprtyKey + resultCnt.ToString() + "ext";
				if( results[resultCnt].ratioValueExtDic != null && results[resultCnt].ratioValueExtDic.ContainsKey(key) ) {
					int valueExt = results[resultCnt].ratioValueExtDic[key];
					obj.AddField( sprvlExtKey, valueExt);
				}
			}
		}

		obj.AddField( PKT_K_SS_PANEL_ATTR1, panelData.attr1);
		obj.AddField( PKT_K_SS_PANEL_ATTR2, panelData.attr2);
		obj.AddField( PKT_K_SS_PANEL_ATTR3, panelData.attr3);
		obj.AddField( PKT_K_SS_PANEL_ATTR4, panelData.attr4);
		obj.AddField( PKT_K_SS_PANEL_RATE, panelData.rate);
		obj.AddField( PKT_K_SS_PANEL_CHANGE_TYPE, (int)panelData.skillDataType);

		return base.Serialize( obj );
	}
	
	///<summary>
	///serverへ値渡し用にセット
	///<summary>
	public static Coop2PSkillSpecialPanelModel Deserialize( JSONObject jsonObj ) {
		var packet = new Coop2PSkillSpecialPanelModel();
		var setData = packet.panelData;

		// スペパネルの変換
		setData.numSpPanel = jsonObj.GetInt( "spnum", 0 );
		// パネル効果数は受信したフィールド数を超えない
		int fieldCount = ( jsonObj.list != null ) ? jsonObj.list.Count : 0;
		// Each result needs at least one field, so this bounds the array allocation. For example,
		// spnum 1000 in a 12-field object allocates 12 results.
		setData.numSpPanel = Math.Min( setData.numSpPanel, fieldCount );
		// With zero results, panelResultList is not assigned here at all.
		if( setData.numSpPanel > 0 ) {
			setData.panelResultList = new QuizManager.SpPanelResult[setData.numSpPanel]; // 変更結果個数の領域確保
			for( int i = 0; i < setData.numSpPanel; i++ ) { // 変更結果数のループ
				var results = new QuizManager.SpPanelResult();
				setData.panelResultList[i] = results;
				results.panelTypes = new List<int>();
				results.ratioTypeDic = new Dictionary<int, int>();
				results.ratioValueDic = new Dictionary<int, int>();
				results.ratioValueSubDic = new Dictionary<int, int>();
				results.ratioValueExtDic = new Dictionary<int, int>();
				int j = 0;
				// Probes keys in the same order Serialize wrote them. It stops at the first
				// missing or non-positive type, so a panel type of 0 or below cannot be
				// transmitted.
				while( true ) {
					string sptypKey = "sptyp";
					string sprtyKey = "sprty";
					string sprvlKey = "sprvl";
					if( j > 0 ) {
						sptypKey += (j+1).ToString() + "_";
						sprtyKey += (j+1).ToString() + "_";
						sprvlKey += (j+1).ToString() + "_";
					}
					int key = jsonObj.GetInt( sptypKey + i.ToString(), 0 );
					if( key <= 0 ) {
						break; // NOTE : 無い場合抜ける
					}
					// 色
					results.panelTypes.Add( key );
					// 倍率or偏率
					int data = jsonObj.GetInt( sprtyKey + i.ToString(), 0);
					// Dictionary.Add throws ArgumentException if the same panel type appears twice
					// in one result.
					results.ratioTypeDic.Add( key, data );
					// 倍率or偏率の値
					int value = jsonObj.GetInt( sprvlKey + i.ToString(), 0 );
					results.ratioValueDic.Add( key, value );
					// 倍率or偏率 付属効果
					string sprvlSubKey = sprtyKey + i.ToString() + "sub";
					if( jsonObj.HasField( sprvlSubKey ) ) {
						int valueSub = jsonObj.GetInt( sprvlSubKey, 0);
						results.ratioValueSubDic.Add( key, valueSub );
					}
					string sprvlExtKey = sprtyKey + i.ToString() + "ext";
					if( jsonObj.HasField( sprvlExtKey ) ) {
						int valueExt = jsonObj.GetInt( sprvlExtKey, 0 );
						results.ratioValueExtDic.Add( key, valueExt );
					}
					j++;
				}
			}
		}
		setData.attr1 = jsonObj.GetInt( PKT_K_SS_PANEL_ATTR1 , 0 );
		setData.attr2 = jsonObj.GetInt( PKT_K_SS_PANEL_ATTR2 , 0 );
		setData.attr3 = jsonObj.GetInt( PKT_K_SS_PANEL_ATTR3 , 0 );
		setData.attr4 = jsonObj.GetInt( PKT_K_SS_PANEL_ATTR4 , 0 );
		// A missing rate reads as 1, matching the short constructor's default.
		setData.rate = jsonObj.GetFloat( PKT_K_SS_PANEL_RATE , 1 );
		setData.skillDataType = (SkillData.Type)jsonObj.GetInt( PKT_K_SS_PANEL_CHANGE_TYPE , 0 );

		setData.Deserialize( jsonObj );

		return packet;
	}
}
