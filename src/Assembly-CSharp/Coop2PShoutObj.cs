/*
 * Shows one text shout balloon. Initialize positions it by member number, sets the balloon sprite
 * and text from Coop2PShoutData by type, and starts a timer that closes it after CloseTime
 * seconds. Close plays the close animation, waits for it to finish, then runs the owner's callback
 * or destroys the object itself.
 */
using System;
using System.Collections;

using UnityEngine;

public class Coop2PShoutObj : MonoBehaviour
{
	[SerializeField]
	private GameObject m_animObj;

	[SerializeField]
	private exSprite m_balloon;

	[SerializeField]
	private exSpriteFont m_shoutText;

	private int m_no;

	private bool m_isClosing;

	private Action m_onClose;

	private readonly Color BaseColor = new Color(0.0588235296f, 0.03529412f, 0.0117647061f);

	private readonly float CloseTime = 2f;

	public void Initialize(int no, int _type, Transform locator, Vector3 _offset, Action _onClose)
	{
		this.m_no = no;
		this.m_onClose = _onClose;
		float z;
		Vector3 localPosition = base.gameObject.transform.localPosition;
		z = localPosition.z;
		base.gameObject.transform.parent = locator;
		// Members are spaced along _offset: member 1 sits at the locator and member 3 at twice
		// _offset. The z read before reparenting is then restored on the next line.
		base.gameObject.transform.localPosition = _offset * (float)(no - 1);
		base.gameObject.transform.localPosition = new Vector3(base.gameObject.transform.localPosition.x, base.gameObject.transform.localPosition.y, z);
		base.gameObject.transform.localScale = Vector3.one;
		this.m_balloon.SetSprite(this.m_balloon.atlas, this.m_balloon.atlas.GetIndexByName(Coop2PShoutData.ShoutBalloon[_type]), false);
		this.SetText(Coop2PShoutData.ShoutText[_type]);
		this.OnOpen();
	}

	public void Close()
	{
		// This guard stops a timer-driven close after an earlier Close call from restarting the
		// animation or the coroutine.
		if (this.m_isClosing)
		{
			return;
		}
		this.m_isClosing = true;
		this.m_animObj.animation.Play("RaidCloseShout");
		base.StartCoroutine("CloseBalloon");
	}

	private void Update()
	{
	}

	public void SetText(string _text)
	{
		this.SetText(_text, this.BaseColor);
	}

	public void SetText(string _text, Color _col)
	{
		this.m_shoutText.text = _text;
		this.m_shoutText.topColor = _col;
		this.m_shoutText.botColor = _col;
		this.m_shoutText.Commit();
	}

	public int GetNo()
	{
		return this.m_no;
	}

	private IEnumerator CloseTimer()
	{
		yield return new WaitForSeconds(this.CloseTime);
		this.Close();
		yield break;
	}

	private IEnumerator CloseBalloon()
	{
		// Checks at the end of each frame until the close animation stops playing.
		while (this.m_animObj.animation.IsPlaying("RaidCloseShout"))
		{
			yield return new WaitForEndOfFrame();
		}
		this.OnClose();
		yield break;
	}

	private void OnOpen()
	{
		base.StartCoroutine("CloseTimer");
	}

	private void OnClose()
	{
		if (this.m_onClose != null)
		{
			this.m_onClose();
		}
		else
		{
			// Without an owner callback, the object destroys itself.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
