using UnityEngine;
using System;

/// <summary>
/// 端末(ネイティブプラグイン)への橋渡し.
/// エディタ上ではネイティブ機能が無いので、エディタと同じ答え(購入なし・特典なし・何もしない)を返す.
/// </summary>
public class Native
{
	/// <summary>
	/// 課金の種類 (GetPurchaseType の値).
	/// </summary>
	public class PurchaseType
	{
		public const int ANDROID_INAPP = 0;	// Android のアプリ内課金
		public const int npi = 1;			// iOS のアプリ内課金
	}

	/// <summary>
	/// 課金の種類 (PurchaseType). エディタでは Android のアプリ内課金.
	/// </summary>
	public static int GetPurchaseType()
	{
		// Always ANDROID_INAPP.
		return 0;
	}

	/// <summary>
	/// アイテムの購入を要求する. エディタでは課金できないので購入は成立しない.
	/// </summary>
	public static void RequestPurchase(string productName, string productId, string url)
	{
		Debug.Log("Native.RequestPurchase: not available (" + productId + ")");
		// 課金できないので、購入はキャンセルされたと答える
		if (EL_Singleton<ItemShop>.IsValid())
		{
			// Both calls are skipped when no ItemShop instance exists.
			EL_Singleton<ItemShop>.GetInstance().buyItemError(":cancel");
			// the purchase ends with nothing bought (an empty item ID, as the restore answers)
			EL_Singleton<ItemShop>.GetInstance().buyItem(string.Empty);
		}
	}

	/// <summary>
	/// 購入済みアイテムの復元. エディタでは復元するものは無い.
	/// </summary>
	public static void RestorePurchasedItem(bool isManual)
	{
		Debug.Log("Native.RestorePurchasedItem: nothing to restore");
		// nothing was restored (an empty item ID)
		if (EL_Singleton<ItemShop>.IsValid())
		{
			EL_Singleton<ItemShop>.GetInstance().buyItem(string.Empty);
		}
	}

	/// <summary>
	/// プロモーションアイテムの確認と付与. エディタでは付与なし.
	/// </summary>
	public static void CheckAndGivePromotionItems(Action<bool, int> onComplete = null)
	{
		if (onComplete != null)
		{
			// Always reports false and 0.
			onComplete(false, 0);
		}
	}

	/// <summary>
	/// インストール元の情報. エディタではインストール元が無い.
	/// </summary>
	public static UserFromAttributeData GetInstallReferrer()
	{
		return null;
	}

	public static void SendIdfaOrAdidWithUid(string uid, bool isNewUser)
	{
	}

	public static void TrackPageView(string page)
	{
	}

	public static int checkRootedDevice()
	{
		return 0;
	}

	/// <summary>サウンドの再開状態 (0:再生可)</summary>
	public static int getSoundResume()
	{
		return 0;
	}

	public static bool hasValneTixHome()
	{
		return false;
	}

	public static bool hasKtBHome()
	{
		return false;
	}

	public static string GetUrlSchemeString()
	{
		return string.Empty;
	}

	public static void ResetUrlSchemeString()
	{
	}

	public static void PostClipboard(string text, Action onComplete)
	{
		Debug.Log("Native.PostClipboard: " + text);
		if (onComplete != null)
		{
			// The callback still runs, so a caller waiting on it continues.
			onComplete();
		}
	}

	public static void ShowInvitationCodeView(string code)
	{
	}

	public static void ProcessKillCommit()
	{
	}

	public static void launchMyselfMarket()
	{
		Debug.Log("Native.launchMyselfMarket");
	}

	public static void launchBrinonoHomeMarket()
	{
		Debug.Log("Native.launchBrinonoHomeMarket");
	}

	public static void LaunchMarket(string market)
	{
		Debug.Log("Native.LaunchMarket: " + market);
	}

	public static void BootBrowser(string url)
	{
		// Works on every platform through Unity.
		Application.OpenURL(url);
	}

	public static void applicationQuit()
	{
		// Unity ignores Application.Quit inside the editor.
		Application.Quit();
	}
}
