/*
 * Shows a login-bonus day count as one sprite frame, clamped to 0–9, and moves it by setting its
 * viewport position component from a Vector2.
 */
using UnityEngine;

public class LoginBonusDays : MonoBehaviour
{
	[SerializeField]
	private exSpriteAnimation animation_count = null;

	exViewportPosition viewportPosition;

	private void Awake()
	{
		viewportPosition = gameObject.GetComponent<exViewportPosition>();
	}

	public void Open(int count)
	{
		count = Mathf.Clamp(count, 0, 9);
		animation_count.SetFrame("dailyBonusDays", count);
	}

	public void UpdatePosition(Vector2 _position)
	{
		viewportPosition.x = _position.x;
		viewportPosition.y = _position.y;
	}
}
