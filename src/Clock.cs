/*
 * Turns three analog clock hands to the local system time, recomputing their rotations on
 * Initialize and on every frame.
 */
using UnityEngine;

/// <summary>
/// 時計
/// </summary>
public class Clock : MonoBehaviour {

	[SerializeField] private GameObject m_hourHand;			// 時針
	[SerializeField] private GameObject m_minuteHand;		// 分針
	[SerializeField] private GameObject m_secondHand;		// 秒針

	//===============================================
	// public functions
	//===============================================

	/// <summary>
	/// 初期化
	/// </summary>
	public void					Initialize() {
		UpdateClockHand() ;
	}

	//
	//	Unity event functions
	//
    void Update()
	{
		UpdateClockHand();
    }

	//===============================================
	// private functions
	//===============================================

	/// <summary>
	/// 時計の針更新
	/// </summary>
	private void UpdateClockHand() {
		// Only whole seconds are read, so the second hand jumps in 6-degree steps rather than
		// sweeping.
		var compDate = System.DateTime.Now;

		// 時、分、秒
		var hour = compDate.Hour;
		var minute = compDate.Minute;
		var second = compDate.Second;

		// Each hour is 30 degrees and each minute adds half a degree to the hour hand; negative
		// angles turn clockwise about Z. At 3:30 the hour hand sits at -105 and the minute hand at
		// -180.
		var iHour = (hour % 12) * -30.0f + (minute % 60) * -0.5f;
		var iMin = (minute % 60) * -6.0f;
		var iSec = (second % 60) * -6.0f;

        //時計回りなのでマイナス指定
		// (0:00-11:59)
		m_hourHand.transform.localRotation = Quaternion.AngleAxis( iHour , new Vector3( 0, 0, 1 ) );

		// 分
		m_minuteHand.transform.localRotation = Quaternion.AngleAxis( iMin , new Vector3( 0, 0, 1 ) );

		// 秒
		m_secondHand.transform.localRotation = Quaternion.AngleAxis( iSec , new Vector3( 0, 0, 1 ) );
	}
}
