using UnityEngine;

/// <summary>
/// 敵の復活演出に付ける (QuizManager が演出を出す時に付ける).
/// </summary>
public class RebornEffectController : MonoBehaviour
{
}
