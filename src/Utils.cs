using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

using UnityEngine;
using EdgeInsets = Brarovik.ScreenSafeArea.EdgeInsets;
using MsgPack;

/**
 * @brief ゲーム内で使用される汎用的な便利関数まとめクラス 
 * @date  2012/11/02
 */
public class Utils
{
    /// <summary>
    /// Android の画面タイプ 
    /// </summary>
    public enum AndroidScreenType
    {
        AndroidScreenType_4_3       = 0,        ///< 4:3  1024 x  768
        AndroidScreenType_16_9      = 1,        ///< 16:9 1280 x  720
        AndroidScreenType_16_10     = 2,        ///< 16:10 1280 x  800
        AndroidScreenTypeOther      = 3,        ///< その他
        AndroidScreenType_3_2       = AndroidScreenTypeOther,   ///< 3:2  960 x  640 (この版では「その他」)
        AS_16_10                    = AndroidScreenType_16_10,
        SMALLEST                    = AndroidScreenType_4_3,    ///< 一番縦の短い画面(4:3)
        AndroidScreenType_fit_u43   = AndroidScreenType_4_3,    ///< 4:3 に合わせる画面
        KitKat                      = AndroidScreenType_4_3,    ///< 横に広い画面(4:3)
        WIDE                        = AndroidScreenType_4_3,     ///< 横に広いタブレット
    };

    public enum IosScreenType
    {
        IosScreenType_IPhone        = 0,        ///< IPhone
        IosScreenType_IPad          = 1,        ///< IPad
		IosScreenType_IPhone5       = 2,        ///< IPhone5
        IosScreenType_IPhoneX       = 3,        ///< IPhoneX
		IosScreenType_IPhoneUnknown = 4,        ///< IPhoneXXX
    };

	private static int SHORT_COMMENT_SIZE = 20;
	private static readonly Vector3 DEFAULT_POSITION_DIALOG = new Vector3(0f, 0f, -500f);
	private static readonly string PREFIX_ON = "_on";
	private static readonly string PREFIX_OFF = "_off";
	private static readonly float[] REFER_ATTR_SPECIAL_SKILL_RATIO = new float[] { 0f, 0.1f, 0.15f, 0.25f, 0.35f, 1f };
	private static readonly char newlineChar = '\n';

	/**
	 * @brief 指定したレイヤーを含む子オブジェクトのレイヤーをすべて変更する
	 * @param[root] #Transform オブジェクトのTransform
	 * @param[layer] #int 変更するレイヤー
	 * @return なし
	 */
	public static void MoveToLayer(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		foreach(Transform child in root)
		{
			MoveToLayer(child, layer);
		}
	}

	public static void ChangeShaderColor(GameObject targetObject, string colorPropertyName, int a, int r, int g, int b)
	{
		ChangeShaderColor(targetObject, colorPropertyName, MakeColorByInt(r, g, b, a));
	}

	public static void ChangeShaderColor(GameObject targetObject, string colorPropertyName, Color color)
	{
		if(targetObject == null)
		{
			return;
		}

		MeshRenderer[] meshRenderers = targetObject.GetComponentsInChildren<MeshRenderer>();
		if(meshRenderers == null)
		{
			return;
		}

		ChangeShaderColor(meshRenderers, colorPropertyName, color);
	}

	public static void ChangeShaderColor(MeshRenderer[] meshRenderers, string colorPropertyName, Color color)
	{
		for(int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[ i ];

			if(meshRenderer.materials == null)
			{
				continue;
			}

			for(int j = 0; j < meshRenderer.materials.Length; j++)
			{
				meshRenderer.materials[ j ].SetColor(colorPropertyName, color);
			}
		}
	}

	public static void ChangeShaderColor(MeshRenderer[] meshRenderers, string colorPropertyName, float alpha)
	{
		for(int i = 0; i < meshRenderers.Length; i++)
		{
			MeshRenderer meshRenderer = meshRenderers[ i ];

			if(meshRenderer == null || meshRenderer.materials == null)
			{
				continue;
			}

			for(int j = 0; j < meshRenderer.materials.Length; j++)
			{
				Material material = meshRenderer.materials[ j ];

				Color color = material.GetColor(colorPropertyName);
				color.a = alpha;
				meshRenderer.materials[ j ].SetColor(colorPropertyName, color);
			}
		}
	}

	public static void AnimationPlayAll(GameObject obj, bool is_play = true, string[] ignore_object_name_array = null)
	{
		// アニメーション
		Animation[] anime_array = obj.transform.GetComponentsInChildren<Animation>();
		foreach(Animation anime in anime_array)	
		{
			if(checkIgnoreObject(anime.name, ignore_object_name_array))
				continue;

			if(is_play)	anime.Play();
			else		anime.Stop();
		}

		// アニメ紙芝居
		{
			exSpriteAnimation[] sprite_anime_array = obj.transform.GetComponentsInChildren<exSpriteAnimation>();
			foreach(exSpriteAnimation sprite_anime in sprite_anime_array)
			{
				if(checkIgnoreObject(sprite_anime.name, ignore_object_name_array))
					continue;

				if(is_play) sprite_anime.PlayDefault();
				else		sprite_anime.Stop();
			}

			// パーティクルのOn Off設定
			{
				ParticleSystem[] particle_system_array = obj.transform.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem particle_system in particle_system_array)
				{
					if(checkIgnoreObject(particle_system.name, ignore_object_name_array))
						continue;

					if(is_play)	particle_system.Play();
					else		particle_system.Stop();
				}
			}
		}
	}

	public static void AnimationSeekAll(GameObject obj, float seekTime, string[] ignore_object_name_array = null)
	{
		// アニメーション
		Animation[] anime_array = obj.transform.GetComponentsInChildren<Animation>();
		foreach(Animation anime in anime_array)	
		{
			if(checkIgnoreObject(anime.name, ignore_object_name_array))
				continue;

			foreach(AnimationState state in anime)
			{
				state.time = seekTime;
			}
			anime.Play();
		}

		// アニメ紙芝居
		{
			exSpriteAnimation[] sprite_anime_array = obj.transform.GetComponentsInChildren<exSpriteAnimation>();
			foreach(exSpriteAnimation sprite_anime in sprite_anime_array)
			{
				if(checkIgnoreObject(sprite_anime.name, ignore_object_name_array))
					continue;

				sprite_anime.PlayDefault();

				//再生時間を,Idleのtime.
				exSpriteAnimState state = sprite_anime.GetCurrentAnimation();
				if(state != null)
				{
					state.time = seekTime;
				}
			}

			// パーティクルのOn Off設定
			{
				ParticleSystem[] particle_system_array = obj.transform.GetComponentsInChildren<ParticleSystem>();
				foreach(ParticleSystem particle_system in particle_system_array)
				{
					if(checkIgnoreObject(particle_system.name, ignore_object_name_array))
						continue;

					particle_system.time = seekTime;
					particle_system.Play();
				}
			}
		}
	}

	// 無視するオブジェクトネームかを調べる.
	private static bool checkIgnoreObject(string object_name, string[] ignore_object_name_array)
	{
		if(ignore_object_name_array == null) return false;

		foreach(string ignore_object_name in ignore_object_name_array)
		{
			if(object_name == ignore_object_name)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 整数値の文字列を桁ごとにカンマ区切りにして返す
	/// </summary>
	/// <param name="_value">カンマを付ける整数値</param>
	/// <returns>カンマ区切りの文字列</returns>
	public static string ValueAddComma(int _value)
	{
		return _value.ToString("#,0");
	}

	/// <summary>
	/// NPCのリソースパスを返す.
	/// </summary>
	/// <param name="npcImg">N P Cの画像のファイル名.</param>
	/// <returns>NPCのリソースパス.</returns>
	public static string GetNpcPath(string npcImg)
	{
		return "npc/" + npcImg + ".png";
	}

	/// <summary>
	/// カード(小)のリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">カードの画像のファイル名.</param>
	/// <returns>カード(小)のリソースパス.</returns>
	public static string GetCardIconPath(string cardImg)
	{
		return "card/small/" + cardImg + ".png";
	}

	/// <summary>
	/// カード(中)のリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">カードの画像のファイル名.</param>
	/// <returns>カード大のリソースパス.</returns>
	public static string GetBigCardImagePath(string img)
	{
		return "card/middle/" + img + ".png";
	}

	/// <summary>
	/// カード(大)のリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">カードの画像のファイル名.</param>
	/// <returns>カード大のリソースパス.</returns>
	public static string GetBigCharaImagePath(string img)
	{
		return "card/big/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">レイドエリアのファイル名.</param>
	/// <returns>レイドエリアのリソースパス.</returns>
	public static string GetRaidAreaIconImagePath(string img)
	{
		return "coopraid/stage/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">レアドバナー画像のファイル名</param>
	/// <returns>階層ボスのリソースパス.</returns>
	public static string GetRaidAreaFilterBossBannerImagePath(string img)
	{
		return "coopraid/btn/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのキャラクターリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">ボスの画像のファイル名.</param>
	/// <returns>ボスのリソースパス.</returns>
	public static string GetRaidAreaCharaImagePath(string img)
	{
		return "coopraid/npc/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのバナー画像のリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">バナー画像のファイル名.</param>
	/// <returns>バナー画像のリソースパス.</returns>
	public static string GetRaidAreaBannerImagePath(string img)
	{
		return "coopraid/banner/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのティッカーのティッカーカードのリソースパスを返す
	/// </summary>
	/// <param name="cardImg">ティッカーカードの画像のファイル名</param>
	/// <returns>フィルター関係のボスボタン画像</returns>
	public static string GetRaidAreaTickerImagePath(string img)
	{
		return "coopraid/ticker/" + img + ".png";
	}

	/// <summary>
	/// レイドエリアのSP選択ボタンのリソースパスを返す.
	/// </summary>
	/// <param name="cardImg">SP選択ボタン画像のファイル名.</param>
	/// <returns>SP選択ボタン画像のリソースパス.</returns>
	public static string GetRaidAreaSpEventBtnImagePath(string img)
	{
		return "coopraid/btn/" + img + ".png";
	}

	/// <summary>
	/// ミッションのリソースパスを返す.
	/// </summary>
	/// <param name="img">ミッションの報酬画像のファイル名.</param>
	/// <returns>ミッションの報酬画像のリソースパス.</returns>
	public static string GetMissionRewardIconPath(string img)
	{
		return "mission/reward/" + img + ".png";
	}

	public static string GetStampShoutImagePath(string img)
	{
		return "coopraid/shout/" + img + ".png";
	}

	public static void DestroyTexture(ref Texture2D[] _texture_array)
	{
		if(_texture_array == null)
		{
			return;
		}

		for(int i = 0; i < _texture_array.Length; i++)
		{
			if(_texture_array[i] != null)
			{
				UnityEngine.Object.Destroy(_texture_array[i]);
			}
			_texture_array[i] = null;
		}

		_texture_array = null;
	}

	public static void DestroyTexture(Texture2D _texture)
	{
		if(_texture != null)
		{
			UnityEngine.Object.Destroy(_texture);
		}

		_texture = null;
	}

	public static void DestroyTexture(ref Texture2D _texture)
	{
		if(_texture != null)
		{
			UnityEngine.Object.Destroy(_texture);
		}

		_texture = null;
	}

	public static void DestroyTexture(ref List<Texture2D> _texture_list)
	{
		if(_texture_list == null)
		{
			return;
		}

		foreach(Texture2D _texture in _texture_list)
		{
			if(_texture != null)
			{
				UnityEngine.Object.Destroy(_texture);
			}
		}

		_texture_list.Clear();
		_texture_list = null;
	}

	public static void DestroyTexture(ref Dictionary<int, Texture2D> _texture_dictionary)
	{
		if(_texture_dictionary == null)
		{
			return;
		}

		foreach(int _key in _texture_dictionary.Keys)
		{
			if(_texture_dictionary[ _key ] != null)
			{
				UnityEngine.Object.Destroy(_texture_dictionary[ _key ]);
			}
		}

		_texture_dictionary.Clear();
		_texture_dictionary = null;
	}

	public static void DestroyTexture(ref Dictionary<string, Texture2D> _texture_dictionary)
	{
		if(_texture_dictionary == null)
		{
			return;
		}

		foreach(string _key in _texture_dictionary.Keys)
		{
			if(_texture_dictionary[ _key ] != null)
			{
				UnityEngine.Object.Destroy(_texture_dictionary[ _key ]);
			}
		}

		_texture_dictionary.Clear();
		_texture_dictionary = null;
	}

	/// <summary>
	/// 渡されたオブジェクトからテクスチャをセットする.
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="objectName">Object name.</param>
	/// <param name="tex">Tex.</param>
	/// <param name="propertyName">Property name.</param>
	public static void SetTexture(GameObject root, string objectName, Texture2D tex, string propertyName)
	{
		Transform t = root.transform.Find(objectName);

		if(t != null)
		{
			Renderer r = t.GetComponent<Renderer>();
			if(r != null && r.materials != null && r.materials.Length > 0)  
			{
				r.materials[ 0 ].SetTexture(propertyName, tex);
			}
		}
	}

	/**
	 * @brief 画面サイズのアスペクト比からAndroidの画面タイプを取得
	 * @param なし
	 * @return #AndroidScreenType 画面タイプ
	 */
	public static AndroidScreenType getAndroidScreenType()
	{
		float aspect = (float)Screen.width / (float)Screen.height;

		if(Mathf.Abs(aspect - (3.0f / 4.0f)) <= 0.01f) // 4:3 = 0.75
		{
			return AndroidScreenType.AndroidScreenType_4_3;
		}
		else if(Mathf.Abs(aspect - (9.0f / 16.0f)) <= 0.01f) // 16:9 = 0.5625
		{
			return AndroidScreenType.AndroidScreenType_16_9;
		}
		else if(Mathf.Abs(aspect - (10.0f / 16.0f)) <= 0.01f) // 16:10 = 0.625
		{
			return AndroidScreenType.AndroidScreenType_16_10;
		}

		return AndroidScreenType.AndroidScreenTypeOther;
	}

	/**
	 * @brief webviewのURLの最後に端末情報 osType パラメーター付加するメソッド
	 * @param string url パラメーターを付加する対象のURL
	 * @return string
	 */
	public static string AddOSTypeAndVersionToURL(string url)
	{
		string osType;
		byte[] bytes = Encoding.UTF8.GetBytes(AbstractNetworkAction.userId.ToString());
		string encoded = Convert.ToBase64String(bytes);

	#if UNITY_EDITOR || UNITY_ANDROID 
		osType = "android";
	#elif UNITY_IPHONE	
		osType = "ios";
	#endif

		if(url.Contains("?"))
		{
			url = url + "&osType=" + osType 
				+ "&ver=" + NetworkNative.getNativeVersionName()
				+ "&i=" + encoded;
		}
		else
		{
			url = url + "?osType=" + osType 
				+ "&ver=" + NetworkNative.getNativeVersionName()
				+ "&i=" + encoded;
		}


		// url付与現金購入Webフラグ
		int purchasetype = Native.GetPurchaseType();
		url += "&purchasetype=" + purchasetype;

		return url;
	}

	/**
	 * @brief  YESButton NOButton のポジションを入れ替えます。
	 * @param GameObject Yestボタンのゲームオブジェクト
	 * @param GameObject Noボタンのゲームオブジェクト
	 * @return void
	 * @date 20120828
	 */
	public static void SwitchYesNoButtonPosition(GameObject okButton, GameObject noButton)
	{
		Vector3 okPosition = okButton.transform.position;
		Vector3 noPosition = noButton.transform.position;

		if(okPosition.x < noPosition.x)
		{
			okButton.transform.position = noPosition;
			noButton.transform.position = okPosition;
		}
	}

	/**
	 * @brief ログイン時のパスワード忘れの際に起動するメソッド.
	 * メールアドレスには固定のメールアドレスに対し任意のニックネームとレベルを付加して送信する.
	 * また、userAgentは過去の不正利用者のたて込みを防ぐために使用する.（取得するのは簡単なので注意）
	 * @param nickname string ニックネーム
	 * @param level int レベル
	 * @return void
	 * @date 20140331
	 */
	public static void OpenMailerLoginPasswordForget(string nickname, string level, string mail, string secretAnswer)
	{
		string address = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_ADDRESS");
		string subject = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_SUBJECT");
		string body = string.Format(
			      GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY"), 
			      nickname + " , Lv" + level, mail, secretAnswer, NetworkNative.getDefaultUserAgent()
		      );

		string version = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
		Application.OpenURL("mailto:" + address +
			"?subject=" + subject +
			"&body=" + GameString.GetStringNoTrim("SYS_RETURN") + 
			GameString.GetStringNoTrim("SYS_RETURN") + 
			body + GameString.GetStringNoTrim("SYS_RETURN") + version
		);
	}

	/**
	 * @brief ログイン時のパスワード忘れの際に起動するメソッド.
	 * メールアドレスには固定のメールアドレスに対し任意のニックネームとレベルを付加して送信する.
	 * また、userAgentは過去の不正利用者のたて込みを防ぐために使用する.（取得するのは簡単なので注意）
	 * @param nickname string ニックネーム
	 * @param level int レベル
	 * @return void
	 * @date 20140331
	 */
	public static void OpenMailerLoginPasswordForgetGoogleAccount(string nickname, string level)
	{
		string address = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_ADDRESS");
		string subject = GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_SUBJECT_GOOGLE");
		string body = string.Format(
			GameString.GetString("ADVANCED_LOGIN_PASSWORD_FORGET_MAIL_BODY_GOOGLE"),
			nickname + " , Lv" + level, NetworkNative.getDefaultUserAgent()
		);

		string version = GameString.GetString("SYS_APP_VERSION") + NetworkNative.getNativeVersionName();
		Application.OpenURL("mailto:" + address +
			"?subject=" + subject +
			"&body=" + GameString.GetStringNoTrim("SYS_RETURN") + 
			GameString.GetStringNoTrim("SYS_RETURN") + 
			body + GameString.GetStringNoTrim("SYS_RETURN") + version
		);
	}

	/**
	 * @brief 与えられたObjectの自身含む子オブジェクト全てのActive状態を操作する.
	 */
	public static void DeactivateChildren(GameObject g, bool a = false)
	{
		if(g == null)
			return;

		g.SetActive(a);
		foreach(Transform child in g.transform)
		{
			DeactivateChildren(child.gameObject, a);
		}
	}

	/// <summary>
	/// HSVからRGBに変換
	/// </summary>
	/// <param name="h">Hue (色相) /0～360</param>
	/// <param name="s">Saturation (彩度) /0～1</param>
	/// <param name="v">Value (輝度) /0～1</param>
	public static Color GetRGBbyHSV(float h, float s, float v)
	{
		if(s == 0) return new Color(v, v, v);

		if(h < 0) h = h + 360;

		int a = Mathf.FloorToInt(h / 60.0f) % 6;
		float f = (h / 60.0f) - a;
		float m = v * (1 - s);
		float n = v * (1 - s * f);
		float k = v * (1 - s * (1 - f));

		switch(a)
		{
			case 0: return new Color(v, k, m);
			case 1: return new Color(n, v, m);
			case 2: return new Color(m, v, k);
			case 3: return new Color(m, n, v);
			case 4: return new Color(k, m, v);
			case 5: return new Color(v, m, n);
		}
		return Color.white;
	}

	/// <summary>
	/// 先頭に'#'のついたHTMLカラーコードからRGBに変換
	/// </summary>
	public static Color GetRGBbyHTMLColorCode(string code)
	{
		Color ret = Color.white;
		if(!string.IsNullOrEmpty(code) && code.StartsWith("#"))
		{
			ret.r = Utils.HexStrToInt(code.Substring(1, 2)) / 255.0f;
			ret.g = Utils.HexStrToInt(code.Substring(3, 2)) / 255.0f;
			ret.b = Utils.HexStrToInt(code.Substring(5, 2)) / 255.0f;
		}
		return ret;
	}

	/**
	 * @brief 渡された属性がもう一つの属性を含んでいるかどうか
	 * @param source
	 * @param attr
	 * @return 渡された属性がもう一つの属性を含んでいるかどうか
	 */
	public static bool ContainsAttr(int source, int attr)
	{
		switch (source)
		{
			case Consts.FIRE:
				return (attr == Consts.FIRE);
			case Consts.THUNDER:
				return (attr == Consts.THUNDER);
			case Consts.WATER:
				return (attr == Consts.WATER);

			//2属性
			case Consts.FIRE_THUNDER:
				return (attr == Consts.FIRE || attr == Consts.THUNDER);
			case Consts.WATER_THUNDER:
				return (attr == Consts.WATER || attr == Consts.THUNDER);
			case Consts.FIRE_WATER:
				return (attr == Consts.FIRE || attr == Consts.WATER);

			case Consts.ALL_ATTR:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// 属性ビットが指定の属性ビットを含んでいるかどうか判定する
	/// </summary>
	/// <returns><c>true</c>, 属性ビットが指定の属性ビットを含んでいる <c>false</c> 属性ビットが指定の属性ビットを含んでいない.</returns>
	/// <param name="sourceBit">源属性ビット(含んでいるかどうか判定する側).</param>
	/// <param name="attrBit">属性ビット(含んでいるかどうか判定される側).</param>
	public static bool IsContainAttrBit(int sourceBit, int attrBit)
	{
		return (sourceBit & attrBit) != 0;
	}

	/// <summary>
	/// 属性インデックスがもう一つの属性インデックスを含んでいるかどうか判定する
	/// </summary>
	/// <returns><c>true</c>, 属性インデックスがもう一つの属性インデックスを含んでいる <c>false</c> 属性インデックスがもう一つの属性インデックスを含んでいない.</returns>
	/// <param name="sourceIndex">源属性インデックス(含んでいるかどうか判定する側).</param>
	/// <param name="attrIndex">属性インデックス(含んでいるかどうか判定される側).</param>
	public static bool IsContainAttrIndex(int sourceIndex, int attrIndex)
	{
		int sourceAttrBit = ConvertAttrIndexToBit(sourceIndex);
		int attrBit = ConvertAttrIndexToBit(attrIndex);
		return IsContainAttrBit(sourceAttrBit, attrBit);
	}

	public static int ToAttr(bool fire, bool thunder, bool water)
	{
		int iFire = fire == true ? 1 : 0; 
		int iThunder = thunder == true ? 1 : 0; 
		int iWater = water == true ? 1 : 0; 
		return ToAttr(iFire, iThunder, iWater);
	}

	public static int ToAttr(int fire, int thunder, int water)
	{
		int result = Consts.NONE_ATTR;
		switch(fire + water + thunder)
		{
			case 0:
				result = Consts.NONE_ATTR;
				break;
			case 1: 
				result = 0 * fire + 1 * water + 2 * thunder;
				break;
			case 2:
			case 3:
				result = fire + 2 * water + 3 * thunder;
				break;
			default:
				result = Consts.NONE_ATTR;
				break;
		}
		return result;
	}

	public static void AttrToFlags(int attr, out bool fire, out bool thunder, out bool water)
	{
		fire = ContainsAttr(attr, Consts.FIRE);
		thunder = ContainsAttr(attr, Consts.THUNDER);
		water = ContainsAttr(attr, Consts.WATER);
	}

	/// <summary>
	/// 指定した時間経過でコールバックする.
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="callback">Callback.</param>
	public static IEnumerator WaitForSecondsCallback(float time, Action callback)
	{
		yield return new WaitForSeconds(time);
		callback();
	}

	/// <summary>
	/// 1フレーム待ちコールバック.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public static IEnumerator WaitForOneFrame(Action callback)
	{
		yield return null;
		callback();
	}

	///<summary>
	/// 指定した時間分待機する。（Time.realtimeSinceStartupを使用。）
	///</summary>
	///<param name = "time">時間。</param>
	///<returns >待機開始からのIEnumerator</returns>
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - (start + time) < 0)
		{
			yield return null;
		}
	}

	public static IEnumerator WaitForRealSeconds(float time, Action callback)
	{
		float start = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
		callback();
	}

	/// <summary>
	/// 条件を満たすまで毎フレーム待機し、満たしたらコールバックする.
	/// </summary>
	/// <param name="onUpdate">毎フレーム判定する条件.</param>
	/// <param name="onComplete">条件を満たした時に呼ぶメソッド.</param>
	public static IEnumerator WaitForUpdateFunction(OnUpdateDelegate onUpdate, Action onComplete)
	{
		if(onUpdate != null)
		{
			while(!onUpdate())
			{
				yield return null;
			}
		}

		if(onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// オブジェクトを削除する.
	/// </summary>
	public static void SafeDestroy(ref GameObject obj)
	{
		if(obj == null)
		{
			return;
		}
		else
		{
			UnityEngine.Object.Destroy(obj);
			obj = null;
		}
	}

	/// <summary>
	/// オブジェクトを削除する.
	/// </summary>
	public static void SafeDestroyGeneric<T>(ref T obj) where T : Component
	{
		if(obj == null)
		{
			return;
		}
		else
		{
			UnityEngine.Object.Destroy(obj.gameObject);
			obj = null;
		}
	}

	/// <summary>
	/// オブジェクトリストからオブジェクトを削除し、リストの参照を破棄する.
	/// </summary>
	public static void SafeDestroyList(ref List<GameObject> objList)
	{
		if(objList == null)
		{
			return;
		}
		else
		{
			for(int i = 0, end = objList.Count; i < end; ++i)
			{
				if(objList[ i ] == null)
				{
					continue;
				}
				UnityEngine.Object.Destroy(objList[ i ]);
			}
		}
		objList = null;
	}

	/// <summary>
	/// オブジェクトリストからオブジェクトを削除し、リストの参照を破棄する.
	/// </summary>
	public static void SafeDestroyGenericList<T>(ref List<T> objList) where T : Component
	{
		if(objList == null)
		{
			return;
		}
		else
		{
			for(int i = 0, end = objList.Count; i < end; ++i)
			{
				if(objList[ i ] == null)
				{
					continue;
				}
				T comp = objList[ i ];
				UnityEngine.Object.Destroy(comp.gameObject);
			}
		}
		objList = null;
	}

	/**
	 * @brief 攻撃力と敵属性、味方属性を考慮してスキル以外のダメージを算出.
	 * @return ダメージ
	 */
	public static int CalculateDamage(int baseAttack, int targetCount, float percentageAS, float percentageSS,
		int valueAS, int valueSS, int attackerAttr, int defenderAttr, int comboNum, float random, float percentageSpPanel = 0f, int valueSpPanel = 0)
	{
		if(targetCount == 0)
		{
			targetCount = 1;
		}

		int damage = 0;

		// ダメージ計算
		int onceAttack = baseAttack / targetCount / 2;		// (攻撃力 / 相手数 / 2)
		damage = onceAttack + (int)((float)onceAttack * (percentageAS + percentageSS + percentageSpPanel));	// (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (アシストの％値等)
		if(attackerAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			damage = (int)(damage * Consts.AISHOU[ attackerAttr, defenderAttr ]);		// ダメージ = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (アシストの％値等) * (相生相克)
		}
		damage = damage + (int)(damage * (comboNum * 0.01f));		// ダメージ = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (アシストの％値等) * (相生相克) * (コンボ数依存の％値)
		damage = (int)(damage * random);						// ダメージ = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (アシストの％値等) * (相生相克) * (コンボ数依存の％値) * ランダム値

		damage = damage + valueAS + valueSS + valueSpPanel;		// ダメージ = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (アシストの％値等) * (相生相克) * (コンボ数依存の％値) * ランダム値 + (アシストの固定値)

		if(damage < 1)
		{
			damage = 1;
		}

		return damage;
	}

	/**
	 * @brief  攻撃力と敵属性、スキル属性、味方属性を考慮してスキルを使用した際のダメージを算出.
	 * @return ダメージ
	 */
	public static int CalculateSSDamage(int attack, float percentage, int value, int skillAttr, int defenderAttr, int comboNum, float random, SkillData.Type skillType = SkillData.Type.Attack)
	{
		int damage = attack;

		switch(skillType)
		{
			case SkillData.Type.Meteor:
			case SkillData.Type.PartyHPReduceAttack:
			case SkillData.Type.TwoAttrMeteor:
			case SkillData.Type.ChainSlash:
			case SkillData.Type.ReduceReboundAttack:
			case SkillData.Type.GrowAttack:
			case SkillData.Type.QuizAttack:
			case SkillData.Type.DeckAttrAttack:
			case SkillData.Type.SplitAttack:
			case SkillData.Type.ChainSlashAll:
			case SkillData.Type.QuizMeteor:
			case SkillData.Type.DeckSubAttrAttack:
			case SkillData.Type.UnifiedAttack:
			case SkillData.Type.DamageAccumulationAttack:
			case SkillData.Type.RecoverAccumulationAttack:
			case SkillData.Type.PredationAttack:
			case SkillData.Type.PanelBomber:
				damage = (int)(attack * percentage);
				break;

			default:
				damage = attack + (int)(attack * percentage);
				break;
		}

		if(skillAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			damage = (int)(damage * Consts.AISHOU[ skillAttr, defenderAttr ]);
		}

		damage = damage + (int)(damage * (EL_Singleton<QuestManager>.GetInstance().comboNum * 0.01f));
		damage = (int)(damage * random);
		damage = damage + value;

		if(damage < 1)
		{
			damage = 1;
		}

		return damage;
	}

	/**
	 * @brief  攻撃力と敵属性、スキル属性、味方属性を考慮せずにスキルを使用した際のダメージを算出.
	 * @return ダメージ
	 */
	public static int CalculateSSDamageIgnoreCombo(int attack, int value, int skillAttr, int defenderAttr, float random, SkillData.Type skillType = SkillData.Type.Attack)
	{
		int damage = attack;

		//属性相性の計算
		if(skillAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			damage = (int)(damage * Consts.AISHOU[ skillAttr, defenderAttr ]);
		}
		damage = (int)(damage * random);
		damage = damage + value;

		if(damage < 1)
		{
			damage = 1;
		}

		return damage;
	}

	/// <summary>
	/// 敵に与えるダメージに各種バフを適用する
	/// </summary>
	/// <returns>ダメージ</returns>
	public static int CalculateEnemyDamageAppliedBuff(Enemy target, int baseDamage, int damageAttr, Card.DamageUpParam damageUpParam, bool isSSNonAttrAttack = false, int dispelBitFlag = 0)
	{
		int damage = baseDamage;

		List<Enemy.BuffType> dispelList = null;
		if(target != null)
		{
			dispelList = target.GetDispelList(dispelBitFlag);
		}

		// 防御力アップ
		if(dispelList != null && !dispelList.Contains(Enemy.BuffType.Guard))
		{
			damage = CalculateEnemyDamageAppliedGuard(damage, damageAttr, target, isSSNonAttrAttack);
		}

		// ダメージアップ
		damage = CalculateEnemyDamageAppliedDamageUp(damage, damageUpParam);

		// 属性弱体化
		damage = CalculateEnemyDamageAppliedWeakenl(damage, damageAttr, target, isSSNonAttrAttack);

		// ダメージ固定化
		int overwriteDamage = -1;
		if(dispelList != null && !dispelList.Contains(Enemy.BuffType.DamageBlock))
		{
			overwriteDamage = CalculateEnemyDamageAppliedDamageBlock(damage, damageAttr, target, isSSNonAttrAttack);
		}

		// 属性完全吸収
		if(dispelList != null && !dispelList.Contains(Enemy.BuffType.AttrAbsorption))
		{
			damage = CalculateEnemyDamageAppliedAttrAbsorption(damage, damageAttr, target, overwriteDamage);
		}
		return damage;
	}

	// 防御力アップ
	public static int CalculateEnemyDamageAppliedGuard(int baseDamage, int damageAttr, Enemy target, bool isSSNonAttrAttack)
	{
		if(target == null)
		{
			return baseDamage;
		}

		Enemy.Buff enemyBuff = target.GetBuff(Enemy.BuffType.Guard);
		if(enemyBuff == null)
		{
			return baseDamage;
		}

		int damage = baseDamage;
		if(IsValidAttrForBuff(damageAttr, enemyBuff, isSSNonAttrAttack))
		{
			if(enemyBuff.valueType == Consts.DIRECT_VALUE)
			{
				damage -= enemyBuff.value;
			}
			else
			{
				damage -= Mathf.FloorToInt((float)damage * (float)enemyBuff.value / 100.0f);
			}
		}

		return damage;
	}

	// ダメージアップ
	public static int CalculateEnemyDamageAppliedDamageUp(int baseDamage, Card.DamageUpParam damageUpParam)
	{
		if(damageUpParam == null)
		{
			return baseDamage;
		}

		int damage = baseDamage;
		damage = Mathf.FloorToInt(baseDamage * (1.0f + (damageUpParam.damageUpRate) / 100.0f) + damageUpParam.damageUpValue);

		return damage;
	}

	// 属性弱体化
	public static int CalculateEnemyDamageAppliedWeakenl(int baseDamage, int damageAttr, Enemy target, bool isSSNonAttrAttack)
	{
		if(target == null)
		{
			return baseDamage;
		}

		Enemy.Buff enemyBuff = target.GetBuff(Enemy.BuffType.AttrWeaken);
		if(enemyBuff == null)
		{
			return baseDamage;
		}

		int damage = baseDamage;
		if(IsValidAttrForBuff(damageAttr, enemyBuff, isSSNonAttrAttack))
		{
			if(enemyBuff.valueType == Consts.DIRECT_VALUE)
			{
				damage += enemyBuff.value;
			}
			else
			{
				damage += Mathf.FloorToInt((float)damage * (float)enemyBuff.value / 100.0f);
			}
		}
		return damage;
	}

	// 属性完全吸収
	public static int CalculateEnemyDamageAppliedAttrAbsorption(int baseDamage, int damageAttr, Enemy target, int overwriteDamage)
	{
		if(target == null)
		{
			return baseDamage;
		}
		Enemy.Buff enemyBuff = target.GetBuff(Enemy.BuffType.AttrAbsorption);
		if(enemyBuff == null)
		{
			if(overwriteDamage >= 0)
			{
				baseDamage = overwriteDamage;
			}
			return baseDamage;
		}
		int damage = baseDamage;
		if(((1 << damageAttr) & enemyBuff.attr) != 0) // 完全吸収
		{
			if(enemyBuff.valueType == Consts.DIRECT_VALUE)
			{
				damage = -enemyBuff.value;
			}
			else
			{
				damage = (int)(-((float)damage * (float)enemyBuff.value / 100.0f));
			}
		}
		else if(overwriteDamage >= 0)
		{
			damage = overwriteDamage;
		}
		return damage;
	}

	// ダメージ固定化
	private static int CalculateEnemyDamageAppliedDamageBlock(int baseDamage, int damageAttr, Enemy target, bool isSSNonAttrAttack)
	{
		int overwriteDamage = -1;
		if(target == null)
		{
			return overwriteDamage;
		}

		Enemy.Buff enemyBuff = target.GetBuff(Enemy.BuffType.DamageBlock);
		if(enemyBuff == null)
		{
			return overwriteDamage;
		}

		if(IsValidAttrForBuff(damageAttr, enemyBuff, isSSNonAttrAttack) && baseDamage <= enemyBuff.value)
		{
			overwriteDamage = 0;
		}

		return overwriteDamage;
	}

	/// <summary>
	/// カード使用時のスターターフィールドで受けるダメージを求める
	/// </summary>
	/// <returns>受けるダメージ値</returns>
	public static int CalculatePlayerDamage(int baseAttack, int targetCount, float percentage, int value, int attackerAttr, int defenderAttr, float random, bool isGuardIgnone = false)
	{
		if(targetCount == 0)
		{
			targetCount = 1;
		}

		// ガードアップカードの効果値
		float panelGuardRatio = 0.0f;
		int panelGuardValue = 0;
		if(!isGuardIgnone)
		{
			QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
			panelGuardRatio = quizManager.GetCurrentPanelValueMax((int)QuizData.PanelColor.Gold, (int)QuizData.PanelDetail.ValueParamType.Rate) / 100.0f;
			panelGuardValue = quizManager.GetCurrentPanelValueMax((int)QuizData.PanelColor.Gold, (int)QuizData.PanelDetail.ValueParamType.Value);
		}

		int damage = 0;

		// ダメージ計算
		int onceAttack = baseAttack / targetCount / 2;		// (攻撃力 / 相手数 / 2)
		damage = onceAttack + (int)(onceAttack * percentage);	// (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (スキルの％値等)

		if(attackerAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			damage = (int)(damage * Consts.AISHOU[ attackerAttr, defenderAttr ]);
		}

		damage = (int)(damage * random);			// ダメージ計算 = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (スキルの％値等) * (相生相克) * ランダム値

		damage = damage + value;					// ダメージ計算 = (攻撃力 / 相手数 / 2) + (攻撃力 / 相手数 / 2) * (スキルの％値等) * ランダム値 + 固定値

		// ガードアップカード効果
		if(panelGuardRatio > 0.0f)
		{
			damage = Mathf.FloorToInt(damage * (1.0f - panelGuardRatio));
		}
		if(panelGuardValue > 0)
		{
			damage -= panelGuardValue;
		}

		if(damage < 1)
		{
			damage = 1;
		}

		return damage;
	}

	/**
	 * @brief 防御力アップを考慮したダメージ算出.
	 * 与えるダメージの減少
	 * @param attack 攻撃力
	 * @param attackAttr 攻撃属性
	 * @param guardAttr 防御属性
	 * @param paramType ％か数値か(1,2)
	 * @param guardValue 数値
	 */
	public static int CalculateGuardDamage(int attack, int attackAttr, int guardAttr, int paramType, int guardValue)
	{
		int result = attack;

		if(((1 << attackAttr) & guardAttr) != 0)
		{ // 攻撃属性による効果確認
			if(paramType == Consts.DIRECT_VALUE)
			{
				result -= guardValue;
			}
			else if(paramType == Consts.PERCENT)
			{
				result -= (int)((float)result * (float)guardValue / 100.0f);
			}
		}

		return result;
	}

	public static int CalculateWeakenAttributeDamage(int attack, int attackAttr, int weakenAttr, int paramType, int weakenValue)
	{
		int result = attack;

		if(((1 << attackAttr) & weakenAttr) != 0)
		{ // 攻撃属性による効果確認
			if(paramType == Consts.DIRECT_VALUE)
			{
				result += weakenValue;
			}
			else if(paramType == Consts.PERCENT)
			{
				result += (int)((float)result * (float)weakenValue / 100.0f);
			}
		}

		return result;
	}

	/**
	 * @brief 攻撃力と敵属性、味方属性を考慮して単体QTEのダメージを算出.
	 * @return ダメージ
	 */
	public static int CalculateSingleQTEDamageWithAttr(int baseDamage, int attackerAttr, int defenderAttr)
	{
		int damage = 0;

		float aishou = 1.0f;
		if(attackerAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			aishou = Consts.AISHOU[ attackerAttr, defenderAttr ];
		}
		damage = (int)(baseDamage * aishou);

		return damage;
	}

	/**
	 * @brief 攻撃力と敵属性、味方属性を考慮して、混乱攻撃ダメージを算出.
	 * @return ダメージ
	 */
	public static int CalculateConfuseDamage(int baseAttack, int targetCount, int confuseRate, int confuseValue, int attackerAttr, int defenderAttr, int comboNum, float random)
	{
		if(targetCount == 0)
		{
			targetCount = 1;
		}

		int damage = 0;
		float attack = baseAttack / targetCount / 2;
		float comboDamage = 1.0f;
		if(attackerAttr != Consts.NONE_ATTR && defenderAttr != Consts.NONE_ATTR)
		{
			comboDamage = Consts.AISHOU[ attackerAttr, defenderAttr ];
		}
		float percentage = (float)(confuseRate) / 100.0f;
		float comboBonus = (float)(comboNum) * 0.01f + 1.0f;

		// ダメージ計算
		damage = (int)(attack * comboDamage * percentage * comboBonus * random) + confuseValue;

		if(damage < 1)
		{
			damage = 1;
		}

		return damage;
	}

	public static int ConvertAttributeBit(int attr)
	{
		int result = 0;

		if(attr == Consts.FIRE)
		{
			result |= Consts.FIRE_BIT;
		}
		if(attr == Consts.WATER)
		{
			result |= Consts.WATER_BIT;
		}
		if(attr == Consts.THUNDER)
		{
			result |= Consts.THUNDER_BIT;
		}
		if(attr == Consts.DARK)
		{
			result |= Consts.DARK_BIT;
		}
		if(attr == Consts.LIGHT)
		{
			result |= Consts.LIGHT_BIT;
		}

		return result;
	}

	[Obsolete("aa")]
	public static int convertAttrToBitField(int attr)
	{
		int result;

		switch(attr)
		{
			// 炎
			case 0:
				result = 1;
				break;
			// 水
			case 1:
				result = 2;
				break;
			// 雷
			case 2:
				result = 4;
				break;
			// 炎・水
			case 3:
				result = 3;
				break;
			// 炎・雷
			case 4:
				result = 5;
				break;
			// 水・雷
			case 5:
				result = 6;
				break;
			// 炎・水・雷
			case 6:
				result = 7;
				break;
			// その他
			default:
				result = 0;
				break;
		}

		return result;
	}

	/// <summary>
	/// パラメーターラベルフレームの名前を属性から取得する
	/// </summary>
	/// <param name="attr">Attr.</param>
	public static string GetParamLabelFrameName(int attr)
	{
		string base_name;
		string result;

		base_name = "paramLabelFrame";

		switch(attr)
		{
			case Consts.FIRE: // 火
				result = base_name + "_fire";
				break;
			case Consts.WATER: // 水
				result = base_name + "_water";
				break;
			case Consts.THUNDER: // 雷
				result = base_name + "_thunder";
				break;
			default: // その他
				result = string.Empty;
				break;
		}

		return result;
	}

	/// <summary>
	/// カード枠画像名を返す
	/// </summary>
	public static string GetFrameName(int attr, int rarity = Consts.RARITY_C)
	{
		string result = string.Empty;
		string base_name;

		base_name = "face_frame";

		switch(attr)
		{
			case Consts.FIRE:		// 火

				result += base_name + "_fire";

				break;
			case Consts.WATER:		// 水

				result += base_name + "_water";

				break;
			case Consts.THUNDER:	// 雷

				result += base_name + "_thunder";

				break;
			case Consts.DARK:		// 闇

				result += base_name + "_dark";

				break;
			case Consts.LIGHT:		// 光

				result += base_name + "_light";

				break;
		}

		switch(rarity)
		{
			case Consts.RARITY_LEGEND:
				{
					result += "_L";
				}
				break;

			case Consts.RARITY_SS:
			case Consts.RARITY_SSP:
				{
					result += "_SS";
				}
				break;
		}

		return result;
	}

	/// <summary>
	/// サブ属性フレーム画像名を返す
	/// </summary>
	public static string GetSubFrameName(string postFix, int attr, int rarity = Consts.RARITY_C)
	{
		string result = string.Empty;
		string base_name;

		base_name = "face_frame_sub_";
		base_name += postFix;

		if(attr == Consts.NONE_ATTR)
		{
			return result;
		}

		switch(attr)
		{
			case Consts.FIRE:		// 火

				result += base_name + "_fire";

				break;
			case Consts.WATER:		// 水

				result += base_name + "_water";

				break;
			case Consts.THUNDER:	// 雷

				result += base_name + "_thunder";

				break;
			case Consts.DARK:		// 闇

				result += base_name + "_dark";

				break;
			case Consts.LIGHT:		// 光

				result += base_name + "_light";

				break;
		}

		switch(rarity)
		{
			case Consts.RARITY_LEGEND:
				{
					result += "_L";
				}
				break;

			case Consts.RARITY_SS:
			case Consts.RARITY_SSP:
				{
					result += "_SS";
				}
				break;
		}

		return result;
	}

	public static string GetLargeFrameName(int attr, int rarity = Consts.RARITY_C)
	{
		string base_name;
		string result;

		base_name = "mid_frame";
		result = string.Empty;

		if(attr == Consts.NONE_ATTR)
		{
			return result;
		}

		result += base_name;

		switch(attr)
		{
			case Consts.FIRE:		// 火

				result += "_fire";

				break;
			case Consts.WATER:		// 水

				result += "_water";

				break;
			case Consts.THUNDER:	// 雷

				result += "_thunder";

				break;
			case Consts.DARK:		// 闇

				result += "_dark";

				break;
			case Consts.LIGHT:		// 光

				result += "_light";

				break;
		}

		switch(rarity)
		{
			case Consts.RARITY_LEGEND:
				{
					result += "_L";
				}
				break;

			case Consts.RARITY_SS:
			case Consts.RARITY_SSP:
				{
					result += "_SS";
				}
				break;
		}

		return result;
	}

	public static string GetLargeSubFrameName(int attr, int rarity = Consts.RARITY_C)
	{
		string base_name;
		string result;

		base_name = "mid_frame_sub";
		result = string.Empty;

		if(attr == Consts.NONE_ATTR)
		{
			return result;
		}

		result += base_name;

		switch(attr)
		{
			case Consts.FIRE:		// 火

				result += "_fire";

				break;
			case Consts.WATER:		// 水

				result += "_water";

				break;
			case Consts.THUNDER:	// 雷

				result += "_thunder";

				break;
			case Consts.DARK:		// 闇

				result += "_dark";

				break;
			case Consts.LIGHT:		// 光

				result += "_light";

				break;
		}

		switch(rarity)
		{
			case Consts.RARITY_LEGEND:
				{
					result += "_L";
				}
				break;

			case Consts.RARITY_SS:
			case Consts.RARITY_SSP:
				{
					result += "_SS";
				}
				break;
		}

		return result;
	}

	/**
	 * @brief 文章を短縮する(20文字まで表示)
	 *
	 * 20文字以上なら、20文字区切りに...を付加する
	 */
	public static string CommentToShort(string comment)
	{
		if(comment.Length > SHORT_COMMENT_SIZE)
		{
			return comment.Substring(0, SHORT_COMMENT_SIZE) + "...";
		}
		else
		{
			return comment;
		}
	}

	/**
	 * @brief 与えられた属性を日本語表記に変換する
	 */
	public static string AttributeToText(int attr)
	{
		string result = string.Empty;

		switch(attr)
		{
			case Consts.FIRE:
				result = GameString.GetString("SYS_FIRE");
				break;
			case Consts.THUNDER:
				result = GameString.GetString("SYS_THUNDER");
				break;
			case Consts.WATER:
				result = GameString.GetString("SYS_WATER");
				break;
			case Consts.DARK:
				result = GameString.GetString("SYS_DARK");
				break;
			case Consts.LIGHT:
				result = GameString.GetString("SYS_LIGHT");
				break;
			case Consts.NONE_ATTR:
				result = GameString.GetString("SYS_NON_ATTR");
				break;

			default:
				result = string.Empty;
				break;
		}

		return result;
	}

	/**
	 * @brief DateTimeをUNIX TIME(秒)に変換
	 * @param time (日本時間で求められた時間)
	 * @return UNIXTIME(秒)
	 */
	public static int DateTimeToUnixTime(DateTime time)
	{
		DateTime st = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return (int)(time - st).TotalSeconds;
	}

	/**
	 * @brief レスポンスから渡されたヘルパーデータの配列を、
	 * ヘルプ相手(新規→協力済み)の順にソートする
	 * @param helpers ソートを行うヘルパーデータの配列
	 * @return ヘルパーデータの配列(ソート済み)
	 */
	public static HelperData[] SortHelpers(HelperData[] helpers)
	{
		//ソートを行います
		return helpers.OrderBy(h => (h.status.isFollowing && h.status.isFollower) ? 0 : ((h.status.isFollowing) ? 1 : ((h.status.isFollower) ? 2 : 3))).ToArray();
	}

	/**
	 * @brief 0〜1の値の確率に当選したかを返します
	 * @param[in] hitRatio #float Hitする確率
	 * @return 当選か否かを示す真偽値
	 */
	public static bool Roulette(float hitRatio)
	{
		bool _reth;

		if(hitRatio <= 0)
		{
			return (false);
		}

		_reth = (UnityEngine.Random.Range(0, 1f) <= hitRatio);

		return (_reth);
	}

	public static List<SkillData> GetValidAwakeSkillList(UserDeckData param)
	{
		List<SkillData> result = new List<SkillData>();
		if(param.AwakeSkills != null)
		{
			for(int i = 0, end = Mathf.Min(param.awakeSkillLevel, param.AwakeSkills.Length); i < end; ++i)
			{
				SkillData skill = param.AwakeSkills[ i ];
				result.Add(skill);
			}
		}
		if(param.exceedAwakeSkills != null)
		{
			for(int i = 0, end = param.exceedAwakeSkills.Length; i < end; ++i)
			{
				SkillData skill = param.exceedAwakeSkills[ i ];
				result.Add(skill);
			}
		}
		return result;
	}

	public static SkillData[] GetValidAwakeSkills(UserDeckData param)
	{
		List<SkillData> result = GetValidAwakeSkillList(param);
		return result.ToArray();
	}

	public static SkillData[] GetAdvancedAwakeSkills(UserDeckData param)
	{
		if(param.IsAdSSActiveFlag || param.IsAdvancedStatus)
		{
			return param.GetAdvancedStatusSkills();
		}
		return null;
	}

	public static List<SkillData> GetValidAwakeAndExAwakeSkills(EditCardInfo info)
	{
		List<SkillData> result = new List<SkillData>();
		List<SkillData> awakeSkill = GetValidAwakeSkillsOnly(info);
		result.AddRange(awakeSkill);
		if(info.exceedAwakeSkills != null)
		{
			for(int i = 0, end = info.exceedAwakeSkills.Length; i < end; ++i)
			{
				SkillData skill = info.exceedAwakeSkills[ i ];
				result.Add(skill);
			}
		}
		return result;
	}

	public static List<SkillData> GetValidAwakeSkillsOnly(EditCardInfo info)
	{
		List<SkillData> result = new List<SkillData>();
		if(info.awakeSkills != null)
		{
			for(int i = 0, end = Mathf.Min(info.awakeSkillLevel, info.awakeSkills.Length); i < end; ++i)
			{
				SkillData skill = info.awakeSkills[ i ];
				result.Add(skill);
			}
		}
		return result;
	}

	/// <summary>
	/// SSカード用の背景テクスチャのパスを属性から取得する
	/// </summary>
	public static string GetSSCardBackgroundPath(int attr)
	{
		string path = "Textures/CardStatusView/bg_";

		switch(attr)
		{
			case Consts.FIRE:		// 火
				path += "fire";
				break;

			case Consts.WATER:		// 水
				path += "water";
				break;

			case Consts.THUNDER:	// 雷
				path += "thunder";
				break;

			default:
				path += "fire"; 	// それ以外は炎で返す
				break;
		}

		return path;
	}

	/// <summary>
	/// 伝説カード用の背景テクスチャのパスを属性から取得する
	/// </summary>
	/// <param name="attr">属性</param>
	/// <returns>レジェンドカード用背景テクスチャのパス</returns>
	public static string GetLegendCardBackgroundPath(int attr)
	{
		string path = "Textures/CardStatusView/LegendCardStatus/";

		switch(attr)
		{
			case Consts.FIRE:		// 火
				path += "LG_Frm04_BG_Fire";
				break;

			case Consts.WATER:		// 水
				path += "LG_Frm04_BG_Water";
				break;

			case Consts.THUNDER:	// 雷
				path += "LG_Frm04_BG_Thunder";
				break;
		}

		return path;
	}

	public static string GetRareIconName(int rarity)
	{
		string result = string.Empty;

		switch(rarity)
		{
			case Consts.RARITY_C:
				result += "rare_C";
				break;
			case Consts.RARITY_CP:
				result += "rare_Cplus";
				break;
			case Consts.RARITY_B:
				result += "rare_B";
				break;
			case Consts.RARITY_BP:
				result += "rare_Bplus";
				break;
			case Consts.RARITY_A:
				result += "rare_A";
				break;
			case Consts.RARITY_AP:
				result += "rare_Aplus";
				break;
			case Consts.RARITY_S:
				result += "rare_S";
				break;
			case Consts.RARITY_SP:
				result += "rare_Splus";
				break;
			case Consts.RARITY_SS:
				result += "rare_SS";
				break;
			case Consts.RARITY_SSP:
				result += "rare_SSplus";
				break;
			case Consts.RARITY_LEGEND:
				result += "rare_l";
				break;
			default:
				break;
		}

		return result;
	}

	public static string GetRarityName(int rarity)
	{
		string result = string.Empty;

		switch(rarity)
		{
			case Consts.RARITY_C:
				result = "C";
				break;
			case Consts.RARITY_CP:
				result = "C+";
				break;
			case Consts.RARITY_B:
				result = "B";
				break;
			case Consts.RARITY_BP:
				result = "B+";
				break;
			case Consts.RARITY_A:
				result = "A";
				break;
			case Consts.RARITY_AP:
				result = "A+";
				break;
			case Consts.RARITY_S:
				result = "S";
				break;
			case Consts.RARITY_SP:
				result = "S+";
				break;
			case Consts.RARITY_SS:
				result = "SS";
				break;
			case Consts.RARITY_SSP:
				result = "SS+";
				break;
			case Consts.RARITY_LEGEND:
				result = "L";
				break;
			default:
				break;
		}

		return result;
	}

	public static string GetCardNameWithRarityFormat(int rarity, string name)
	{
		return string.Format(GameString.GetString("CARD_NAME_WITH_RARITY_FORMAT"), GetRarityName(rarity), name);
	}

	/// <summary>
	/// プレゼントアイコンのスプライト名を取得する
	/// </summary>
	/// <param name="type">プレゼントタイプ.</param>
	public static string GetPresentIconName(Consts.PRESENT_TYPE type)
	{
		switch(type)
		{
			case Consts.PRESENT_TYPE.CRYSTAL:
				return "present_crystal";
			case Consts.PRESENT_TYPE.FP:
				return "present_mate";
			case Consts.PRESENT_TYPE.MONEY:
				return "present_money";
			case Consts.PRESENT_TYPE.EXP:
				return "present_exp";
			case Consts.PRESENT_TYPE.COSTUP:
				return "present_cost";
			case Consts.PRESENT_TYPE.CARDLIMITUP:
				return "present_box";
			case Consts.PRESENT_TYPE.EVENT_POINT:
				return "present_pt";
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// サブクエスト報酬アイコンのスプライト名を取得する
	/// </summary>
	/// <returns>The sub mission reward icon name.</returns>
	/// <param name="type">Type.</param>
	public static string GetSubMissionRewardIconName(Consts.SUBMISSION_REWARD_TYPE type)
	{
		switch(type)
		{
			case Consts.SUBMISSION_REWARD_TYPE.NONE:
				break;

			case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
				return "present_crystal";

			case Consts.SUBMISSION_REWARD_TYPE.MONEY:
				return "present_money";

			case Consts.SUBMISSION_REWARD_TYPE.MATE:
				return "present_mate";

			case Consts.SUBMISSION_REWARD_TYPE.CARD:
				break;

			case Consts.SUBMISSION_REWARD_TYPE.EXP:
				return "present_exp";

			case Consts.SUBMISSION_REWARD_TYPE.BOX:
				return "present_box";

			case Consts.SUBMISSION_REWARD_TYPE.COST:
				return "present_cost";

			case Consts.SUBMISSION_REWARD_TYPE.E_POINT:
				return "present_pt";

			default:
				break;
		}

		return string.Empty;
	}

	/// <summary>
	/// 報酬タイプからプレゼントアイコンのスプライト名を取得する
	/// </summary>
	/// <returns>The present icon sprite name by reward disp type.</returns>
	/// <param name="type">Type.</param>
	public static string GetPresentIconNameByRewardDispType(int type)
	{
		switch((Consts.REWARD_DISP_TYPE)type)
		{
			//クリスタル
			case Consts.REWARD_DISP_TYPE.CRYSTAL:
				return "present_crystal";
			//FP
			case Consts.REWARD_DISP_TYPE.MATE:
				return "present_mate";
			//カード
			case Consts.REWARD_DISP_TYPE.CARD:
				return "bonus_card";
			//お金
			case Consts.REWARD_DISP_TYPE.GOLD:
				return "present_money";
			//EXP
			case Consts.REWARD_DISP_TYPE.EXP:
				return "present_exp";
			//コストUP
			case Consts.REWARD_DISP_TYPE.COSTUP:
				return "present_cost";
			//カードBOXUP
			case Consts.REWARD_DISP_TYPE.CARDLIMITUP:
				return "present_box";
			default:
				break;
		}
		return string.Empty;
	}

	/// <summary>
	/// プレゼント報酬ダイアログ用SpriteFrameを取得する
	/// </summary>
	/// <param name="type">プレゼントタイプ.</param>
	public static string GetRewardIconSpriteNameByPresentType(Consts.PRESENT_TYPE type)
	{
		switch(type)
		{
			case Consts.PRESENT_TYPE.CRYSTAL:
				return "bonus_crystal";
			case Consts.PRESENT_TYPE.FP:
				return "bonus_mate";
			case Consts.PRESENT_TYPE.MONEY:
				return "bonus_gold";
			case Consts.PRESENT_TYPE.EXP:
				return "bonus_exp";
			case Consts.PRESENT_TYPE.CARD:
				return "bonus_card";
			case Consts.PRESENT_TYPE.COSTUP:
				return "bonus_costup";
			case Consts.PRESENT_TYPE.CARDLIMITUP:
				return "bonus_cardup";
			case Consts.PRESENT_TYPE.EVENT_POINT: // EP
				return string.Empty;
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// 報酬タイプからプレゼント報酬ダイアログ用SpriteFrameを取得する
	/// </summary>
	/// <returns>The present icon sprite name by reward disp type.</returns>
	/// <param name="rewardType">Type.</param>
	public static string GetRewardIconSpriteName(int rewardType)
	{

		switch((Consts.REWARD_DISP_TYPE)rewardType)
		{
			case Consts.REWARD_DISP_TYPE.CRYSTAL:
				return "bonus_crystal";
			case Consts.REWARD_DISP_TYPE.MATE:
				return "bonus_mate";
			case Consts.REWARD_DISP_TYPE.CARD:
				return "bonus_card";
			case Consts.REWARD_DISP_TYPE.GOLD:
				return "bonus_gold";
			case Consts.REWARD_DISP_TYPE.EXP:
				return "bonus_exp";
			case Consts.REWARD_DISP_TYPE.COSTUP:
				return "bonus_costup";
			case Consts.REWARD_DISP_TYPE.CARDLIMITUP:
				return "bonus_cardup";
			default:
				return string.Empty;
		}
	}
	#region DirExport用のパス文字列 編集禁止

	/// <summary>
	/// スキルエフェクトのパス 
	/// </summary>
	public static string MakeSpSkillString(string path)
	{
		return string.Format("ss_" + path);
	}

	/// <summary>
	///  敵スキルエフェクトのパス
	/// </summary>
	public static string MakeEnemySkillString(string path)
	{
		return string.Format("es_" + path);
	}

	/// <summary>
	///  敵スキルのカットインエフェクトパス
	/// </summary>
	public static string MakeSkillCutinString(string path)
	{
		return string.Format("eact_" + path);
	}

	/// <summary>
	///  単体QTE 背景エフェクトのパス
	/// </summary>
	public static string MakeSingleQteEffectString(string path)
	{
		return string.Format("sqa_" + path);
	}

	/// <summary>
	///  単体QTE UI（アニメーション等）のパス
	/// </summary>
	public static string MakeSingleQteUIString(string path)
	{
		return string.Format("sqi_" + path);
	}

	/// <summary>
	/// イベントポータルの画像共通部分
	/// </summary>
	public static string MakeEventPortalCommonString(string path)
	{
		return string.Format("epc_" + path);
	}

	/// <summary>
	/// イベントポータルの各マップ画像部分
	/// </summary>
	public static string MakeEventPortalMapString(string path)
	{
		return string.Format("epm_" + path);
	}

	/// <summary>
	/// 単体QTEの吹き出し演出のパス
	/// </summary>
	public static string MakeEffectActString(string path)
	{
		return "eact_" + path;
	}

	/// <summary>
	/// ボイスパス
	/// </summary>
	public static string MakeVoiceString(string path)
	{
		return string.Format("voice_" + path);
	}

	/// <summary>
	/// UIPartsのパス
	/// </summary>
	public static string MakeUIPartsString(string path)
	{
		return "uip_" + path;
	}

	/// <summary>
	/// ワールドのエリアアイコンのパス
	/// </summary>
	public static string MakeWorldAreaIconString(string path)
	{
		return "wai_" + path;
	}

	/// <summary>
	/// ワールドの背景のパス
	/// </summary>
	public static string MakeWorldBGString(string path)
	{
		return "wbg_" + path;
	}
	#endregion

	/// <summary>
	/// Transformの子オブジェクトを再帰的に検索する.
	/// </summary>
	public static Transform TransformFind(Transform host, string name)
	{
		if(host.name == name)
		{
			return host;
		}

		int num_child = host.childCount;
		for(int i = 0; i < num_child; i++)
		{
			Transform child = host.GetChild(i);
			Transform result = TransformFind(child, name);
			if(result != null)
			{
				return result;
			}
		}
		return null;
	}

	/// <summary>
	/// Transformを初期化する
	/// </summary>
	public static void InitTransform(Transform trans)
	{
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
	}

	/// <summary>
	/// オブジェクトをビルボード化する
	/// </summary>
	public static void SetBillBoard(GameObject _obj, Camera _cam)
	{
		_obj.transform.rotation = Quaternion.LookRotation(_cam.transform.position - _obj.transform.position);
	}

	/**
	 * @brief 与えられた文字列を_n と　[\n ] 入り混じっている文字列を _n に統一する
	 * @param string str 置き換えを行う文字列
	 * @return 置き換え結果の文字列
	 */
	public static string ReplaceReturnCodeToLocal(string str)
	{
		return str.Replace(Consts.NEWLINE_JSON, Consts.NEWLINE_STR);
	}

	public static string ReplaceReturnCodeToJson(string str)
	{
		return str.Replace(Consts.NEWLINE_STR, Consts.NEWLINE_JSON);
	}

	/// <summary>
	/// クエスト送信用のtokenを生成する
	/// </summary>
	/// <returns>token文字列</returns>
	public static string GenerateQuestToken()
	{
		return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("=", string.Empty);
	}

	#region exFrameworkの補助

	/// <summary>
	/// exSpriteにセットされているアトラス名を取得する.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public static string GetNameInSprite(exSprite sprite)
	{
		exAtlas atlas = sprite.atlas;
		int index = sprite.index;

		if(atlas.elements.Length > index)
		{
			return (atlas.elements[ index ].name);
		}
		return null;
	}

	/// <summary>
	/// 特定のスプライトと入れ替える.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	/// <param name="name">Name.</param>
	/// <param name="changeDefaultAnimationSprite">アニメーションスプライト.</param>
	public static void ReplaceSpriteByName(exSprite sprite, string name, bool changeDefaultAnimationSprite = false, bool commitFlag = true)
	{
		exAtlas atlas = sprite.atlas;
		sprite.SetSprite(atlas, atlas.GetIndexByName(name), changeDefaultAnimationSprite);
		if(commitFlag)
		{
			sprite.Commit();
		}
	}

	/// <summary>
	/// SpriteBorderの置き換えをおこなう.
	/// </summary>
	/// <param name="spriteBorder">Sprite border.</param>
	/// <param name="targetName">Name.</param>
	public static void ReplaceSpriteBorderByName(exSpriteBorder spriteBorder, string targetName, bool commitFlag = true)
	{
		spriteBorder.SetBorder(
			spriteBorder.guiBorder,
			spriteBorder.atlas,
			spriteBorder.atlas.GetIndexByName(targetName));
		if(commitFlag)
		{
			spriteBorder.Commit();
		}
	}
	#endregion

	/// <summary>
	/// SysFontTextの文字列が空の時は非表示にして、それ以外なら表示状態を変更する
	/// </summary>
	/// <param name="fontText">スプライトフォントのTextField.</param>
	/// <param name="isEnable">変更する表示状態.</param>
	/// <param name="DeactiveWhenEmptyString">空文字の場合を非表示にするか </param>
	public static void EnableSysFontText(SysFontText fontText, bool isEnable, bool DeactiveWhenEmptyString = true)
	{
		if(string.IsNullOrEmpty(fontText.Text))
		{
			if(DeactiveWhenEmptyString)
			{
				fontText.gameObject.SetActive(false);
			}
			return;
		}
		fontText.gameObject.SetActive(isEnable);
	}

	/// <summary>
	/// SysFontTextで、余白まで含めた文字列の縦幅（指定引数）に収まらない文字列に対し「...」を付加して省略する
	/// </summary>
	/// <param name="textField"> 文字列を表示する対象のSysFontText</param>
	/// <param name="text"> 文字列</param>
	/// <param name="maxHeight"> 文字列の最大縦幅</param>
	public static void AdjustLongSysFontTextWithEllipsis(SysFontText textField, string text, int maxHeight)
	{
		int changedWidth;
		int changedHeight;
		textField.GetPreBoundsSize(text, out changedWidth, out changedHeight);

		// 縦幅指定より小さければそのまま
		if(changedHeight <= maxHeight)
		{
			textField.Text = text;
			return;
		}

		int maxWidth = textField.MaxWidthPixels;
		int fontSize = textField.FontSize;
		int lineMaxChars = (int)Mathf.Ceil((float)maxWidth / (float)fontSize);

		int limit = lineMaxChars * 2;
		int extendSize = lineMaxChars / 2;
		limit += extendSize;

		StringBuilder tmpbuilder = new StringBuilder();

		// 改行を含みますので、読み込む文字数を制限します
		int i = text.IndexOf(newlineChar);
		if(i >= 0)
		{ // 改行が含まれているので、改行分も含めた文字数制限に調整する.
			tmpbuilder.Append(text.Substring(0, Mathf.Min(i, limit)));
			if(tmpbuilder.Length < limit)
			{	// 文字数が少なければ、改行以降の文字数を追加する
				int extendnum = 0;
				++i;
				if(i < text.Length)
				{
					// 改行の前にもう一つ改行を入れる.
					tmpbuilder.AppendLine(string.Empty);
					int nextret = text.IndexOf(newlineChar, i);
					if(nextret >= 0)
					{
						extendnum = Mathf.Min(nextret, limit) - i;
					}
				}
				if(extendnum == 0)
				{
					extendnum = Mathf.Min(Mathf.Min(text.Length, limit) - i, lineMaxChars + extendSize);
				}

				if(extendnum > 0)
				{
					// 残りの文字を追加する.
					tmpbuilder.Append(text.Substring(i, extendnum));
				}
			}
		}
		else if(limit < text.Length)
		{ // 制限する.
			tmpbuilder.Append(text.Substring(0, limit));
		}
		else
		{ // 全文章をコピーする.
			tmpbuilder.Append(text);
		}

		int deltanum = 0;
		int length = tmpbuilder.Length;
		string targetStr = tmpbuilder.ToString();
		while(true)
		{
			// 文字を一文字づつ減らしていき、指定幅以下になるように調整する.
			string checkstr = targetStr.Substring(0, length - deltanum) + "...";

			// 横幅再計算
			textField.GetPreBoundsSize(checkstr, out changedWidth, out changedHeight);
			if(changedHeight > maxHeight)
			{
				++deltanum;
				if(deltanum >= length)
				{
					// 文字数が全体に達したら、処理を中断して、文字数制限をしない.
					textField.Text = text;
					break;
				}
				continue;
			}

			textField.Text = checkstr;
			break;
		}
	}

	/// <summary>
	/// SysFontTextで、余白まで含めた文字列の縦幅（指定引数）に収まらない文字列に対しFontSizeを激減して調整する
	/// </summary>
	/// <param name="textField"> 文字列を表示する対象のSysFontText</param>
	/// <param name="text"> 文字列</param>
	/// <param name="maxHeight"> 文字列の最大縦幅</param>
	public static void AdjustHeightSysFontTextByChangeFontSize(SysFontText textField, string text, int maxHeight)
	{
		while(true)
		{
			int width;
			int height;
			textField.GetPreBoundsSize(text, out width, out height);

			if(height <= maxHeight)
			{
				break;
			}

			textField.FontSize -= 1;
		}
	}

	/// <summary>
	/// SysFontTextで、渡された文字列の描画横幅が指定値に収まらない文字列にFontSizeを調整する
	/// </summary>
	/// <param name="textField"> 文字列を表示する対象のSysFontText</param>
	/// <param name="text"> 文字列</param>
	/// <param name="maxWidth"> 文字列の最大横幅</param>
	public static void AdjustWidthSysFontTextByChangeFontSize(SysFontText textField, string text, int maxWidth)
	{
		int changeWidth, changeHeight;
		textField.GetPreBoundsSize(text, out changeWidth, out changeHeight);
		var setWidthRatio = (float)maxWidth / changeWidth;
		if(setWidthRatio < 1.0f)
		{
			var scalingFontSize = Mathf.FloorToInt(textField.FontSize * setWidthRatio);
			textField.FontSize = scalingFontSize;
		}
	}

	public static int AdjustWidthSysFontTextFontSize(string text, int maxWidth, int defaultFontSize = 22)
	{
		int changeWidth, changeHeight;
		GameObject tempObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Utils/TempSysfontTextObject")) as GameObject;
		Transform objTransform = tempObj.transform;
		objTransform.position = new Vector3(0f, 4000f, 0f);
		objTransform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
		SysFontText textField = tempObj.GetComponent<SysFontText>();
		textField.MaxWidthPixels = maxWidth * 2;
		textField.FontSize = defaultFontSize;
		textField.GetPreBoundsSize(text, out changeWidth, out changeHeight);
		var setWidthRatio = (float)maxWidth / changeWidth;
		if(setWidthRatio < 1.0f)
		{
			defaultFontSize = Mathf.FloorToInt(textField.FontSize * setWidthRatio);
		}

		UnityEngine.Object.Destroy(tempObj);
		return defaultFontSize;
	}
	/// <summary>
	/// 指定のSysFontTextに対して文字を一文字ずつ表示するアニメーションを再生する
	/// </summary>
	///  <param name="textObj"> TextAnimationを再生する対象のSysFontText</param>
	///  <param name="text"> textAnimationで表示したい文字列</param>
	///  <param name="onComplete"> textAnimation終了後に実行したい処理</param>
	///  <param name="speed"> 再生速度。大きいほど速く表示される。未指定で等速</param>
	public static GameObject PlayTextAnimation(SysFontText textObj, string text, Action onComplete, float speed = 1.0f)
	{
		if(textObj == null || text == null)
		{
			return null;
		}

		textObj.Text = string.Empty;

		int count = text.Length;
		float time = (float)(count * 0.02f) / speed;

		GameObject instance = new GameObject("TextAnimation");
		iTween.ValueTo(instance, iTween.Hash(
			"from", 0,
			"to", count,
			"time", time,
			"easetype", iTween.EaseType.linear,
			"onupdate", (Action<float>)(value =>
			{
				if(textObj != null)
				{
					textObj.Text = text.Substring(0, Mathf.FloorToInt(value));
				}
			}),
			"absoluteapply", true,
			"oncomplete", (Action)(() =>
			{
				UnityEngine.Object.Destroy(instance);
				if(onComplete != null)
				{
					onComplete();
				}
			}),
			"absolutecomplete", true
		));

		return instance;
	}

	/// <summary>
	/// 表示がNGな"\n"という文字列を、文字列から除去して返す
	/// </summary>
	/// <returns>除去した結果の新しい文字列</returns>
	/// <param name="text">処理対象の文字列</param>
	public static string IgnoreNewLineSymbol(string text)
	{
		return text.Replace(Consts.NEWLINE_JSON, string.Empty);
	}

	/// <summary>
	/// RGB値から色情報を生成して返す
	/// </summary>
	/// <returns>生成した色情報</returns>
	/// <param name="r">赤（0～255）</param>
	/// <param name="g">緑（0～255）</param>
	/// <param name="b">青（0～255）</param>
	/// <param name="a">アルファ（0～255）、指定していなければ255</param>
	public static Color MakeColorByInt(int r, int g, int b, int a = 255)
	{
		return new Color((float)r / 255.0f, (float)g / 255.0f, (float)b / 255.0f, (float)a / 255.0f);
	}

	/// <summary>
	/// カードの獲得日など日付の表示文字列を作成する
	/// </summary>
	public static string MakeDateString(DateTime date)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(date.Month);
		sb.Append(GameString.GetString("SYS_MONTH"));
		sb.Append(date.Day);
		sb.Append(GameString.GetString("SYS_DAY"));

		return sb.ToString();
	}

	/// <summary>
	/// 文字列を任意の文字列で分割したものをリストにして返す
	/// </summary>
	/// <returns>分割された文字列のリスト</returns>
	/// <param name="separator">分割に使う文字列</param>
	public static List<string> MakeSplitStrList(string str, char separator)
	{
		List<string> result = new List<string>(str.Split(separator));

		result.RemoveAll(s => string.IsNullOrEmpty(s));

		return result;
	}

	/// <summary>
	/// 文字列を2つに分割して返す
	/// </summary>
	/// <remarks>最初に見つかった separator で分割する</remarks>
	/// <returns>分割された文字列のリスト。separator が文字列内に無かった場合は1つだけ要素が入る</returns>
	/// <param name="separator">分割に使う文字列</param>
	public static string[] MakeSplitStrListByStringSeparator(string str, string separator)
	{
		if(!str.Contains(separator))
		{
			return new string[] { str };
		}

		int separatePos = str.IndexOf(separator);
		int separateEndPos = separatePos + separator.Length;
		return new string[] { str.Substring(0, separateEndPos), str.Substring(separateEndPos) };
	}

	/// <summary>
	/// リフレクションで取得できる値を取得する
	/// </summary>
	public static string GetReflection(Type type, object obj)
	{
		return string.Empty;
	}

	/// <summary>
	/// リフレクションが使用できるかを返す
	/// </summary>
	/// <returns><c>true</c> if this instance can use reflection; otherwise, <c>false</c>.</returns>
	public static bool CanUseReflection()
	{
		return false;
	}

	/// <summary>
	/// 端末バージョンチェックのエラーダイアログ表示
	/// </summary>
	public static void ShowInvalidVersionDialog(string message, Action OnClickNo = null)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, null, message);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) =>
						{
							if(_result == DialogManager.RESULT_YES)
							{
#if USE_ANDROID_NATIVE_PLUGIN
							Native.launchMyselfMarket();
#else
								iPhoneNative.RequestOpenAppStore();
#endif
							return;
							}

							if(OnClickNo != null)
							{
								OnClickNo();
							}
						});
	}

	/// <summary>
	/// 所持カード数エラー
	/// </summary>
	public static void OpenCardLimitErrorDialog(Action<int> OnClickAction = null)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((result) =>
						{
							if(OnClickAction != null)
							{
								OnClickAction(result);
							}

							if(result == DialogManager.RESULT_YES)
							{
								EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
							}
						}
			);
	}

	/// <summary>
	/// ランクが足りないエラー
	/// </summary>
	public static void OpenRankErrorDialog(Action OnClickOk = null)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_ERROR_MP_MAX_NEW"));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate( result =>
			{
				if(OnClickOk != null)
				{
					OnClickOk();
				}
			});
	}

	/// <summary>
	/// ギルドのランクが足りないエラー
	/// </summary>
	public static void OpenGuildRankErrorDialog(Action OnClickOk = null)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("STAGE_ERROR_RANK"));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate( result =>
			{
				if(OnClickOk != null)
				{
					OnClickOk();
				}
			});
	}

	public static void OpenStaminaErrorDialog(Action<int> OnClickAction = null)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, null, string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate(result =>
			{
				if(OnClickAction != null)
				{
					OnClickAction(result);
				}
			});
	}

	public static void ShowSimpleDialogWithNotification(string title, string message, string notificationTitle, string notificationUrl, Action OnClickOK = null)
	{
		GameObject dialogObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/SimpleOkDialogWithNotification")) as GameObject;
		SimpleOkDialogWithNotification dialog = dialogObject.GetComponent<SimpleOkDialogWithNotification>();


		Transform dialogTransform = dialogObject.transform;
		dialogTransform.parent = EL_Singleton<EX2D_GUIController>.I.transform;
		dialogTransform.localPosition = DEFAULT_POSITION_DIALOG;
		dialog.Open(title, message, notificationTitle, notificationUrl, OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkDialog(string message, Action OnClickOK = null)
	{
		ShowSimpleOkDialog(null, message, OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkDialog(string title, string message, Action OnClickOK = null)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_OK, title, message);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) =>
						{
							if(OnClickOK != null)
							{
								OnClickOK();
							}
						});
	}

	/// <summary>
	/// Yes/Noダイアログを表示する　OnEnd <=>この返り値　0:no 1:yes
	/// </summary>
	public static void ShowYesNoDialog(string message, Action<int> OnEnd, string title = null)
	{
		ShowYesNoDialog(title, message, OnEnd);
	}

	/// <summary>
	/// Yes/Noダイアログを表示する　OnEnd <=>この返り値　0:no 1:yes
	/// </summary>
	public static void ShowYesNoDialog(string title, string message, Action<int> OnEnd)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(DialogManager.TYPE_YESNO, title, message);
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) =>
						{
							if(OnEnd != null)
							{
								OnEnd(_result);
							}
						});
	}

	/// <summary>
	/// YESNOボタン付きの(タイトル付というよりもテキスト分割機能付き)ダイアログを表示するダイアログ.
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	/// <param name="OnClickOK">バッグボタンの処理内容(0:Yes 1:No)</param>
	public static void ShowSimpleYesNoDialogBasic(string title, string message, Action<int> OnClickOK = null)
	{
		ShowSimpleDialogBasic(title, message, DialogManager.TYPE_YESNO, OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkDialogBasic(string message, Action<int> OnClickOK = null)
	{
		ShowSimpleDialogBasic(null, message, DialogManager.TYPE_OK, OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkDialogBasic(string title, string message, Action<int> OnClickOK = null)
	{
		ShowSimpleDialogBasic(title, message, DialogManager.TYPE_OK, OnClickOK);
	}

	/// <summary>
	/// シンプルダイアログを表示する.
	/// </summary>
	public static void ShowSimpleDialogBasic(string title, string message, int buttonType, Action<int> OnClickOK = null)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(new DialogInfo(buttonType, title, message, true));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate(OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkImageDialogBasic(string message, Texture2D imageTexture, Action OnClickOK = null)
	{
		ShowSimpleOkImageDialogBasic(null, message, imageTexture, OnClickOK);
	}

	/// <summary>
	/// シンプルOKダイアログを表示する.
	/// </summary>
	public static void ShowSimpleOkImageDialogBasic(string title, string message, Texture2D imageTexture, Action OnClickOK = null)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/ImageDialogBasic"));
		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();

		dialog.SetDialogInfo(new DialogInfo(DialogManager.TYPE_OK, title, message, imageTexture, true));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) =>
						{
							if(OnClickOK != null)
							{
								OnClickOK();
							}
						});
	}

	/**
	 * @brief
	 * 端末スペックが低い場合に表示するダイアログ表示すメソッド
	 * @param OnCLickメモリ確認ダイアログでOKを選択した場合のヘルプ経由QUEST情報画面を開く
	 * @return void
	 */
	public static void ShowLowQualityDialog(Action OnClick = null)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("RAID_AREA_LOW_MEMORY_MESSAGE"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
		{
			if(_result == DialogManager.RESULT_YES)
			{
				if(OnClick != null)
				{
					OnClick();
				}
			}
		});
	}

	/// <summary>
	/// 概要：表示内容，アイテム画像+数量、OKボタン、のいずれかを表示するダイアログ
	/// ※ OnClick仕様→thisメソッド<=> 引数[result_no]ex)0OK-only 1NOはなし
	/// </summary>
	public static void ShowSimpleDialogWithReward(List<GameObject> rewards, string text, Action<int> OnClickOK)
	{
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/RewardDialog"));

		DialogManager dialog = EL_Singleton<DialogManager>.GetInstance();
		dialog.SetDialogInfo(new DialogInfo(DialogManager.TYPE_OK, "", text, rewards, true));
		dialog.SetAutoDestroy(true);
		dialog.SetOnCloseCompleteDelegate((_result) =>
						{
							if(OnClickOK != null)
							{
								OnClickOK(_result);
							}
						});
	}

	public static void ShowWebView(string url, string title, Action<string, bool> onEnd = null)
	{
		bool usedefaulttitle = !string.IsNullOrEmpty(title);

		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));

		if(onEnd != null)
		{
			EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(onEnd);
		}

		EL_Singleton<NotificationManager>.GetInstance().Open(url, title, usedefaulttitle);
	}

	#region  配列、リストの処理

	/// <summary>
	/// リストの内容をシャッフルする
	/// </summary>
	public static void ShuffleList<T>(List<T> _list)
	{
		int itemNum = _list.Count;
		int exchangeIndex = 0;

		for(int i = 0; i < itemNum; i++)
		{
			exchangeIndex = UnityEngine.Random.Range(i, itemNum);
			if(i != exchangeIndex)
			{
				T tmp = _list[ i ];
				_list[ i ] = _list[ exchangeIndex ];
				_list[ exchangeIndex ] = tmp;
			}
		}
	}

	/// <summary>
	/// 配列の内容をシャッフルする
	/// </summary>
	public static void ShuffleArray<T>(T[] _array)
	{
		int itemNum = _array.Length;
		int exchangeIndex = 0;

		for(int i = 0; i < itemNum; i++)
		{
			exchangeIndex = UnityEngine.Random.Range(i, itemNum);
			if(i != exchangeIndex)
			{
				T tmp = _array[ i ];
				_array[ i ] = _array[ exchangeIndex ];
				_array[ exchangeIndex ] = tmp;
			}
		}
	}
	#endregion

	#region  Layerの処理
	/// <summary>
	/// 指定したオブジェクト以下の子オブジェクトをすべて指定したLayerに設定する.
	/// </summary>
	/// <param name="obj">対象のオブジェクト</param>
	/// <param name="layerName">負荷するレイヤー名</param>
	/// <remarks>>引数 obj のオブジェクト以下でなく、obj自体のレイヤーも変更されるので注意.</remarks>
	public static void SetLayerChildren(GameObject obj, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		SetLayerChildren(obj, layer);
	}

	/// <summary>
	/// 指定したオブジェクト以下の子オブジェクトをすべて指定したLayerに設定する.
	/// </summary>
	/// <param name="obj">対象のオブジェクト</param>
	/// <param name="layer">負荷するレイヤー</param>
	/// <remarks>引数 obj のオブジェクト以下でなく、obj自体のレイヤーも変更されるので注意.</remarks>
	public static void SetLayerChildren(GameObject obj, int layer)
	{
		if(obj == null)
		{
			return;
		}
		Transform tr = obj.transform;
		obj.layer = layer;

		int num_child = tr.childCount;
		for(int i = 0; i < num_child; ++i)
		{
			Transform child = tr.GetChild(i);
			if(child != null)
			{
				SetLayerChildren(child.gameObject, layer);
			}
		}
	}
	#endregion

	#region エフェクト系の処理

	#region  サウンド・アニメーション等の重ね掛けを防ぐ処理
	/// <summary>
	/// エフェクト中に設定された通知を受け取るコンポーネントに対して、指定オブジェクト(ボタンやウィンドウ等)の状態変更を検知させるよう設定する.
	/// </summary>
	/// <param name="effectObj">イベント通知を受けるコンポーネントが付いたオブジェクト</param>
	/// <param name="attachObj">イベント通知を監視するオブジェクト</param>
	public static void AttachNotifyObject(GameObject effectObj, GameObject attachObj, bool includeInactive = false)
	{
		if(effectObj == null)
		{
			return;
		}

		EventNotify[] eventNotifies = effectObj.GetComponentsInChildren<EventNotify>(includeInactive);
		if(eventNotifies == null)
		{
			return;
		}

		for(int i = 0, iMax = eventNotifies.Length; i < iMax; i++)
		{
			EventNotify eventNotify = eventNotifies[ i ];
			if(eventNotify == null)
			{
				continue;
			}

			eventNotify.AttachNotifyObject(attachObj, false);
		}
	}

	/// <summary>
	/// 対象オブジェクト以下の音をサウンド管理に登録する
	/// </summary>
	/// <param name="targetObject">音を取得する対象オブジェクト</param>
	public static void RegisterAssetBundleAudio(GameObject targetObject, bool includeInactive = false)
	{
		AudioSource[] sounds = targetObject.GetComponentsInChildren<AudioSource>(includeInactive);
		if(EL_Singleton<SoundManager>.IsValid() == true)
		{
			EL_Singleton<SoundManager>.I.RegisterAssetSound(sounds);
		}
	}
	#endregion

	#endregion

	#region グレイスケール有無の処理
	/// <summary>
	/// ボタンを使用不可能の状態にし、ボタン自身とボタンの下にある全ての子スプライトをグレースケールにする
	/// </summary>
	/// <param name="button">操作対象のボタン</param>
	public static void SetButtonEnableWithGrayScale(EX2D_Button button)
	{
		if(button == null)
		{
			return;
		}

		button.ButtonEnable = false;
		exSprite spriteComponent = button.GetComponent<exSprite>();
		if(spriteComponent != null)
		{
			spriteComponent.color = Color.gray;
			spriteComponent.Commit();
		}
		exSpriteBorder borderComponent = button.GetComponent<exSpriteBorder>();

		if(borderComponent != null)
		{
			borderComponent.color = Color.gray;
			borderComponent.Commit();
		}

		if(button.transform.childCount > 0)
		{
			foreach(Transform child in button.transform)
			{
				exSprite childSpriteComponent = child.GetComponent<exSprite>();
				if(childSpriteComponent != null)
				{
					childSpriteComponent.color = Color.gray;
					childSpriteComponent.Commit();
				}

				exSpriteBorder childBorderComponent = child.GetComponent<exSpriteBorder>();
				if(childBorderComponent != null)
				{
					childBorderComponent.color = Color.gray;
					childBorderComponent.Commit();
				}
			}
		}
	}

	/// <summary>
	/// ボタンをグレースケールの状態から、ボタン可能状態にする
	/// </summary>
	/// <param name="button">操作対象のボタン</param>
	public static void SetButtonEnableFromGrayScale(EX2D_Button button)
	{
		if(button == null)
		{
			return;
		}

		button.ButtonEnable = true;

		exSprite spriteComponent = button.GetComponent<exSprite>();
		if(spriteComponent != null)
		{
			spriteComponent.color = Color.white;
			spriteComponent.Commit();
		}

		if(button.transform.childCount > 0)
		{
			foreach(Transform child in button.transform)
			{
				exSprite childSpriteComponent = child.GetComponent<exSprite>();
				if(childSpriteComponent != null)
				{
					childSpriteComponent.color = Color.white;
					childSpriteComponent.Commit();
				}
			}
		}
	}
	#endregion

	#region スプライトフォント系の処理
	/// <summary>
	/// スプライトフォントの透明度を変更する
	/// </summary>
	/// <param name="_font">透明度変更対象のスプライトフォント</param>
	/// <param name="_alpha">変更後の透明度(0.0f～1.0f) 1.0fのとき完全不透明/0.0fのとき完全透明</param>
	public static void SetSpriteFontAlphaValue(exSpriteFont _font, float _alpha)
	{
		if(_font == null)
		{
			return;
		}

		float alpha = Mathf.Clamp01(_alpha);

		Color _tempColor = _font.topColor;
		_tempColor.a = alpha;
		_font.topColor = _tempColor;

		_tempColor = _font.botColor;
		_tempColor.a = alpha;
		_font.botColor = _tempColor;

		// 枠使用時
		if(_font.useOutline)
		{
			_tempColor = _font.outlineColor;
			_tempColor.a = alpha;
			_font.outlineColor = _tempColor;
		}

		// シャドウ使用時
		if(_font.useShadow)
		{
			_tempColor = _font.shadowColor;
			_tempColor.a = alpha;
			_font.shadowColor = _tempColor;
		}
	}

	/// <summary>
	/// スプライトフォントの文字色を変更する
	/// </summary>
	/// <param name="_font">文字色変更対象のスプライトフォント</param>
	/// <param name="top">上部の文字色</param>
	/// <param name="bottom">下部の文字色</param>
	/// <param name="outline">枠と影に反映される色</param>
	public static void SetSpriteFontColor(exSpriteFont _font, Color top, Color bottom, Color outline, bool commitFlag = true)
	{
		if(_font == null)
		{
			return;
		}

		_font.topColor = top;
		_font.botColor = bottom;
		_font.outlineColor = outline;

		if(commitFlag)
		{
			_font.Commit();
		}
	}
	#endregion

	/// <summary>
	/// UTF8での文字列バイト数を計算する
	/// </summary>
	/// <returns>The string byte as UTF8.</returns>
	/// <param name="_text">_text.</param>
	public static int GetStringByteAsUTF8(string _text)
	{
		System.Text.Encoding encoding = System.Text.Encoding.UTF8;
		return encoding.GetByteCount(_text);
	}

	/// <summary>
	/// 指定時間後にメソッドを実行する(StartCoroutine)
	/// </summary>
	/// <remarks>遅延実行</remarks>
	/// <param name="delayTime_sec">遅延させる時間(秒)</param>
	/// <param name="action">実行させるメソッド</param>
	public static IEnumerator DelayMethod(float delayTime_sec, Action action)
	{
		yield return new WaitForSeconds(delayTime_sec); //指定時間 待つ（yieldにより制御が戻り、指定時間後に再開される）
		action(); //指定時間後に実行されるメソッド
	}

	/// <summary>
	/// 属性インデックスを属性ビットに変換する
	/// </summary>
	/// <returns>属性ビット</returns>
	/// <param name="attrIndex">属性インデックス</param>
	public static int ConvertAttrIndexToBit(int attrIndex)
	{
		int result = 0;
		switch((Consts.ATTR_INDEX)attrIndex)
		{
			case Consts.ATTR_INDEX.F:	// 炎
			case Consts.ATTR_INDEX.W:	// 水
			case Consts.ATTR_INDEX.T:	// 雷
			case Consts.ATTR_INDEX.D:	// 闇
			case Consts.ATTR_INDEX.L:	// 光
				result = 1 << attrIndex;
				break;
			case Consts.ATTR_INDEX.FW:		// 炎・水
				result = 3;
				break;
			case Consts.ATTR_INDEX.FT:		// 炎・雷
				result = 5;
				break;
			case Consts.ATTR_INDEX.WT:		// 水・雷
				result = 6;
				break;
			case Consts.ATTR_INDEX.FD:		// 炎・闇
				result = 9;
				break;
			case Consts.ATTR_INDEX.FL:		// 炎・光
				result = 17;
				break;
			case Consts.ATTR_INDEX.WD:		// 水・闇
				result = 10;
				break;
			case Consts.ATTR_INDEX.WL:		// 水・光
				result = 18;
				break;
			case Consts.ATTR_INDEX.TD:		// 雷・闇
				result = 12;
				break;
			case Consts.ATTR_INDEX.TL:		// 雷・光
				result = 20;
				break;
			case Consts.ATTR_INDEX.FWT:		// 炎・水・雷
				result = 7;
				break;
			case Consts.ATTR_INDEX.FWTD:	// 炎・水・雷・闇
				result = 15;
				break;
			case Consts.ATTR_INDEX.FWTL:	// 炎・水・雷・光
				result = 23;
				break;
			case Consts.ATTR_INDEX.FWTDL:	// 炎・水・雷・闇・光
				result = 31;
				break;
		}
		return result;
	}

	/// <summary>
	/// 現在のシステム時間を取得する
	/// </summary>
	/// <returns>現在のシステム時間(ミリ秒数)</returns>
	public static ulong GetTimeStamp()
	{
		return (ulong)(System.DateTime.Now - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
	}

	/// <summary>
	/// アプリ起動時にユニティに登録されているカードリストから、超覚醒で取得した強化枠を取得する
	/// 使用するときは必ずUserDataから参照したカードリストを渡すこと
	/// </summary>
	/// <returns>超覚醒ボーナス強化枠リスト</returns>
	public static List<int> GetBoostColorListFromUserDeckData(List<UserDeckData> list)
	{
		int checkOverAwakeHp = 0;
		int checkOverAwakeAttack = 0;
		int checkOverAwakeDefense = 0;

		foreach(var user in list)
		{
			var skillList = Utils.GetValidAwakeSkillList(user);
			SkillData[] advancedSkill = user.GetAdvancedStatusSkills();
			if(advancedSkill != null)
			{
				var advancedSkillList = new List<SkillData>(advancedSkill);
				if(advancedSkillList != null)
				{
					skillList.AddRange(advancedSkillList);
				}
			}

			for(int i = 0; i < skillList.Count; i++)
			{
				var skillData = skillList[ i ];
				if(skillData.type == (int)SkillData.Type.CrystalUp) // クリスタル付与
				{
					checkOverAwakeHp += skillData.param;
					checkOverAwakeAttack += skillData.param2;
					checkOverAwakeDefense += skillData.param3;
				}

				if(skillData.type == (int)SkillData.Type.HPUpperContinuous
					|| skillData.type == (int)SkillData.Type.HPUpperContinuous2
					|| skillData.type == (int)SkillData.Type.SecondAwakeSkill) // 超覚醒付与.
				{
					checkOverAwakeHp += skillData.param;
					checkOverAwakeAttack += skillData.param2;
					checkOverAwakeDefense += skillData.param3;
				}
			}
		}

		List<int> returnList = new List<int>();
		for(int i = 0; i < checkOverAwakeHp; i++)
		{
			returnList.Add(Consts.POWERUP_APPEND_COLOR_TYPE_FIRE);
		}

		for(int i = 0; i < checkOverAwakeAttack; i++)
		{
			returnList.Add(Consts.POWERUP_APPEND_COLOR_TYPE_WATER);
		}

		for(int i = 0; i < checkOverAwakeDefense; i++)
		{
			returnList.Add(Consts.POWERUP_APPEND_COLOR_TYPE_THUNDER);
		}

		return returnList;
	}
	/// <summary>
	/// 指定オブジェクトから JSONObject を構築する
	/// コンパイルルール指定で build だとエラーになることがあるのでメソッドにした
	/// </summary>
	public static JSONObject CreateJsonObject(System.Object value)
	{
		var type = value.GetType();
		if(type.IsPrimitive || type == typeof(string))
		{
			return new JSONObject(value.ToString());
		}
		if(type.IsArray)
		{
			var jsonObject = new JSONObject();
			CreateJsonObjectFromArray(value as Array, jsonObject);
			return jsonObject;
		}
		if(type.IsClass)
		{
			var jsonObject = new JSONObject();
			CreateJsonObjectFromObject(value, jsonObject);
			return jsonObject;
		}
		if(type.IsValueType)
		{
			var jsonObject = new JSONObject();
			CreateJsonObjectFromObject(value, jsonObject);
			return jsonObject;
		}
		return new JSONObject();
	}
	private static void CreateJsonObjectFromObject(object obj, JSONObject jsonObject)
	{
		var type = obj.GetType();
		var fields = type.GetFields(BindingFlags.Public
			| BindingFlags.NonPublic
			| BindingFlags.Instance);
		foreach(var field in fields)
		{
			if(!field.IsPublic && field.GetCustomAttributes(typeof(SerializeField), false).Length <= 0)
			{
				continue;
			}
			var fieldValue = field.GetValue(obj);
			var value = fieldValue == null ? new JSONObject() : CreateJsonObject(fieldValue);
			jsonObject.AddField(field.Name, value);
		}
	}

	private static void CreateJsonObjectFromArray(Array array, JSONObject jsonObject)
	{
		foreach(var element in array)
		{
			var value = CreateJsonObject(element);
			jsonObject.Add(value);
		}
	}

	/// <summary>
	/// 渡された変数の値が0以下なら1に変更して返す.
	/// </summary>
	/// <returns>0以下なら1、それ以外はそのままの値.</returns>
	public static int AdjustZeroAndLessToOne(int targetValue)
	{
		int result = targetValue;
		if(targetValue <= 0)
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	///  ポアソン分布(二項分布→極限あり→0～k)
	///  λ: 1分間に32件のファイルサーバーアクセスがある時 = 32
	///  k: 1分間に32件以上80件以下のファイルサーバーアクセスがポアソン分布に従う時、アクセス件数64となる確率を求める = 64
	///  HINT: Σ Utils.PossionDistributionFunction(32, k) (k= 48 - 80)is about 88% this probability of exceed sever-request buffer overflow
	/// </summary>
	public static float PossionDistributionFunction(float lambda, int k)
	{
		if(lambda <= 0 || k < 0)
		{
			return 0;
		}
		float res = Mathf.Exp(- lambda);
		for(int i = 1; i <= k; ++i)
		{
			res += PossionProbabilityMassFunction(lambda, i);
		}
		return res;
	}

	/// <summary>
	///  ポアソン分布(二項分布→極限k回→x)
	///  λ: 1分間に32件のファイルサーバーアクセスがある時 = 32
	///  k: 1分間に32件以上80件以下のファイルサーバーアクセスがポアソン分布に従う時、アクセス件数64となる確率を求める = 64
	///  HINT: Σ Utils.PossionDistributionFunction(32, k) (k= 48 - 80)is about 88% this probability of exceed sever-request buffer overflow
	/// </summary>
	public static float PossionProbabilityMassFunction(float lambda, int k)
	{
		if(lambda <= 0 || k < 0)
		{
			return 0;
		}
		float res = Mathf.Exp(- lambda);
		for(int i = 1; i <= k; ++i)
		{
			res *= lambda / i; //1と2と掛け算だが、1と2を掛けると約数素数により精度が落ちるのでこの順番で良いのです
		}
		return res;
	}

	/// <summary>
	/// nCrを求める
	/// </summary>
	/// <param name="n">外数.</param>
	/// <param name="r">内数.</param>
	public static int CalcCombination(int n, int r)
	{
		if(n < 1 || r < 1 || n < r)
		{
			return -1;
		}
		return (FactorialInt(n) / FactorialInt(r)) / FactorialInt(n - r);
	}

	public static int FactorialInt(int n)
	{
		if(n < 1 || n > 12)
		{
			return 1;
		}
		int f = 1;
		for(int i = 1; i <= n; ++i)
		{
			f *= i;
		}
		return f;
	}

	public static long FactorialLong(int n)
	{
		if(n < 1 || n > 20)
		{
			return 1;
		}
		long f = 1;
		for(int i = 1; i <= n; ++i)
		{
			f *= i;
		}
		return f;
	}

	/// <summary>
	/// 16進数の文字列表現から整数値を取得する. 
	/// </summary>
	/// <returns>The string to integer.</returns>
	/// <param name="hexStr">Hex STR.</param>
	public static int HexStrToInt(string hexStr)
	{
		int value;
		if(!int.TryParse(hexStr, System.Globalization.NumberStyles.HexNumber, null, out value))
		{
		}

		return value;
	}

	/// <summary>
	/// 戻る動作追加.
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	/// <param name="targetButton">EXB List item prefab.</param>
	public static void SetBackButtonLink(bool flag, EX2D_Button targetButton)
	{
		if(targetButton == null)
		{
			return;
		}

		EX2D_GUIController guiController = EL_Singleton<EX2D_GUIController>.GetInstance();
		if(guiController == null)
		{
			return;
		}

		if(flag)
		{
			guiController.PushBackButton(targetButton);
		}
		else
		{
			guiController.RemoveBackButton(targetButton);
		}
	}

	public static T GetComponentInChildren<T>(GameObject objRoot) where T : Component
	{
		T tgtObj = objRoot.GetComponent<T>();

		if(tgtObj == null)
		{
			Transform TraRoot = objRoot.transform;
			int TgtGetCount = TraRoot.childCount;
			for(int i = 0; i < TgtGetCount; ++i)
			{
				tgtObj = Utils.GetComponentInChildren<T>(TraRoot.GetChild(i).gameObject);
				if(tgtObj != null)
				{
					break;
				}
			}
		}

		return tgtObj;
	}

	// レンダーテクスチャの対応プラットフォームか調べる
	public static bool IsSupportRenderTexture()
	{
		if(!SystemInfo.supportsRenderTextures)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// レンダーテクスチャ用のフォーマットを取得する
	/// </summary>
	/// <returns>レンダーテクスチャ用のフォーマット</returns>
	public static RenderTextureFormat GetRenderTexFormatARGB()
	{
		RenderTextureFormat format = RenderTextureFormat.Default;
		if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444))
		{
			format = RenderTextureFormat.ARGB4444;
		}

		return format;
	}

	/// <summary>
	/// ガチャジャンルビットをクイズジャンルに変換する
	/// </summary>
	public static QuizData.Genre GenreBit2QuizGenre(UserStatusData.SELECT_GENRE_BIT bit)
	{
		switch(bit)
		{
			case UserStatusData.SELECT_GENRE_BIT.Geinou:
				return QuizData.Genre.Geinou;
			case UserStatusData.SELECT_GENRE_BIT.Anime:
				return QuizData.Genre.Anime;
			case UserStatusData.SELECT_GENRE_BIT.Bunkei:
				return QuizData.Genre.Bunkei;
			case UserStatusData.SELECT_GENRE_BIT.Rikei:
				return QuizData.Genre.Rikei;
			case UserStatusData.SELECT_GENRE_BIT.Seikatu:
				return QuizData.Genre.Seikatu;
			case UserStatusData.SELECT_GENRE_BIT.Sports:
				return QuizData.Genre.Sports;
			case UserStatusData.SELECT_GENRE_BIT.English:
				return QuizData.Genre.English;
			case UserStatusData.SELECT_GENRE_BIT.Calculation:
				return QuizData.Genre.Calculation;
			case UserStatusData.SELECT_GENRE_BIT.News:
				return QuizData.Genre.News;
		}

		return QuizData.Genre.None;
	}

	/// <summary>
	/// クイズジャンルをガチャジャンルビットに変換する
	/// </summary>
	public static int QuizGenre2GenreBit(QuizData.Genre genre)
	{
		switch(genre)
		{
			case QuizData.Genre.Geinou:
				return 1;
			case QuizData.Genre.Anime:
				return 2;
			case QuizData.Genre.Bunkei:
				return 4;
			case QuizData.Genre.Rikei:
				return 8;
			case QuizData.Genre.Seikatu:
				return 16;
			case QuizData.Genre.Sports:
				return 32;
			case QuizData.Genre.English:
				return 64;
			case QuizData.Genre.Calculation:
				return 128;
			case QuizData.Genre.News:
				return 256;
		}

		return Consts.NONE_ATTR;
	}

	/// <summary>
	/// クイズ問題ジャンルを文字列に変換する
	/// </summary>
	/// <returns>問題ジャンル文字列.</returns>
	/// <param name="genre">Genre.</param>
	public static string QuizGenre2GenreString(QuizData.Genre genre)
	{
		switch(genre)
		{
			case QuizData.Genre.Geinou:
				return GameString.GetString("GENRE_GEINOU");
			case QuizData.Genre.Anime:
				return GameString.GetString("GENRE_ANIME");
			case QuizData.Genre.Bunkei:
				return GameString.GetString("GENRE_BUNKEI");
			case QuizData.Genre.Rikei:
				return GameString.GetString("GENRE_RIKEI");
			case QuizData.Genre.Seikatu:
				return GameString.GetString("GENRE_SEIKATU");
			case QuizData.Genre.Sports:
				return GameString.GetString("GENRE_SPORTS");
			case QuizData.Genre.English:
				return GameString.GetString("GENRE_ENGLISH");
			case QuizData.Genre.Calculation:
				return GameString.GetString("GENRE_CALCULATION");
			case QuizData.Genre.News:
				return GameString.GetString("GENRE_NEWS");
		}

		return string.Empty;
	}

	/// <summary>
	/// コストオーバーでのクエスト出陣時に表示する警告ダイアログ処理
	/// </summary>
	/// <param name="text">予告テキスト.</param>
	/// <param name="parent">親オブジェクト.</param>
	/// <param name="onPressedOK">OKボタンを押された時に呼ぶメソッド.</param>
	/// <param name="onPressedNO">NOボタンを押されたときに呼ぶメソッド.</param>
	public static void ConfirmCostOverQuestEntry(string text, Transform parent, Action onPressedOK, Action onPressedNO)
	{
		if(!EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown())
		{
			if(onPressedOK != null)
			{
				onPressedOK();
			}
			return;
		}

		if(EL_Singleton<PlayersStatus>.I.GetCostOverEntryAlertStatus() != (int)PlayersStatus.CostOverEntryAlertStatus.SHOW_DIALOG)
		{
			if(onPressedOK != null)
			{
				onPressedOK();
			}
			return;
		}

		if(string.IsNullOrEmpty(text))
		{
			if(onPressedOK != null)
			{
				onPressedOK();
			}
			return;
		}

		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/CostOverEntryWarningDialog"));

		if(obj != null)
		{
			if(parent != null)
			{
				obj.transform.parent = parent.transform;
			}

			CheckBoxDialog dialog = obj.GetComponent<CheckBoxDialog>();
			if(dialog != null)
			{
				dialog.SetText(null, text);
				dialog.Open((int result, int neverAskResult) =>
				{
					if(result == DialogManager.RESULT_YES) // 出陣する
					{
						if(neverAskResult == (int)CheckBoxDialog.CheckBoxDisplayType.NEVERAGAIN)
						{
							EL_Singleton<PlayersStatus>.I.SetCostOverEntryAlertStatus(PlayersStatus.CostOverEntryAlertStatus.NEVER_ASK);
						}
						if(onPressedOK != null)
						{
							onPressedOK();
						}
					}
					else if(result == DialogManager.RESULT_NO) // 出陣しない
					{
						if(onPressedNO != null)
						{
							onPressedNO();
						}
					}
				});
				return;
			}
		}
	}

	/// <summary>
	/// ガチャ用メインテクスチャ変更.
	/// </summary>
	/// <param name="targetRenderer">Target renderer.</param>
	/// <param name="texture">Texture.</param>
	public static void SetRendererMainTexture(Renderer targetRenderer, Texture2D texture, bool isScaling = true)
	{
		if(targetRenderer == null)
		{
			return;
		}

		if(texture == null)
		{
			targetRenderer.gameObject.SetActive(false);
			return;
		}

		targetRenderer.material.mainTexture = texture;
		targetRenderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;

		if(isScaling)
		{
			float texWidth = ((float)texture.width) / 100.0f;
			float texHeight = ((float)texture.height) / 100.0f;
			targetRenderer.transform.localScale = new Vector3(texWidth, texHeight, 1);
		}
	}

	public static GameObject OpenShop(Vector3 pos, ShopManager.OnCloseCompleteDelegate onClose = null, Transform parent = null)
	{
		GameObject instance = null;

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
		if(ps != null && ps.GetTutorialId() < ps.GetPurchaseTutorialID())
		{
			ShowSimpleOkDialog
			(
				ps.GetPurchaseTutorialStopText(), () =>
				{
					if(onClose != null)
					{
						onClose();
					}
				}
			);
		}
		else if(gm != null)
		{
			instance = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Shop/ShopContainer"));

			if(parent != null)
			{
				instance.transform.parent = parent;
			}
			else
			{
				instance.transform.parent = gm.GuiManager.transform;
			}


			instance.transform.localPosition = pos;
			EL_Singleton<ShopManager>.GetInstance().Init(onClose);
		}

		return instance;
	}

	public static void FindEnemyDataFromQuestStepData(QuestStep stepData, bool isRevival, bool isDivision, Action<EnemyData> onGet)
	{
		if(stepData.battleEnemyData != null && stepData.battleEnemyData.enemyDataList != null)
		{
			for(int i = 0; i < stepData.battleEnemyData.enemyDataList.Count; ++i)
			{
				EnemyData enemyData = (EnemyData)stepData.battleEnemyData.enemyDataList[ i ];
				if(enemyData != null)
				{
					onGet(enemyData);
				}

				if(isRevival)
				{
					if(enemyData != null && enemyData.revivalEnemyId > 0)
					{
						ArrayList list = new ArrayList();
						int revivalId = enemyData.revivalEnemyId;
						if(revivalId > 0)
						{
							RevivalEnemyData revival = EL_Singleton<GameManager>.GetInstance().GetRevivalEnemyData();
							if(revival != null)
							{
								revival.SetRevivalArrayList(list, revivalId);
							}
						}

						foreach(object eneobject in list)
						{
							onGet((EnemyData)eneobject);
						}
					}
				}
			}

			if(isDivision)
			{
				foreach(KeyValuePair<int, EnemyData> kvp in stepData.battleEnemyData.divisionEnemyData)
				{
					if(kvp.Value != null)
					{
						onGet(kvp.Value);
					}
				}
			}
		}

		if(stepData.repopEnemyIdList != null)
		{
			RepopEnemyData repopEnemyData = EL_Singleton<GameManager>.I.GetRepopEnemyData();
			if(repopEnemyData != null)
			{
				for(int i = 0; i < stepData.repopEnemyIdList.Count; ++i)
				{
					int repopId = stepData.repopEnemyIdList[ i ];
					if(repopEnemyData.enemyDatas.ContainsKey(repopId))
					{
						onGet(repopEnemyData.enemyDatas[repopId]);
					}
				}
			}
		}
	}

	/// <summary>
	/// カメラのレンダリング対象レイヤーから特攻演出レイヤーを除外する
	/// </summary>
	/// <param name="cam">入力カメラ.</param>
	public static void DisableCullingMaskForSpecialSkillLayer(Camera cam)
	{
		// SpecialSkill専用レイヤーを除外する
		if(cam != null)
		{
			cam.cullingMask &= ~(1 << LayerMask.NameToLayer("CullingMaskForSpecialSkill"));
		}
	}

	/// <summary>
	/// BuffのvalueTypeとフィールドに配置された敵の属性の相性により、特定の敵のバフが指定の攻撃属性に対して有効かどうか判定する
	/// </summary>
	/// <returns><c>true</c>, if for buff was ised, <c>false</c> otherwise.</returns>
	/// <param name="damageAttr">属性</param>
	/// <param name="buff">指定する敵のバフ</param>
	/// <param name="isSSNonAttrAttack">S属性不問の攻撃判定</param>
	public static bool IsValidAttrForBuff(int damageAttr, Enemy.Buff buff, bool isSSNonAttrAttack)
	{
		bool result = false;

		if(damageAttr != Consts.NONE_ATTR)
		{
			result = ((1 << damageAttr & buff.attr) != 0);
		}
		else if(isSSNonAttrAttack && buff.type != Enemy.BuffType.Unknown) // S属性不問の攻撃では属性がNONE_ATTRのまま処理が続く.
		{
			result = (buff.attr == 31);
		}

		return result;
	}

	// シリアライズ可能で無いとエラーになる
	public static T CopyDataClass<T>(object instance) where T : class
	{
		ObjectPacker packer = new ObjectPacker();
		var bin = packer.Pack(instance);
		return packer.Unpack<T>(bin);
	}

	public static string GetAttStringByAttr(int attr)
	{
		if((attr & Consts.FIRE_BIT) > 0)
		{
			return "Fire";
		}
		if((attr & Consts.WATER_BIT) > 0)
		{
			return "Water";
		}
		if((attr & Consts.THUNDER_BIT) > 0)
		{
			return "Thunder";
		}
		if((attr & Consts.DARK_BIT) > 0)
		{
			return "Dark";
		}
		if((attr & Consts.LIGHT_BIT) > 0)
		{
			return "Light";
		}
		return string.Empty;
	}

	public static int GetAttrIndexByAttrBit(int attr)
	{
		if((attr & Consts.FIRE_BIT) > 0)
		{
			return Consts.FIRE;
		}
		if((attr & Consts.WATER_BIT) > 0)
		{
			return Consts.WATER;
		}
		if((attr & Consts.THUNDER_BIT) > 0)
		{
			return Consts.THUNDER;
		}
		if((attr & Consts.DARK_BIT) > 0)
		{
			return Consts.DARK;
		}
		if((attr & Consts.LIGHT_BIT) > 0)
		{
			return Consts.LIGHT;
		}
		return Consts.NONE_ATTR;
	}

	// 検索処理の最適化の為に数字・ひらがな・英字の表記を統一します
	private static Regex numPattern = new Regex("[0-9]");
	private static Regex hiraPattern = new Regex("[\\p{IsHiragana}]");
	private static Regex halfEnglishPattern = new Regex("[A-Z]");

	public static string TransrateNormalizeString(string str)
	{
		if(string.IsNullOrEmpty(str))
		{
			return string.Empty;
		}

		string result = str;

		// 半角数値は全角数値に変換
		if(numPattern.IsMatch(result))
		{
			result = numPattern.Replace(result, c => ((char)(c.Value[ 0 ] - '0' + '０')).ToString());
		}

		// ひらがなはカタカナに変換
		if(hiraPattern.IsMatch(result))
		{
			result = hiraPattern.Replace(result, c => ((char)(c.Value[ 0 ] - 'ぁ' + 'ァ')).ToString());
		}

		// アルファベットは大文字に変換
		result = result.ToUpper();

		// 半角アルファベットは全角アルファベットに変換
		if(halfEnglishPattern.IsMatch(result))
		{
			result = halfEnglishPattern.Replace(result, c => ((char)(c.Value[ 0 ] - 'A' + 'Ａ')).ToString());
		}

		return result;
	}

	/// <summary>
	/// タブボタンの枠のスプライトを、on(選択状態)にして指定のスプライトを表示する.
	/// </summary>
	/// <param name="btn">タブボタン本体</param>
	/// <param name="targetName">枠指定のスプライト名(add_xxxx_on指定="xxxx")</param>
	public static void TabButtonBorderOn(EX2D_Button btn, string targetName = null)
	{
		exSpriteBorder border = null;
		if(btn != null)
		{
			btn.ButtonEnable = false;
			border = btn.GetComponent<exSpriteBorder>();
		}

		if(border == null || targetName == null)
		{
			return;
		}

		// SpriteをScriptで置き換える.
		ReplaceSpriteBorderByName(border, targetName + Utils.PREFIX_ON, true);
	}

	/// <summary>
	/// タブボタンの枠のスプライトを、off(非選択状態)にして指定のスプライトを表示する.
	/// </summary>
	/// <param name="btn">タブボタン本体</param>
	/// <param name="targetName">枠指定のスプライト名(add_xxxx_off指定="xxxx")</param>
	public static void TabButtonBorderOff(EX2D_Button btn, string targetName = null)
	{
		exSpriteBorder border = null;
		if(btn != null)
		{
			btn.ButtonEnable = true;
			border = btn.GetComponent<exSpriteBorder>();
		}

		if(border == null || targetName == null)
		{
			return;
		}

		// SpriteをScriptで置き換える.
		ReplaceSpriteBorderByName(border, targetName + Utils.PREFIX_OFF, true);
	}

	/// <summary>
	/// カードの合成費用の計算
	/// 合成素材の枚数を入れて計算してください
	/// </summary>
	public static int MixCardCalcRequireMoney(EditCardInfo baseInfo, int materialCount)
	{
		int costMoney = Mathf.CeilToInt((30 + baseInfo.cost) * (baseInfo.nowLv * 2) * baseInfo.compoCostRatio);

		return costMoney * materialCount;
	}

	/// <summary>
	/// カードの合成費用の計算
	/// UserDataをまだ持ってない箇所に合わせてこちらにも追加
	/// </summary>
	public static int MixCardCalcRequireMoney(int cost, int nowLv, float compoCostRatio, int materialCount)
	{
		int costMoney = Mathf.CeilToInt((30 + cost) * (nowLv * 2) * compoCostRatio);

		return costMoney * materialCount;
	}

	/// <summary>
	/// 特攻ダイアログ時のHPバーの埋め具合を求める.
	/// </summary>
	public static float CalcHpRatioForSpecialSkillWindow(Card card)
	{
		if(card == null || card.param == null)
		{
			return 0f;
		}

		float myHp = card.GetHP();
		float maxHp = card.GetMaxHP();
		float hpView = myHp / maxHp * 100.0f;
		int hpRatio = Mathf.FloorToInt(hpView);
		float decimalRatio = hpView - Mathf.Floor(hpView);
		int decimalView = Mathf.FloorToInt(decimalRatio * 10.0f);

		// 小数第一位が0でも端数があれば0.1として扱う
		if(decimalView == 0 && decimalRatio > 0f)
		{
			decimalView = 1;
		}
		else
		{
			bool isRaiseDecimal = true;
			SkillData[] answerSkills = card.param.GetAdvancedAnswerSkillList();
			if(!card.IsLegendMode() || answerSkills == null)
			{
				answerSkills = card.param.GetAnswerSkillList();
			}
			if(answerSkills != null)
			{
				for(int i = 0; i < answerSkills.Length; ++i)
				{
					SkillData item = answerSkills[ i ];
					if(!CheckSkillConditionHPUpper(item, myHp, maxHp))
					{
						isRaiseDecimal = false;
						break;
					}
				}
			}

			if(isRaiseDecimal)
			{
				isRaiseDecimal = CheckSkillConditionHPUpper(card.param.spSkillData, myHp, maxHp);
			}

			// スキル発動状態の特定条件の時繰り上げ
			if(isRaiseDecimal && decimalView == 9 && decimalRatio >= 0.960f && (hpRatio + 1) < 100) // 9.6以上かどうか
			{
				++hpRatio; // 100 % になると 0,0 % になっちゃうので繰り上げは他では発生させない
				decimalView = 0;
			}
		}

		// 数字 +(0 ～ 9 を 0.0 ～ 0.9に変換する.)
		return hpRatio + decimalView * (1.0f / 10.0f);
	}

	private static bool CheckSkillConditionHPUpper(SkillData skillData, float hp, float hpMax)
	{
		if(skillData == null)
		{
			return false;
		}

		switch((SkillData.Condition)skillData.condition)
		{
			case SkillData.Condition.HPUpper:
			case SkillData.Condition.HPUpperEx:
				{
					float conditionValue = hpMax * skillData.conditionParam / 100.0f;
					if((int)hp < (int)conditionValue)
					{
						return false;
					}
				}
				break;
		}

		return true;
	}

	/// <summary>
	/// 特攻に影響を与える参照割合を計算する
	/// </summary>
	public static float CalcSpecialSkillRateByAttrBit(int mainAttrBit, int subAttrBit, SkillData.Type skillType)
	{
		float ratio = 0.0f;
		int count = 0;
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();

		if(deckManager != null)
		{
			switch(skillType)
			{
				// 属性一致チェック.
				case SkillData.Type.UnifiedSpecialPanel:
					count = deckManager.GetMatchMainAndSubAttrCount(mainAttrBit, subAttrBit);
					break;

				// 属性数チェック.
				case SkillData.Type.SingleAttrSpecialPanel:
				case SkillData.Type.SingleAttrBerserk:
					count = deckManager.GetSingleAttrCardCount(mainAttrBit);
					break;

				// 属性数チェック.
				case SkillData.Type.MultiAttrSpecialPanel:
					count = deckManager.GetDeckAttrCount(true);
					break;
			}
		}

		count = Mathf.Clamp(count, 0, REFER_ATTR_SPECIAL_SKILL_RATIO.Length - 1);
		ratio = REFER_ATTR_SPECIAL_SKILL_RATIO[ count ];
		return ratio;
	}

	public static void PlayAnimation(Animation animation, string[] animationNames, int index, bool isCrossFade = false, float fadeLength = 0f, Action onComplete = null)
	{
		if(animationNames == null)
		{
			return;
		}

		if(index < 0 || animationNames.Length <= index)
		{
			return;
		}

		PlayAnimation(animation, animationNames[ index ], isCrossFade, fadeLength, onComplete);
	}

	public static void PlayAnimation(Animation animation, string animationName, bool isCrossFade = false, float fadeLength = 0f, Action onComplete = null)
	{
		if(animation == null)
		{
			return;
		}

		if(isCrossFade)
		{
			if(fadeLength > 0f)
			{
				animation.CrossFade(animationName, fadeLength);
			}
			else
			{
				animation.CrossFade(animationName);
			}
		}
		else
		{
			animation.Play(animationName);
		}

		if(onComplete != null)
		{
			EL_Singleton<GameManager>.I.StartCoroutine(WaitForUpdateFunction(() => (animation == null || animation.isPlaying == false), onComplete));
		}
	}

	public static void PlayAnimator(Animator animator, string stateName, Action onComplete = null, int layer = 0)
	{
		if(animator == null)
		{
			return;
		}

		animator.Play(stateName, layer);

		EL_Singleton<GameManager>.I.StartCoroutine(WaitForOneFrame(() =>
		{
			EL_Singleton<GameManager>.I.StartCoroutine(WaitForUpdateFunction(() =>
			{
				if(animator == null)
				{
					return true;
				}
				AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
				if(!stateInfo.IsName(stateName))
				{
					return true; // 対象のstateじゃなかったら、中止
				}
				return stateInfo.normalizedTime >= 1.0f;
			}, onComplete));
		}));
	}

	public static float GetAnimationLength(Animator animator)
	{
		if(animator != null)
		{
			AnimationInfo[] aniInfo = animator.GetCurrentAnimationClipState(0);
			if(aniInfo.Length > 0)
			{
				return aniInfo[ 0 ].clip.length;
			}
		}

		return 0;
	}

	public static float GetCurrentAnimationTime(Animator animator)
	{
		if(animator != null)
		{
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			return Utils.GetAnimationLength(animator) * stateInfo.normalizedTime;
		}

		return 0;
	}

	public static List<int> GetCSVStringSplitList(string CSVStr)
	{
		List<int> ResultList = new List<int>();

		string[] SplitList = CSVStr.Split(new char[] { ','});
		for(int i = 0 ; i < SplitList.Length ; i++)
		{
			ResultList.Add(int.Parse(SplitList[i]));
		}

		return ResultList;
	}

	public static IEnumerator TakeTexture(List<Camera> takeTargetCameraList, GameObject postEffectSettingsHolderObject,
		List<Camera> postEffectTargetCameraList, List<PostEffectController.TYPE> enablePostEffectTypeList,
		GameObject attackObject, ReceiveTextureDelegate onComplete)
	{
		PostEffectController postEffectController = EL_Singleton<PostEffectController>.GetInstance();
		
		// ポストエフェクトの処理を登録する
		List<bool> postEffectRegisterStatusList = new List<bool>();
		int count = 0;
		if(postEffectTargetCameraList != null)
		{
			count = postEffectTargetCameraList.Count;
			for( int i = 0 ; i < count ; i++ )
			{
				Camera target = postEffectTargetCameraList[ i ];
				if(target == null)
				{
					continue;
				}

				bool isRegistered = postEffectController.IsRegister(target);
				postEffectRegisterStatusList.Add(isRegistered);
				if(isRegistered)
				{
					continue;
				}

				postEffectController.Register(target);
			}
		}

		// カメラにポストエフェクトの設定を反映
		List<PostEffectBase> effect = GraphicsUtils.SetPostEffectSetting(postEffectSettingsHolderObject);
		if(enablePostEffectTypeList != null)
		{
			count = enablePostEffectTypeList.Count;
			for( int i = 0 ; i < count ; i++ )
			{
				postEffectController.SetPostEffectActive(enablePostEffectTypeList[ i ], true);
			}
		}
		// キャプチャ用オブジェクト生成
		GameObject captureObject = new GameObject("CaptureObject");
		captureObject.transform.parent = attackObject.transform;
		CameraCaptureRenderTexture tex = captureObject.AddComponent<CameraCaptureRenderTexture>();
		tex.Initialize(takeTargetCameraList);

		// キャプチャしてテクスチャを取得する
		Texture texture = tex.Capture(true);

		// 1フレーム待つ
		yield return null;

		// ポストエフェクト処理を終了しておく
		GraphicsUtils.ResetPostEffect(ref effect);

		// ポストエフェクト処理の登録状態を反映する
		int statusCount = postEffectRegisterStatusList.Count;
		if(postEffectTargetCameraList != null)
		{
			count = postEffectTargetCameraList.Count;
			for( int i = 0 ; i < count ; i++ )
			{
				Camera target = postEffectTargetCameraList[ i ];
				if(target == null)
				{
					continue;
				}
				if(i >= statusCount || postEffectRegisterStatusList[ i ] == true)
				{
					continue;
				}
				postEffectController.DestroyPostEffectCamera(target);
			}
		}

		// 取得したテクスチャーを渡す
		if(onComplete != null)
		{
			onComplete(ref texture);
		}
	}

	/// <summary>
	/// バトル上の指定した座標をUI上の座標に変換する
	/// </summary>
	public static Vector3 BattleCameraPos2UICameraPos(Vector3 fieldPos)
	{
		Camera battleCam = EL_Singleton<GameManager>.GetInstance().BattleCamera;
		Camera uiCam = EL_Singleton<GameManager>.GetInstance().UICamera;
		if(battleCam == null || uiCam == null)
		{
			return Vector3.zero;
		}

		Vector3 screenPos = battleCam.WorldToScreenPoint(fieldPos);
		return uiCam.ScreenToWorldPoint(screenPos);
	}

	public static bool UIMoveCommonProcess(GameObject ui, Vector3 moveTo, float time, float delay, ref Vector3 prevPos, bool isLocal = true, bool absoluteapply = true)
	{
		if(ui == null)
		{
			return false;
		}

		if(!ui.activeSelf)
		{
			return false;
		}

		iTween.Complete(ui);

		if(isLocal)
		{
			prevPos = ui.transform.localPosition;
		}
		else
		{
			prevPos = ui.transform.position;
		}

		iTween.MoveTo(ui, iTween.Hash(
			"position", moveTo,
			"islocal", isLocal,
			"time", time,
			"absoluteapply", absoluteapply
		));

		return true;
	}

	public static bool UIHorizontalMoveCommonProcess(GameObject ui, float moveTo, float time, float delay, ref float prevPos, bool isLocal = true, bool absoluteapply = true)
	{
		if(ui == null)
		{
			return false;
		}

		if(!ui.activeSelf)
		{
			return false;
		}

		iTween.Complete(ui);

		if(isLocal)
		{
			prevPos = ui.transform.localPosition.x;
		}
		else
		{
			prevPos = ui.transform.position.x;
		}

		iTween.MoveTo(ui, iTween.Hash(
			"x", moveTo,
			"islocal", isLocal,
			"time", time,
			"absoluteapply", absoluteapply
		));

		return true;
	}

	public static bool UIVirticalMoveCommonProcess(GameObject ui, float moveTo, float time, float delay, ref float prevPos, bool isLocal = true, bool absoluteapply = true)
	{
		if(ui == null)
		{
			return false;
		}

		if(!ui.activeSelf)
		{
			return false;
		}

		iTween.Complete(ui);

		if(isLocal)
		{
			prevPos = ui.transform.localPosition.y;
		}
		else
		{
			prevPos = ui.transform.position.y;
		}

		iTween.MoveTo(ui, iTween.Hash(
			"y", moveTo,
			"islocal", isLocal,
			"time", time,
			"absoluteapply", absoluteapply
		));

		return true;
	}

	public static string GetMethodName(Action<GameObject> method)
	{
		if(method == null)
		{
			return string.Empty;
		}
		return method.Method.Name;
	}

	public static string GetMethodName(Action<int> method)
	{
		if(method == null)
		{
			return string.Empty;
		}
		return method.Method.Name;
	}

	public static string GetMethodName(Action method)
	{
		if(method == null)
		{
			return string.Empty;
		}
		return method.Method.Name;
	}

	public static void SetUIPPositionByAssetBundleParam(ref GameObject obj)
	{
		if(obj == null)
		{
			return;
		}

		AssetBundleParameter abp = obj.GetComponent<AssetBundleParameter>();
		if(abp == null)
		{
			return;
		}

		ABPController abpCon = obj.AddComponent<ABPController>();
		abpCon.Initialize();

		Vector3 customPos = abpCon.GetVector3("UIPPos", Vector3.zero);
		obj.transform.localPosition = customPos;
	}

	public static Vector3 GetSameOriginalPosition(Vector3 originWorldPos, float orthoSizeRate)
	{
		float x = originWorldPos.x * orthoSizeRate;
		float y = ((originWorldPos.y - 2000) * orthoSizeRate) + 2000;
		float z = originWorldPos.z;

		return new Vector3(x, y, z);
	}

	/// <summary>
	/// カメラのセーフエリアを取得する(常にゼロを返す)
	/// </summary>
	public static EdgeInsets GetTargetCameraSafeArea(Camera targetCamera)
	{
		if(targetCamera == null)
		{
			return EdgeInsets.zero;
		}

		return EdgeInsets.zero;
	}

	#region Delegate
	public delegate bool OnUpdateDelegate();
	public delegate void ReceiveTextureDelegate(ref Texture texture);
	#endregion
}
