using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/**
 * @file  AbstractData.cs
 * @brief サーバーから受け取ったJSONデータの基底クラス.
 *        各データクラスは json2Data でJSONから値を取り出し、validateData で正当性を返す.
 */
public abstract class AbstractData : AbstractDataBase
{
	/**
	 * JSONからデータを設定する
	 */
	public virtual void json2Data(JSONObject jsonObject)
	{
	}

	/**
	 * データの正当性をチェック
	 */
	public abstract bool validateData();

	/**
	 * デバッグ用の出力
	 */
	public virtual void printData()
	{
		Debug.Log(GetType().Name);
	}

	/**
	 * アプリのバージョンを数値にする ("1.5.5" → 155)
	 */
	protected static int getVersionName2Int()
	{
		string vS = NetworkNative.getNativeVersionName();
		string vSRemDot = vS.Replace(".", string.Empty); // remove dot.
		return Convert.ToInt32(vSRemDot);
	}

	/** 短いキーのJSONになったバージョン (通信の圧縮を見直したバージョン) */
	const int SHORT_JSON_VERSION = 116;

	/**
	 * 短いキーのJSONを受け取るバージョンか
	 */
	protected static bool isShortJsonVersion()
	{
		return getVersionName2Int() >= SHORT_JSON_VERSION;
	}

	/**
	 * int値の取得 (文字列で来た場合は変換する)
	 */
	protected new int getJsonIntField(JSONObject jsonObject, string name, int defaultValue = 0)
	{
		return AbstractDataBase.getJsonIntField(jsonObject, name, defaultValue);
	}

	/**
	 * long値の取得
	 */
	protected new long getJsonLongField(JSONObject jsonObject, string name, long defaultValue = 0)
	{
		return AbstractDataBase.getJsonLongField(jsonObject, name, defaultValue);
	}

	/**
	 * float値の取得
	 */
	protected new float getJsonFloatField(JSONObject jsonObject, string name, float defaultValue = 0.0f)
	{
		return AbstractDataBase.getJsonFloatField(jsonObject, name, defaultValue);
	}

	/**
	 * bool値の取得 (数値の場合は0以外をtrueとする)
	 */
	protected bool getJsonBoolField(JSONObject jsonObject, string name, bool defaultValue = false)
	{
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null)
		{
			return defaultValue;
		}
		switch (obj.type)
		{
		case JSONObject.Type.BOOL:
			return obj.b;
		case JSONObject.Type.NUMBER:
			return obj.n != 0;
		case JSONObject.Type.STRING:
			return obj.str == "1" || obj.str.ToLower() == "true";
		}
		return defaultValue;
	}

	/**
	 * 文字列の取得 (無い場合は空文字)
	 */
	protected new string getJsonStrField(JSONObject jsonObject, string name)
	{
		return AbstractDataBase.getJsonStrField(jsonObject, name);
	}

	/**
	 * 日時の取得 (無い場合、読めない場合はnull)
	 */
	protected DateTime? getJsonDateTime(JSONObject jsonObject, string name)
	{
		string str = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, name));
		DateTime dateTime;
		if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
		{
			return dateTime;
		}
		return null;
	}

	/**
	 * 配列の各要素をデータクラスにして取得 (無い場合は空のリスト)
	 */
	protected List<T> getJsonListField<T>(JSONObject jsonObject, string name) where T : AbstractData, new()
	{
		List<T> list = new List<T>();
		JSONObject obj = getJsonField(jsonObject, name);
		if (obj == null || obj.list == null)
		{
			return list;
		}
		foreach (JSONObject element in obj.list)
		{
			T data = new T();
			data.json2Data(element);
			list.Add(data);
		}
		return list;
	}

	/**
	 * JSONの文字列(URLエンコード、\uXXXX)をUTF8の文字列に変換
	 */
	public static string convertJSONUnicode2UTF8(string str)
	{
		return DecodeEncodedNonAsciiCharacters(str, true, false);
	}

	/**
	 * JSONの文字列(\uXXXX)をUTF8の文字列に変換 (URLデコードはしない)
	 * @param isNewLine  true:「\n」を改行にする
	 */
	public static string convertJSONUnicode2UTF8WithoutEncoding(string str, bool isNewLine = false)
	{
		return DecodeEncodedNonAsciiCharacters(str, false, isNewLine);
	}

	static string DecodeEncodedNonAsciiCharacters(string val, bool enableEncode, bool isNewLine)
	{
		if (string.IsNullOrEmpty(val))
		{
			return string.Empty;
		}

		string url = enableEncode ? WWW.UnEscapeURL(val) : val;

		string decode = Regex.Replace(url,
			@"\\u(?<Value>[a-fA-F0-9]{4})",
			(m)=>{
				return ((char)Int32.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
			});

		if (isNewLine)
		{
			decode = decode.Replace("\\n", "\n");
		}
		return decode;
	}

	/**
	 * UTF8の文字列をJSON用に変換 (ASCII以外を\uXXXXにする)
	 */
	public static string EncodeUTF8ToUnicode(string str)
	{
		return EncodeNonAsciiCharacters(str, false);
	}

	/**
	 * UTF8の文字列をJSON用に変換 (全ての文字を\uXXXXにする)
	 */
	public static string EncodeUTF8ToUnicodeAll(string str)
	{
		return EncodeNonAsciiCharacters(str, true);
	}

	static string EncodeNonAsciiCharacters(string val, bool isAll)
	{
		if (string.IsNullOrEmpty(val))
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder();
		foreach (char c in val)
		{
			if (isAll || c > 127)
			{
				sb.Append("\\u" + ((int)c).ToString("x4"));
			}
			else
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}
}
