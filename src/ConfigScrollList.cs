using UnityEngine;

/// <summary>
/// 設定画面の縦スクロールリスト. NEWアイコンはこのスクロール用カメラで描きます.
/// </summary>
public class ConfigScrollList : VerticalScrollList
{
}
