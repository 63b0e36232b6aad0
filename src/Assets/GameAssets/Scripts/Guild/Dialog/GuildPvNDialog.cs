/*
 * Animates a dialog window open and closed by tweening its vertical local scale with iTween over
 * 0.2 seconds, then runs a caller-supplied callback. Open and Close store the callback in one
 * shared field, so a later call replaces a callback whose tween has not finished yet. Start opens
 * the window with no callback.
 */
using UnityEngine;

public class GuildPvNDialog : MonoBehaviour
{
	[SerializeField]
	private GameObject obj_window;

	private OnCompleteDelegate onCompleteDelegate;
	public delegate void OnCompleteDelegate();
	// Use this for initialization
	void Start()
	{
		Open(null);
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void Open(OnCompleteDelegate handle)
	{
		onCompleteDelegate = handle;
		obj_window.transform.localScale = new Vector3(1.0f, 0, 1);
		iTween.ScaleTo(obj_window, iTween.Hash("y", 1, "islocal", true, "time", 0.2f, "oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject));
	}

	void OnOpenComplete()
	{
		if (onCompleteDelegate != null)
		{
			onCompleteDelegate();
		}
	}

	public void Close(OnCompleteDelegate handle)
	{
		onCompleteDelegate = handle;
		obj_window.transform.localScale = new Vector3(1.0f, 1, 1);
		iTween.ScaleTo(obj_window, iTween.Hash("y", 0, "islocal", true, "time", 0.2f, "oncomplete", "OnCloseComplete", "oncompletetarget", this.gameObject));

	}

	void OnCloseComplete()
	{
		if (onCompleteDelegate != null)
		{
			onCompleteDelegate();
		}
	}


}
