/*
 * Shows one raid member's answer cursor. SetInfo stores the member number and answer time, then
 * uses the number to pick a sprite from one of three five-entry name tables, chosen by quiz type.
 * Alpha is clamped to 0..1 before it is applied. OnUpdatePlayerIconDropOutMove is an iTween update
 * callback. On its first call it fixes a target 50 units below and a random spin; on each call it
 * moves toward the target, rotates and fades out by ratio.
 */
using UnityEngine;

public class RaidMemberCursor : MonoBehaviour {
	private const float DROP_DISTANCE = -50;

	//!< カーソルの枠(出題形式 Quiz.Type の値).
	public enum FrameType
	{
		NONE				= -1,
		AROUND_SLOT_POWER	= (int)Quiz.Type.JudgeGroup,
		BE_CAREFUL			= (int)Quiz.Type.SpotPicture,
		/// <summary>
		/// SPOT_PICTURE shares BE_CAREFUL's value, so both quiz types reach the same case in
		/// SetInfo.
		/// </summary>
		SPOT_PICTURE		= BE_CAREFUL,
	}

	private readonly string[] SPRITE_NAMES =
	{
		"gd_icon_1", "gd_icon_2", "gd_icon_3", "gd_icon_4", "gd_icon_5"
	};

	private readonly string[] SPRITE_NAMES_SPOT_PICT =
	{
		"raid_sptPict_cursor_1", "raid_sptPict_cursor_2", "raid_sptPict_cursor_3", "raid_sptPict_cursor_4", "raid_sptPict_cursor_5"
	};

	private readonly string[] SPRITE_NAMES_MINI =
	{
		"playerIcon1_mini", "playerIcon2_mini", "playerIcon3_mini", "playerIcon4_mini", "playerIcon5_mini"
	};

	private int    m_num;
	private float  m_answerTime;
	private exSprite m_sprite;
	private bool   m_isCorrectAnswer;

	private Transform m_thisTrans;
	private Vector3 m_dropOutPosition;
	private bool isFirstITweenUpdate = true;
	private Vector3 m_deltaRot = Vector3.forward;

	public int GetNum() { return m_num; }
	public float GetAnswerTime() { return m_answerTime; }
	public bool IsCorrect { get { return m_isCorrectAnswer; } }

	public void SetInfo( int num , float time , int quizType = (int)FrameType.NONE )
	{
		m_thisTrans = transform;
		m_num = num;
		m_answerTime = time;
		m_sprite = GetComponent<exSprite>();

		// Without an exSprite, the number and time are still stored, but no sprite is set.
		if( m_sprite == null )
		{
			return;
		}

		switch( quizType )
		{
			case (int)FrameType.AROUND_SLOT_POWER:
				// num indexes five-entry tables, so it must be 0 to 4 or the lookup throws.
				Utils.ReplaceSpriteByName( m_sprite , SPRITE_NAMES_MINI[num] );
				break;
			case (int)FrameType.BE_CAREFUL:
				Utils.ReplaceSpriteByName( m_sprite , SPRITE_NAMES_SPOT_PICT[num] );
				break;
			default:
				Utils.ReplaceSpriteByName( m_sprite , SPRITE_NAMES[num] );
				break;
		}
	}

	public void SetInfo( int num , float time , float alpha , int quizType , bool isCorrectAnswer )
	{
		SetInfo( num , time , quizType );
		SetAlpha( alpha );
		m_isCorrectAnswer = isCorrectAnswer;
	}

	public void SetAlpha( float alpha )
	{
		// Clamping happens before the null check, so values such as 1.3 or -0.2 become 1 or 0.
		float _alpha = Mathf.Clamp01( alpha );

		if( m_sprite == null )
		{
			return;
		}

		Color _color = m_sprite.color;
		_color.a = _alpha;
		m_sprite.color = _color;
	}

	void OnUpdatePlayerIconDropOutMove(float ratio)
	{
		// The target and spin are chosen once per component, on the first tween update.
		if( isFirstITweenUpdate )
		{
			isFirstITweenUpdate = false;
			m_dropOutPosition = m_thisTrans.localPosition + Vector3.up * DROP_DISTANCE;
			float deltaRate = Random.Range(0.25f, 0.75f);
			// The spin is about the z axis. Its size is 0.25 to 0.75 degrees per update, and its
			// sign is picked at random.
			m_deltaRot = (Random.Range(0f,1f) < 0.5f) ? m_deltaRot * deltaRate : -m_deltaRot * deltaRate;
		}

		// Lerping from the current position, not the start, eases the motion toward the target. At
		// a ratio of 1 the cursor reaches the target and is fully transparent.
		m_thisTrans.localPosition = Vector3.Lerp(m_thisTrans.localPosition, m_dropOutPosition, ratio);
		m_thisTrans.localEulerAngles += m_deltaRot;
		SetAlpha(1.0f - ratio);
	}
}
