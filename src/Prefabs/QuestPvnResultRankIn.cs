/*
 * Shows a top-three rank-in banner. Open shows only the object matching the rank and fades the
 * backing sprite in, and the fade's completion plays the rank animation and jingle. Update starts
 * the close once that animation stops, and the closing fade invokes the callback once and destroys
 * the object.
 */
using UnityEngine;

public class PvnResultRankIn : MonoBehaviour
{
	public delegate void OnCloseComplete();
	[SerializeField] GameObject obj_rank_1;
	[SerializeField] GameObject obj_rank_2;
	[SerializeField] GameObject obj_rank_3;
	[SerializeField] GameObject obj_rank;
	[SerializeField] exSprite sprite_collider;
	[SerializeField] Animation anim_rank;
	private OnCloseComplete onCloseComplete = null;
	private enum STATE
	{
		OPEN, EXEC, CLOSE, EXIT
	}
	private STATE state;
	/// <summary>
	/// Seconds for each fade, during which the sprite alpha moves between 0 and 0.75.
	/// </summary>
	private float fade_time = 0.25f;
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch( state )
		{
		case STATE.EXEC:
			// Polled only in EXEC, and Close leaves EXEC, so the close starts once, right after
			// the animation finishes.
			if( !anim_rank.isPlaying )
			{
				Close();
			}
			break;
		}
	}
	public void Open( int _rank, OnCloseComplete _handle = null )
	{
		state				= STATE.OPEN;
		onCloseComplete		= _handle;

		//	ランキングとその他を非表示
		anim_rank.playAutomatically	= false;
		anim_rank.Stop();
		//	ランキング
		obj_rank_1.SetActive( _rank == 1 );
		obj_rank_2.SetActive( _rank == 2 );
		obj_rank_3.SetActive( _rank == 3 );
		//	ランキング
		obj_rank.SetActive( false );

		//	開演出
		iTween.ValueTo( gameObject, iTween.Hash(
		                                        "from", 0,
		                                        "to", 1,
		                                        "time", fade_time,
		                                        "onupdate", "OnColliderUpdate",
		                                        "oncomplete", "OnColliderOpenComplete" ) );
	}
	//	開終わり
	private void OnColliderOpenComplete()
	{
		state		= STATE.EXEC;
		obj_rank.SetActive( true );
		anim_rank.Play();
		//	サウンド
		SoundManager.GetInstance().PlayJingle( SoundManager.JINGLE.LevelUp );
	}
	public void Close()
	{
		state		= STATE.CLOSE;

		//	閉演出
		iTween.ValueTo( gameObject, iTween.Hash(
		                                        "from", 1,
		                                        "to", 0,
		                                        "time", fade_time,
		                                        "onupdate", "OnColliderUpdate",
		                                        "oncomplete", "OnColliderCloseComplete" ) );
	}
	//	閉終わり
	private void OnColliderCloseComplete()
	{
		state		= STATE.EXIT;
		
		if( onCloseComplete != null ) 
		{
			onCloseComplete();
			// Cleared after the call so it cannot run twice.
			onCloseComplete = null;
		}
		//	終わり
		Destroy( gameObject );
	}
	//	コライダーを更新
	private void OnColliderUpdate( float param )
	{
		Color color	= sprite_collider.color;
		color.a		= 0.75f * param;
		sprite_collider.color	= color;
	}
}
