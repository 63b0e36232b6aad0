using System.Collections.Generic;
using UnityEngine;

// WebSocket で送るパケットの共通部分
// 各パケットは Serialize をオーバーライドしてデータ構造体を反映させる
public class WebSocketBase
{
    //----------------------------------
    // パケットのキー
    //----------------------------------
    public static readonly string PKT_K_ACK_ID                  = "ack";    // 受取確認番号
    public static readonly string PKT_K_DB_ID                   = "db";     // ルームのDB番号
    public static readonly string PKT_K_FROM_LOGIN_TIME         = "ft";     // 送信者のログイン時刻
    public static readonly string PKT_K_MESSAGE                 = "msg";    // その他メッセージ
    public static readonly string PKT_K_LOGIN_STATUS            = "ls";     // ログイン状態
    public static readonly string PKT_K_LOGIN_TIME              = "lt";     // ログイン時刻
    public static readonly string PKT_K_ATK_DMG                 = "dmg";    // 攻撃ダメージ
    public static readonly string PKT_K_IS_DEAD                 = "dead";   // 死亡
    public static readonly string PKT_K_MEMBER_ALL_HP_RATIO     = "hpr";    // 全体HPの割合
    public static readonly string PKT_K_CONTINUE                = "cnt";    // 継続
    public static readonly string PKT_K_TURN_WAIT_RESSURECT     = "twr";    // ターン待ち蘇生
    public static readonly string PKT_K_ANSWER_NO               = "ano";    // 回答番号
    public static readonly string PKT_K_GENRE_NO                = "gno";    // ジャンル番号
    public static readonly string PKT_K_SHOUT_TYPE              = "st";     // シャウト
    public static readonly string PKT_K_NEW_SHOUT_ID            = "nstid";  // スタンプID
    public static readonly string PKT_K_NEW_SHOUT_TYPE          = "nsttp";  // スタンプ種別
    public static readonly string PKT_K_FINISHED_REFLECTION     = "fr";     // 反映完了
    public static readonly string PKT_K_USER_LIST               = "ul";     // ジャンル選択者リスト
    public static readonly string PKT_K_NODE_MEMBER_NUM         = "nmn";    // ノードの参加人数
    public static readonly string PKT_K_NODE_CHANGE_TIME_OUT    = "nto";    // ルームのタイムアウト切り替え
    public static readonly string PKT_K_ENEMY_HP                = "ehp";    // 敵HP
    public static readonly string PKT_K_ENEMY_AILMENT           = "eal";    // 敵状態異常
    public static readonly string PKT_K_RAID_QUIZ_NO            = "rqn";    // レイドクイズ番号
    public static readonly string PKT_K_RAID_QUIZ_GAUGE         = "rqg";    // レイドクイズゲージ
    public static readonly string PKT_K_RAID_QUIZ_COLLECT_NUM   = "rqc";    // レイドクイズ正解数
    public static readonly string PKT_K_RAID_QUIZ_MEMBER_LIST   = "rqml";   // レイドクイズ参加者
    public static readonly string PKT_K_SS_TYPE                 = "sst";    // スキル種別
    public static readonly string PKT_K_SS_TARGET_TYPE          = "sstt";   // スキル対象
    public static readonly string PKT_K_SS_ENEMY_ID             = "ssemid"; // スキル対象の敵
    public static readonly string PKT_K_SS_SKILLDATA            = "ssdata"; // スキルデータ
    public static readonly string PKT_K_SS_DAMAGE               = "ssdamage"; // スキルダメージ
    public static readonly string PKT_K_SS_ATTR                 = "ssattr"; // スキル属性
    public static readonly string PKT_K_SS_PARAM_1              = "ssp1";
    public static readonly string PKT_K_SS_PARAM_2              = "ssp2";
    public static readonly string PKT_K_SS_PARAM_3              = "ssp3";
    public static readonly string PKT_K_SS_PARAM_4              = "ssp4";
    public static readonly string PKT_K_SS_PARAM_TYPE           = "ssptyp";
    public static readonly string PKT_K_SS_REMOVE_INDEXES       = "ssri";   // 消去する選択肢
    public static readonly string PKT_K_SS_PANEL_ATTR1          = "sspat1"; // パネル属性
    public static readonly string PKT_K_SS_PANEL_ATTR2          = "sspat2";
    public static readonly string PKT_K_SS_PANEL_ATTR3          = "sspat3";
    public static readonly string PKT_K_SS_PANEL_ATTR4          = "sspat4";
    public static readonly string PKT_K_SS_PANEL_RATE           = "ssrate";
    public static readonly string PKT_K_SS_PANEL_CHANGE_TYPE    = "sspct";

    //----------------------------------
    // Variables
    //----------------------------------
    List<long> m_toID = new List<long>();

    //----------------------------------
    // Propertyies
    //----------------------------------
    public PACKET_TYPE PacketType { get; set; }   // 大分類
    public long FromID { get; set; }              // 送信者ID
    public List<long> ToID                        // 送信先ID
    {
        get { return m_toID; }
        set { m_toID = value; }
    }
    public long LoginTime { get; set; }           // 送信者のログイン時刻
    public int SeqNo { get; set; }                // シーケンス番号
    public int Promise { get; set; }              // 約束度(1:配送保証)
    public int AckNo { get; set; }                // パケット受取確認番号
    public bool IsHybrid { get; set; }            // WebSocket/TCPハイブリッド
    public bool Resent { get; set; }              // 再送対象
    public int UniqueID { get; set; }             // 送信順の通し番号
    public string Version { get; set; }           // アプリバージョン
    public int ClientType { get; set; }           // 端末種別

    //----------------------------------
    // Functions
    //----------------------------------
    public static int GetClientType()
    {
        return (int)Application.platform;
    }

    public string Serialize()
    {
        return Serialize(null);
    }

    public virtual string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        obj.AddField("f", FromID.ToString());

        string strToID = string.Empty;
        for (int i = 0; i < ToID.Count; i++)
        {
            strToID += ToID[i].ToString();
            if (i != ToID.Count - 1)
            {
                strToID += ",";
            }
        }
        obj.AddField("t", strToID);
        obj.AddField("s", SeqNo);
        obj.AddField("p", Promise);
        obj.AddField("c", (int)PacketType);

        if (AckNo > 0)
        {
            obj.AddField(PKT_K_ACK_ID, AckNo);
        }

        return obj.ToString();
    }
}
