/*
 * Runs the common event-portal setup, then nudges two parts for this portal: the remaining-time
 * area gets a fixed local x and the character image shifts left.
 */
using UnityEngine;

/// <summary>
/// HKTのポータル用パーツクラス
/// </summary>
public class HKTPortalParts : EventPortalBase 
{

	/// <summary>
	/// セットアップ.
	/// </summary>
	/// <param name="baseY">基準となるY座標値.</param>
	public override void Setup( float baseY )
	{
		base.Setup( baseY );

		// 位置補正.
		Vector3 localPos = m_LastTimeArea.transform.localPosition;
		localPos.x = -230f;
		m_LastTimeArea.transform.localPosition = localPos;

		Vector3 charaLocalPos = m_CharacterImage.transform.localPosition;
		charaLocalPos.x -= 30f;
		m_CharacterImage.transform.localPosition = charaLocalPos;
	}
}
