/*
 * Scrolls a text line to the left when it is wider than 450 pixels. Start clears the text and
 * records the resting position, and Update starts the first pass. Two iTween completion callbacks
 * then loop: scroll left, hold at the end, snap back to the start and scroll again.
 */
using UnityEngine;

public class GachaTelop : MonoBehaviour
{
	// Fields ------------------------------------------------------------------

	// - Authoring -

	public float telop_scroll_speed = 75f;
	public float telop_scroll_delay = 2f;

	// - Work -
	private SysFontText text_telop;
	private Vector3 Telop_default_pos;
	private STATE state;

	public enum STATE
	{
		WAIT = 0,
		INIT,
		EXEC,
	}

	// MonoBehaviour methods ---------------------------------------------------

	void Start ()
	{
		text_telop = GetComponent<SysFontText>();

		text_telop.Text = string.Empty;

		Telop_default_pos = gameObject.transform.localPosition;
	}

	void Update ()
	{
		// State advances one step per Update, so the scroll starts on the second frame. After
		// that, EXEC does nothing here.
		switch (state) {
		case STATE.WAIT:
			state++;
			break;
		case STATE.INIT:
			state++;
			TelopMoveStart();
			break;
		}
	}


	private void TelopMoveStart()
	{

		int toWidth = 450;

		int width = text_telop.TextWidthPixels;

		int moveWidth = width - toWidth;

		// For example, a width of 600 gives a moveWidth of 150 and a scroll of 150 to the left. A
		// width of 450 or less returns here and ends the loop.
		if( moveWidth <= 0 ) return;

		// Snapping back to the start keeps every pass at the same origin and scroll distance.
		gameObject.transform.localPosition = Telop_default_pos;


		iTween.MoveTo(gameObject, iTween.Hash(
			"x", gameObject.transform.localPosition.x - moveWidth,
			"islocal", true,
			"speed", telop_scroll_speed,
			"delay", telop_scroll_delay,
			"oncomplete", "OnTelopMoveComplete",
			"easetype", iTween.EaseType.linear));
	}

	void OnTelopMoveComplete()
	{
		TelopLateDelayStart();
	}

	private void TelopLateDelayStart()
	{
		// This targets the current x, so the tween moves nothing. It only waits out the delay
		// before its callback restarts the scroll.
		iTween.MoveTo(gameObject, iTween.Hash(
			"x", gameObject.transform.localPosition.x,
			"islocal", true,
			"speed", telop_scroll_speed,
			"delay", telop_scroll_delay,
			"oncomplete", "OnTelopLateDelayComplete",
			"easetype", iTween.EaseType.linear));

	}

	void OnTelopLateDelayComplete()
	{
		TelopMoveStart();
	}

}
