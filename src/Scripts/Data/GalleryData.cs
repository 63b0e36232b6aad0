/*
 * Holds one gallery screen's settings: background and effect asset names with their versions, UI
 * image names, the gallery image list and a ticket-use flag. json2Data reads them from a JSON
 * object, defaulting versions to 1 and names to empty, and builds the image list from the
 * "Gallery" array through getJsonListField. The Get...Path methods turn stored names into load
 * paths, either by adding a prefix or by formatting into the UI image pattern, so they give useful
 * results only after parsing. validateData requires at least one image and every image to pass its
 * own check.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ギャラリー情報
/// KL-887
/// </summary>
public class GalleryData : AbstractData
{
	/// <summary>背景アセット名</summary>
	public string bgAsset;
	/// <summary>背景アセットバージョン</summary>
	public int bgAssetVer;
	
	/// <summary>フレームUIの画像アセット名</summary>
	public string frameImageName;
	/// <summary>ピースUIの画像アセット名</summary>
	public string pieceImageName;
	/// <summary>ピースオープンエフェクトアセット名</summary>
	public string effOpenPieceAssetName;
	/// <summary>ピースオープンエフェクトアセットバージョン</summary>
	public int effOpenPieceAssetVer;
	/// <summary>結果エフェクトアセット名</summary>
	public string effCompleteAssetName;
	/// <summary>結果エフェクトアセットバージョン</summary>
	public int effCompleteAssetVer;
	/// <summary>グリーティング全取得よせどころエフェクトアセット名</summary>
	public string effGlyCompleteAssetName;
	/// <summary>グリーティング全取得よせどころエフェクトアセットバージョン</summary>
	public int effGlyCompleteAssetVer;
	

	/// <summary>画像情報</summary>
	private List<GalleryImageData> m_imageDataList = new List<GalleryImageData>();
	
	/// <summary>チケット消費フラグ</summary>
	private bool m_isUseTicket;
	
	/// <summary>ピースコインの画像アセット名</summary>
	public string pieceCoinImageName;

    #region JSONキー
    
    private static readonly string KEY_BG_ASSET_NAME = "bgAsset";
    private static readonly string KEY_BG_ASSET_VER = "bgAssetVer";
    private static readonly string KEY_IMAGES = "Gallery";
    private static readonly string KEY_DROP_PIECE_IDS = "dropPieceIds";
    private static readonly string KEY_USE_TICKET = "useTkt";
    
	private static readonly string KEY_PIECE_COIN_IMAGE_NAME = "glyDpExImg";
	
    private static readonly string KEY_FRAME_IMAGE_NAME = "glyFrameImg";
    private static readonly string KEY_PIECE_IMAGE_NAME = "glyLpImg";
	private static readonly string KEY_EFFECT_OPEN_PIECE_NAME = "glyOpEfAst";
	private static readonly string KEY_EFFECT_OPEN_PIECE_VER = "glyOpEfAstVer";
	
    private static readonly string KEY_EFFECT_COMPLETE_NAME = "glyCompRsltAst";
    private static readonly string KEY_EFFECT_COMPLETE_VER = "glyCompRsltAstVer";
    private static readonly string KEY_EFFECT_GLY_COMPLETE_NAME = "glyCompHallAst";
    private static readonly string KEY_EFFECT_GLY_COMPLETE_VER = "glyCompHallAstVer";
	
    #endregion
    #region UIパス
    
    /// <summary>
    /// Shared by the frame, piece and piece coin paths.
    /// </summary>
    private static readonly string UI_IMAGE_PATH_FORMAT = "gallery/ui/{0}.png";
    
    #endregion
	
	/// <summary>背景アセットパスを取得する</summary>
	/// <returns></returns>
	public string GetBGAssetPath()
	{
		// Example: bgAsset "abc" gives "voevm_abc". An unset bgAsset (null) gives just "voevm_",
		// since string concatenation treats null as empty.
		return "voevm_" + bgAsset;
	}
	
	/// <summary>ギャラリー情報</summary>
	public List<GalleryImageData> ImageDataList
	{
		get { return m_imageDataList; }
	}
	
	/// <summary>フレームの画像パスを取得する</summary>
	/// <returns></returns>
	public string GetFrameImagePath()
	{
		// Example: frameImageName "frame01" gives "gallery/ui/frame01.png".
		return string.Format(UI_IMAGE_PATH_FORMAT, frameImageName);
	}
	
	/// <summary>ピースの画像パスを取得する</summary>
	/// <returns></returns>
	public string GetPieceImagePath()
	{
		return string.Format(UI_IMAGE_PATH_FORMAT, pieceImageName);
	}
	
	/// <summary>ピースのオープンエフェクトパスを取得する</summary>
	/// <returns></returns>
	public string GetEffectOpenPieceAssetPath()
	{
		// All three effect path getters add the same "uip_" prefix to their stored name.
		return "uip_" + effOpenPieceAssetName;
	}
	
	/// <summary>結果エフェクトパスを取得する</summary>
	/// <returns></returns>
	public string GetEffectCompleteAssetPath()
	{
		return "uip_" + effCompleteAssetName;
	}
	
	/// <summary>グリーティング全取得よせどころエフェクトパスを取得する</summary>
	/// <returns></returns>
	public string GetGlyCompleteAssetPath()
	{
		return "uip_" + effGlyCompleteAssetName;
	}
	
	/// <summary>チケット利用フラグを取得する</summary>
	public bool IsUseTicket
	{
		get { return m_isUseTicket; }
	}
	
	/// <summary>ピースコイン画像の画像パスを取得する</summary>
	/// <returns></returns>
	public string GetPieceCoinImageName()
	{
		// Returns the formatted UI path, not the bare name.
		return string.Format(UI_IMAGE_PATH_FORMAT, pieceCoinImageName);
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// Null input leaves all fields as they were.
		if (jsonObject == null) { return; }

		bgAsset = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_BG_ASSET_NAME, string.Empty));
		// Asset versions default to 1 rather than 0 when their key is missing.
		bgAssetVer = jsonObject.GetInt(KEY_BG_ASSET_VER, 1);
		m_imageDataList = getJsonListField<GalleryImageData>(jsonObject, KEY_IMAGES);
		
		if(m_imageDataList.Count > 0)
		{
			//　出現順ケツのグリーティングに取得ピース情報を取り込んでいる
			//　jsonObject.GetField(KEY_DROP_PIECE_IDS) に値がなくカラだった場合のピース情報の再設定も含めてこういう処理になっている
			if(jsonObject.HasField(KEY_DROP_PIECE_IDS))
			{
				// The drop piece ids go only to the first image in the list. When the key is
				// present but yields no array, an empty array is stored instead of null.
				int [] pieces = jsonObject.GetIntArray(KEY_DROP_PIECE_IDS);
				m_imageDataList[0].getPieces = (pieces == null) ? new int[0] : pieces;
			}
			
			// The ticket flag is read only when at least one image exists. With an empty list it
			// keeps its previous value.
			m_isUseTicket = jsonObject.GetBool(KEY_USE_TICKET, false);
		}
		
		frameImageName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_FRAME_IMAGE_NAME, string.Empty));
		
		pieceImageName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_PIECE_IMAGE_NAME, string.Empty));
		
		effOpenPieceAssetName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_EFFECT_OPEN_PIECE_NAME, string.Empty));
		effOpenPieceAssetVer= jsonObject.GetInt(KEY_EFFECT_OPEN_PIECE_VER, 1);
		
		effCompleteAssetName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_EFFECT_COMPLETE_NAME, string.Empty));
		effCompleteAssetVer = jsonObject.GetInt(KEY_EFFECT_COMPLETE_VER, 1);
		
		effGlyCompleteAssetName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_EFFECT_GLY_COMPLETE_NAME, string.Empty));
		effGlyCompleteAssetVer = jsonObject.GetInt(KEY_EFFECT_GLY_COMPLETE_VER, 1);
		
		pieceCoinImageName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_PIECE_COIN_IMAGE_NAME, string.Empty));
	}

	public override bool validateData()
	{
		// An empty list fails, and a single invalid image fails the whole gallery.
		if(m_imageDataList.Count <= 0) { return false; }
		
		for(int i=0; i < m_imageDataList.Count; i++)
		{
			if(!m_imageDataList[i].validateData()) { return false; }
		}
		
		return true;
	}
	
	
}
