using UnityEngine;

/// <summary>
/// SNSへの投稿. 投稿用のURLを開き、端末のアプリ(無ければブラウザ)に渡します.
/// </summary>
namespace SNS
{
	/// <summary>
	/// Twitterへの投稿.
	/// </summary>
	public static class Twitter
	{
		/// <summary>
		/// 投稿する文の種類.
		/// </summary>
		public enum FormatType
		{
			News,		// お知らせの紹介
			Invite,		// 招待
		}

		private const string POST_URL = "https://twitter.com/intent/tweet?text=";

		/// <summary>
		/// 投稿できるか. 投稿画面はブラウザでも開けます.
		/// </summary>
		public static bool IsUseEnable()
		{
			return true;
		}

		/// <summary>
		/// 投稿画面を開きます.
		/// </summary>
		public static void PostMessage(string message, FormatType type)
		{
			Debug.Log("SNS.Twitter.PostMessage(" + type + "): " + message);
			Application.OpenURL(POST_URL + WWW.EscapeURL(message));
		}
	}

	/// <summary>
	/// LINEへの投稿.
	/// </summary>
	public static class Line
	{
		private const string POST_URL = "https://line.me/R/msg/text/?";

		/// <summary>
		/// 投稿できるか. 投稿画面はブラウザでも開けます.
		/// </summary>
		public static bool IsUseEnable()
		{
			return true;
		}

		/// <summary>
		/// 投稿画面を開きます.
		/// </summary>
		public static void PostMessage(string message)
		{
			Debug.Log("SNS.Line.PostMessage: " + message);
			Application.OpenURL(POST_URL + WWW.EscapeURL(message));
		}
	}
}
