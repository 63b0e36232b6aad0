/*
 * Parses a gallery key-visual record from JSON into image names, a fixed-size array of piece
 * states, a title, a hint and BGM parameters, and then answers questions about that record.
 * json2Data fills the fields. validateData then rejects the record if the piece array was missing
 * or was not exactly PIECE_COUNT long, or if the original image name is empty. The path and cache
 * helpers build "gallery/keyvisual/{name}.png" asset paths and query ImageCache, and the
 * high-resolution path falls back to the original name. The piece helpers compare each entry with
 * PieceState values to report whether any pieces, all pieces, or how many pieces are opened.
 */
using System;

public class GalleryImageData : AbstractData
{
	public string title;

	public string imageName;					//原画像ファイル名
	public string highImageName;				//高解像度版画像ファイル名

	public int[] pieceFlags;					//原画解放情報

	public int[] getPieces;			//ガチャのピースサイズ(ゲームの更新でピース数を変更できるようにシンクロして計算させるように)


	public string hintMessage;					//1ピース入手時の取得コメント


	//BGM/ボイスパーティー用追加データ
	private SoundManager.BgmParam m_bgmParam = null;

	private static readonly string KEY_IMAGE_NAME = "keyVisualImg";
	private static readonly string KEY_HIGH_IMAGE_NAME = "keyVisualHighImg";
	private static readonly string KEY_PIECE_FLAG = "piece";
	private static readonly string KEY_TITLE = "title";
	private static readonly string KEY_HINT_MESSAGE = "hint";
	private static readonly string KEY_BGM_LOOP_ID = "bgmId";
	private static readonly string KEY_BGM_INTRO = "bgmIntr";
	private static readonly string KEY_BGM_INTRO_ID = "id";
	private static readonly string KEY_BGM_INTRO_LENGTH = "lngth";
	private static readonly string IMAGE_PATH_FORMAT = "gallery/keyvisual/{0}.png";

	/// <summary>
	/// Required length of the piece array. json2Data nulls an array of any other length, which
	/// makes validateData return false.
	/// </summary>
	private const int PIECE_COUNT = 15;

	/// <summary>
	/// BGMパラメタ取得
	/// </summary>
	public SoundManager.BgmParam BGMParam { get { return m_bgmParam; } }


	/// <summary>
	/// These integer values are stored in pieceFlags, and the piece helpers rely on their order:
	/// NotOpened 0 &lt; Drop 1 &lt; Opend 2.
	/// </summary>
	public enum PieceState
	{
		NotOpened = 0,	//ギャラリー未開放 or 未入手
		Drop,			//入手済み・未開放
		Opend,			//入手済み・開放済み
	}

	//------------------------------------------------------------
	// 登録して上書きして必要なメソッド
	//------------------------------------------------------------
	#region json convert


	/// <summary>
	/// jsonから変数に書き出し
	/// </summary>
	/// <param name="jsonObject">Json object.</param>
	public override void json2Data(JSONObject jsonObject)
	{
		// A missing key gives an empty string, which is then run through the Unicode conversion
		// like any other value.
		string strKeyImageName = jsonObject.GetString(KEY_IMAGE_NAME, string.Empty);
		this.imageName = convertJSONUnicode2UTF8WithoutEncoding(strKeyImageName);

		string strKeyHighImageName = jsonObject.GetString(KEY_HIGH_IMAGE_NAME, string.Empty);
		this.highImageName = convertJSONUnicode2UTF8WithoutEncoding(strKeyHighImageName);

		// If this returns null it stays null, and validateData then fails the record.
		this.pieceFlags = jsonObject.GetIntArray(KEY_PIECE_FLAG);
		if (this.pieceFlags != null)
		{
			// A wrong-sized array is dropped whole rather than padded or cut, so a 14-entry array
			// ends up as null.
			if (this.pieceFlags.Length != PIECE_COUNT)
				this.pieceFlags = null;
		}

		string strTitle = jsonObject.GetString(KEY_TITLE, string.Empty);
		this.title = convertJSONUnicode2UTF8WithoutEncoding(strTitle);

		string strKeyHintMessage = jsonObject.GetString(KEY_HINT_MESSAGE, string.Empty);
		// "@@" in the hint text stands for a line break, so "a@@b" becomes two lines.
		this.hintMessage = convertJSONUnicode2UTF8WithoutEncoding(strKeyHintMessage).Replace("@@", "\n");

		//BGM/ボイスパーティー用追加データ
		//keyVisual 内のデータ →　ループバージョンのBGM情報
		m_bgmParam = new SoundManager.BgmParam();
		// A new BgmParam replaces any earlier one on every call, and -1 marks a missing loop BGM
		// id.
		m_bgmParam.bgmId = jsonObject.GetInt(KEY_BGM_LOOP_ID, -1);

		//keyVisual 内の bgmIntr というデザイナー設定データに、イントロバージョンのBGM情報の登録
		if (jsonObject.HasField(KEY_BGM_INTRO) == true)
		{
			// The intro id and length are read only when bgmIntr exists; otherwise this method
			// leaves them unset.
			JSONObject oBgmIntorObj = jsonObject.GetField(KEY_BGM_INTRO);

			m_bgmParam.introBgmId = oBgmIntorObj.GetInt(KEY_BGM_INTRO_ID, -1);

			//イントロ再生部分の時間（BGM設定で設定できるが、イントロ再生よりディレイ時間を伸ばしたい場合）
			m_bgmParam.introSecLength = oBgmIntorObj.GetFloat(KEY_BGM_INTRO_LENGTH, 0f);
		}
	}

	/// <summary>
	/// 検証
	/// </summary>
	/// <returns>The data.</returns>
	public override bool validateData()
	{
		// Both the piece array and a non-empty original image name are required; highImageName,
		// title and hint may be empty.
		return this.pieceFlags != null && !string.IsNullOrEmpty(this.imageName);
	}

	#endregion

	//------------------------------------------------------------
	// 個別メソッド
	//------------------------------------------------------------

	/// <summary>
	/// 原画像のアセットパス取得
	/// </summary>
	/// <returns>The image path.</returns>
	public string GetImagePath()
	{
		return string.Format(IMAGE_PATH_FORMAT, this.imageName);
	}

	/// <summary>
	/// 高解像度版画像のアセットパス取得
	/// highImageNameが存在しない場合には、GetImagePath()の結果を返します。
	/// </summary>
	/// <returns>The image path.</returns>
	public string GetHighImagePath()
	{
		// When no high-resolution name was given, the original image path is returned instead.
		if (string.IsNullOrEmpty(this.highImageName))
			return GetImagePath();


		return string.Format(IMAGE_PATH_FORMAT, this.highImageName);
	}

	/// <summary>
	/// キャッシュ済みか
	/// </summary>
	public bool IsCachedImage()
	{
		// With no image name the cache is not queried at all.
		if (string.IsNullOrEmpty(this.imageName))
			return false;

		return ImageCache.checkImageExists(this.imageName);
	}

	/// <summary>
	/// キャッシュ済みか(高解像度版)
	/// </summary>
	public bool IsCachedHighImage()
	{
		if (string.IsNullOrEmpty(this.highImageName))
			return false;

		return ImageCache.checkImageExists(this.highImageName);
	}

	/// <summary>
	/// 原画の完成度が0より大きいか
	/// </summary>
	/// <returns><c>true</c> if this instance is exist open piece; otherwise, <c>false</c>.</returns>
	public bool IsExistOpenPiece()
	{
		if (this.pieceFlags != null)
		{
			for (int i = 0; i < this.pieceFlags.Length; i++)
			{
				// Any state above NotOpened counts, so a single Drop piece is enough to return
				// true.
				if (this.pieceFlags[i] > 0)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 原画のピースが完成(100%)か
	/// </summary>
	public bool IsFullOpenPiece()
	{
		// A null array gives false. Otherwise every entry must be at least Opend, so 15 entries of
		// 2 return true, but a single 1 returns false.
		if (this.pieceFlags != null)
		{
			for (int i = 0; i < this.pieceFlags.Length; i++)
			{
				if (this.pieceFlags[i] < (int)PieceState.Opend)
					return false;
			}

			return true;
		}

		return false;
	}


	/// <summary>
	/// 開放済みピース数
	/// </summary>
	public int GetOpenPieceCount()
	{
		int count = 0;

		if (this.pieceFlags != null)
		{
			for (int i = 0; i < this.pieceFlags.Length; i++)
			{
				// Only exact Opend matches are counted and Drop pieces are not, so flags with two
				// 2s, some 1s and the rest 0 give a count of 2.
				if (this.pieceFlags[i] == (int)PieceState.Opend)
					count++;
			}
		}

		return count;
	}
}
