using UnityEngine;

namespace Game {

	/// <summary>
	/// ゲーム内での例外に関する処理、定数
	/// </summary>
	public class Error {
		/// <summary>
		/// エラーコード
		/// </summary>
		public enum Code {
			/// <summary>
			/// NONE is the only non-negative code. The leading digit after the sign sets the group:
			/// -1xxx client data, -2xxx cheat checks, -3xxx asset bundles.
			/// </summary>
			NONE				= 0,				//!< なし

			// 1xxx クライアント致命データ系エラー
			INVALID_REWARD_DATA				= -1112,								//!< 無効な報酬データを受け取った
			DUNGEON_DATA_RECV_FAILED		= -1113,								//!< ダンジョン情報（受け取った data_link_name 情報から）の受信失敗

			IMAGE_RECV_FAILED_BY_ARRAY          = -1114,                           	//!< 画像リソースの受信失敗（byte array）
			IMAGE_RECV_FAILED_BY_PATH           = -1115,                          	//!< 画像リソースの受信失敗（port）
			IMAGE_RECV_FAILED_BY_OBJECT         = -1116,							//!< 画像リソースの受信失敗（memory cache）
			INVALID_OPERATION_SHUFFLEMENU		= -1117,
			IMAGE_RECV_FAILED_BY_PATH_SUCCESSIVELY = -1118,                        //!< 画像リソースの受信失敗（successively search）

			IMAGE_RECV_FAILED_NOT_FOUND         = -1119,                           //!< 画像リソースの受信失敗（request not found, 吸着ならまずあり得ない）
			IMAGE_RECV_FAILED_NULL_PATH         = -1120,                           //!< 画像リソースの受信失敗（パスが指定されていない）
			IMAGE_CACHE_FAILED                  = -1121,                           //!< 画像リソースの保存失敗.

			// 2xxx クラアイント致命クラック系警告
			CHEAT_ROOTED		= -2101,			//!< ROOT化端末
			CHEAT_JAILBROKEN	= -2102,			//!< Jailbreak端末
			CHEAT_ON_BLUESTACKS	= -2103,			//!< BlueStacks起動状態
			CHEAT_HAS_SUPERUSER  = -2104,			//!< SuperSUをインストール
			CHEAT_HAS_DEVICEFAKER  = -2105,			//!< FakeDeviceをインストール
			CHEAT_HAS_MEMSPECTOR  = -2106,			//!< MemSpectorをインストール
			CHEAT_HAS_GAMECIH	= -2107,			//!< GameCihをインストール

			// 3xxx アセットバンドル系エラー
			AB_RECV_NOT_FOUND = -3101,				//!< アセットバンドルの受信失敗（リクエストリストに無いアセットバンドル名）
			AB_RECV_INVALID = -3102,				//!< 無効なダウンロードリスト.
			
			// -1xxxx システムエラー
			RESULT_DATAERROR				= -20000, //!< データエラー
			/// <summary>
			/// Members need not appear in value order; -20000 above is listed before -10000.
			/// </summary>
			RESULT_SERVERERROR				= -10000, //!< システムエラー.
			
			// -5xxxx Network系エラー
			NETWORKREQUESTSTATUS_SYSTEMERROR		= -50000 ,  //!< システムエラー
			NETWORKREQUESTSTATUS_VERSIONERROR		= -60000 ,  //!< バージョンの不一致
			NETWORKREQUESTSTATUS_IMAGENOTFOUNDERROR	= -70000 ,  //!< 画像なし
			NETWORKREQUESTSTATUS_DECRYPTIONERROR	= -80000 ,  //!< 複合化に失敗
			NETWORKREQUESTSTATUS_TIMEOUT			= -100000,  //!< タイムアウト
			/// <summary>
			/// A member appended here without a value would get -50001 + 1 = -50000, the same value
			/// as NETWORKREQUESTSTATUS_SYSTEMERROR.
			/// </summary>
			NETWORKREQUESTSTATUS_NULL_EXCEPTION		= -50001,	//!< システムエラー
		}
	}
}
