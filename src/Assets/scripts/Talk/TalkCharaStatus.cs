using UnityEngine;

/// <summary>
/// 会話キャラクターの表示状態
/// </summary>
public class TalkCharaStatus : MonoBehaviour
{
    public enum DISPLAYSTATUS
    {
        NONE,
        DISPLAYIN,      // 登場している
        DISPLAYOUT,     // 退場している
    }

    public DISPLAYSTATUS displayStatus = DISPLAYSTATUS.NONE;
}
