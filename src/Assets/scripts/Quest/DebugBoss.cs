using UnityEngine;

/// <summary>
/// デバッグ表示しているボス演出の目印
/// </summary>
public class DebugBoss : MonoBehaviour
{
}
