using UnityEngine;
using ExtensionsModule;

//--------------------------------------------------
/// <summary>
/// カード組成演出用データ
/// </summary>
//--------------------------------------------------
public class ComposedCardData : UserCardData
{
}
