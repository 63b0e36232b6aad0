/*
 * Holds one field buff's state: its BuffType as an int, remaining turns, attribute, seven generic
 * values, a count, an endless flag and the user card ID, plus the scene objects that display it.
 * Serialize writes each persisted field under a one-letter key, and Deserialize reads the same
 * keys back, so the key constants and both methods must change together. The effect object, the
 * two turn font objects and the turn-start skip flag are not written to JSON.
 */
using UnityEngine;

/// <summary>
/// フィールドバフ.
/// </summary>
public class FieldBuff {
  /// <summary>
  /// バフタイプ.
  /// </summary>
  public enum BuffType {
    /// <summary>
    /// type is stored and serialized as a plain int, so inserting an entry before an existing one
    /// shifts the stored value of every later type. A missing type key deserializes as 0, which is
    /// None.
    /// </summary>
    None = 0,
    /// <summary>
    /// チェイン（鎖）.
    /// </summary>
    ChainStun,
    /// <summary>
    /// チェイン（障壁）.
    /// </summary>
    ChainProtection,
    /// <summary>
    /// 毒.
    /// </summary>
    Poison,
    /// <summary>
    /// 毎ターン、ランダムな敵へ攻撃.
    /// </summary>
    FLDAttackOnEnemy,
    /// <summary>
    /// 毎ターン、ランダムなカードへ攻撃.
    /// </summary>
    FLDAttackOnDeck,
    /// <summary>
    /// 覚醒時のチェイン障壁.
    /// </summary>
    AwakeChainProtection,
    /// <summary>
    /// チェイン（炎上）.
    /// </summary>
    ChainEnhance,
    /// <summary>
    /// バーストアタック.
    /// </summary>
    BurstAttack,
    /// <summary>
    /// Max sits after BurstAttack, so its value, 9, equals the number of entries from None through
    /// BurstAttack.
    /// </summary>
    Max,
  }

  /// <summary>
  /// JSON field names used by Serialize and Deserialize. A renamed key makes older data fall back
  /// to the defaults passed in Deserialize.
  /// </summary>
  public const string KEY_TYPE = "a";
  public const string KEY_TURN = "b";
  public const string KEY_ATTR = "c";
  public const string KEY_VALUE1 = "d";
  public const string KEY_VALUE2 = "e";
  public const string KEY_VALUETYPE = "f";
  public const string KEY_ENDLESS = "g";
  public const string KEY_VALUE3 = "h";
  public const string KEY_VALUE4 = "i";
  public const string KEY_COUNT = "j";
  public const string KEY_VALUE5 = "k";
  public const string KEY_VALUE6 = "l";
  public const string KEY_VALUE7 = "m";
  public const string KEY_USERCARDID = "n";

  public int type;
  public int turn;
  public int attr;
  public int value1;
  public int value2;
  /// <summary>
  /// A new instance starts at 1, but Deserialize uses 0 when the key is absent, so a missing key
  /// does not restore 1.
  /// </summary>
  public int valueType = 1;
  public GameObject effect;
  public exSpriteFont turnFontText;
  public exSpriteFont turnFontNum;
  public bool isEndless = false;
  public int value3;
  public int value4;
  public int count;
  public int value5;
  public int value6;
  public int value7;
  /// <summary>
  /// Starts at -1. After Deserialize, a missing or unparsable value leaves 0, because long.TryParse
  /// sets its out value to 0 on failure.
  /// </summary>
  public long userCardID = -1; // サーバ上のデータにより使用中のカードのID
  /// <summary>
  /// Runtime-only flag: Serialize and Deserialize never touch it.
  /// </summary>
  bool m_isTurnStartSkipFlagAtOnce;

  public bool IsTurnStartSkipFlagAtOnce {
    get { return m_isTurnStartSkipFlagAtOnce; }
    set { m_isTurnStartSkipFlagAtOnce = value; }
  }

  /// <summary>
  /// シリアライズ.
  /// </summary>
  /// <returns>シリアライズ結果.</returns>
  public JSONObject Serialize() {
    JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

    json.AddField(KEY_TYPE, type);
    json.AddField(KEY_TURN, turn);
    json.AddField(KEY_ATTR, attr);
    json.AddField(KEY_VALUE1, value1);
    json.AddField(KEY_VALUE2, value2);
    json.AddField(KEY_VALUETYPE, valueType);
    json.AddField(KEY_ENDLESS, isEndless);
    json.AddField(KEY_VALUE3, value3);
    json.AddField(KEY_VALUE4, value4);
    json.AddField(KEY_COUNT, count);
    json.AddField(KEY_VALUE5, value5);
    json.AddField(KEY_VALUE6, value6);
    json.AddField(KEY_VALUE7, value7);
    // The 64-bit ID is written as text and read back through long.TryParse in Deserialize.
    json.AddField(KEY_USERCARDID, userCardID.ToString());

    return json;
  }

  /// <summary>
  /// デシリアライズ.
  /// </summary>
  /// <param name="json">デシリアライズ対象オブジェクト.</param>
  public void Deserialize(JSONObject json) {
    // A null object leaves every field as it was.
    if (null == json) {
      return;
    }

    // Each read falls back to the given default when its key is absent.
    type = json.GetInt(KEY_TYPE, 0);
    turn = json.GetInt(KEY_TURN, 0);
    attr = json.GetInt(KEY_ATTR, 0);
    value1 = json.GetInt(KEY_VALUE1, 0);
    value2 = json.GetInt(KEY_VALUE2, 0);
    valueType = json.GetInt(KEY_VALUETYPE, 0);
    isEndless = json.GetBool(KEY_ENDLESS, false);
    value3 = json.GetInt(KEY_VALUE3, 0);
    value4 = json.GetInt(KEY_VALUE4, 0);
    count = json.GetInt(KEY_COUNT, 0);
    value5 = json.GetInt(KEY_VALUE5, 0);
    value6 = json.GetInt(KEY_VALUE6, 0);
    value7 = json.GetInt(KEY_VALUE7, 0);
    if (!long.TryParse(json.GetString(KEY_USERCARDID, string.Empty), out userCardID)) {
    }
  }
}
