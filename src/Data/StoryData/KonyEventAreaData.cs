/*
 * Parses one event area from JSON: its type, testimony and evidence lists, three asset names with
 * versions, and optional evidence UI data. Every field is read only when its key is present, so a
 * missing key leaves the current value, which is the initializer default on a fresh instance and
 * null for the two arrays and the UI data. Testimony and evidence elements share
 * KonyEventEvidenceData, and the UI block is handed to KonyEvidenceUIData.
 */
using UnityEngine;
using System.Collections;

public class KonyEventAreaData : AbstractData
{
	/// <summary>
	/// JSONから取得するキー値の定義.
	/// </summary>
	private const string KEY_EVENT_AREA_TYPE = "evArType";      // イベントエリアの種類
	private const string KEY_TESTIMONY = "tstmny";              // 証言のデータリスト
	private const string KEY_EVIDENCE = "evdnc";                // 証拠のデータリスト
	private const string KEY_UNLOCK_ASSET_NAME = "unLckAsset";  // 開放アセットバンドルアドレス
	private const string KEY_UNLOCK_ASSET_VER = "unlkVer";      // 開放アセットバンドルバージョン
	private const string KEY_OPENING_ASSET_NAME = "openingAsset";   // OPアセットバンドルアドレス
	private const string KEY_OPENING_ASSET_VER = "openingAssetVersion"; // OPアセットバンドルバージョン
	private const string KEY_LOADING_ASSET_NAME = "loadingAsset";   // ローディングセットバンドルアドレス
	private const string KEY_LOADING_ASSET_VER = "loadingAssetVer";     // ローディングセットバンドル
	private const string KEY_EVIDENCE_UI_DATA = "noteInfo";     // 証拠UI用データ

	/// <summary>
	/// フィールド値の取得.
	/// </summary>
	public int eventAreaType = 0;    // イベントエリアの種類
	/// <summary>
	/// Null until json2Data sees the matching key with an array value.
	/// </summary>
	public KonyEventEvidenceData[] testimonyArray;      // 証言リスト
	public KonyEventEvidenceData[] evidenceArray;       // 証拠リスト
	public string unlockAssetName = string.Empty;       // 開放演出
	public int unlockAssetVer = 0;                      // 開放演出アセットバージョン
	public string openingAssetName = string.Empty;      // OP演出
	public int openingAssetVer = 0;                     // OP演出アセットバージョン
	public string loadingAsset = string.Empty;          // LOADING演出
	public int loadingAssetVer = 0;						// LOADING演出バージョン
	public KonyEvidenceUIData evidenceUIData = null;    // 証拠UI用データ

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyEventAreaData()
	{

	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		// イベントエリアの種類
		if(jsonObject.HasField(KEY_EVENT_AREA_TYPE)) {
			eventAreaType = jsonObject.GetInt(KEY_EVENT_AREA_TYPE, 0);
		}

		// 証言
		if(jsonObject.HasField(KEY_TESTIMONY)) {
			// If the field is not an array its list is null and testimonyArray keeps its old
			// value; otherwise a fresh array sized to the element count replaces it, with one
			// parsed entry per index.
			ArrayList testimonyJsonObjectList = jsonObject.GetField(KEY_TESTIMONY).list;
			if(testimonyJsonObjectList != null) {
				testimonyArray = new KonyEventEvidenceData[testimonyJsonObjectList.Count];
				for(int i = 0; i < testimonyJsonObjectList.Count; i++) {
					KonyEventEvidenceData data = new KonyEventEvidenceData();
					data.json2Data((JSONObject)testimonyJsonObjectList[i]);
					testimonyArray[i] = data;
				}
			}
		}

		// 証拠
		if(jsonObject.HasField(KEY_EVIDENCE)) {
			// Built the same way as the testimony list, into its own array.
			ArrayList evidenceJsonObjectList = jsonObject.GetField(KEY_EVIDENCE).list;
			if(evidenceJsonObjectList != null) {
				evidenceArray = new KonyEventEvidenceData[evidenceJsonObjectList.Count];
				for(int i = 0; i < evidenceJsonObjectList.Count; i++) {
					KonyEventEvidenceData data = new KonyEventEvidenceData();
					data.json2Data((JSONObject)evidenceJsonObjectList[i]);
					evidenceArray[i] = data;
				}
			}
		}

		// 開放アセットバンドルアドレス
		if(jsonObject.HasField(KEY_UNLOCK_ASSET_NAME)) {
			unlockAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_UNLOCK_ASSET_NAME));
		}

		// 開放アセットバンドルバージョン
		if(jsonObject.HasField(KEY_UNLOCK_ASSET_VER)) {
			unlockAssetVer = getJsonIntField(jsonObject, KEY_UNLOCK_ASSET_VER, 0);
		}

		// OP演出アセットバンドルアドレス
		if(jsonObject.HasField(KEY_OPENING_ASSET_NAME)) {
			openingAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_OPENING_ASSET_NAME));
		}

		// OP演出アセットバージョン
		if(jsonObject.HasField(KEY_OPENING_ASSET_VER)) {
			openingAssetVer = getJsonIntField(jsonObject, KEY_OPENING_ASSET_VER, 0);
		}

		// LOADING演出アセットバンドルアドレス
		if(jsonObject.HasField(KEY_LOADING_ASSET_NAME)) {
			// Read raw through GetString, with no unicode conversion, unlike the unlock and
			// opening asset names.
			loadingAsset = jsonObject.GetString(KEY_LOADING_ASSET_NAME, string.Empty);
		}

		// LOADING演出アセットバージョン
		if(jsonObject.HasField(KEY_LOADING_ASSET_VER)) {
			loadingAssetVer = jsonObject.GetInt(KEY_LOADING_ASSET_VER, 0);
		}

		// 証拠UI用データ
		if(jsonObject.HasField(KEY_EVIDENCE_UI_DATA)) {
			evidenceUIData = new KonyEvidenceUIData();
			// Only the noteInfo child object is passed on; a new instance replaces any earlier
			// one.
			evidenceUIData.json2Data(jsonObject.GetField(KEY_EVIDENCE_UI_DATA));
		}
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
