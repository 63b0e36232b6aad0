using UnityEngine;

/// <summary>
/// ループモーション
/// </summary>
public class GuideLoopMotion : MonoBehaviour
{
	//キャラ初期位置格納変数
	private Vector3 StartPosition;
	//移動距離格納
	private float MOVE_VAL_Y = 20.0f;

	// Use this for initialization
	void Start ()
	{
		//キャラ初期位置格納
		StartPosition = this.gameObject.transform.position;
		//tween動作
		LoopMotionTween(StartPosition.y - MOVE_VAL_Y ,StartPosition.x );
	}

	// Update is called once per frame
	void Update ()
	{
	}
	
	//-----------------------------------------
	//上下ループ用処理
	//-----------------------------------------
	void LoopMotionTween( float in_y = 0.0f ,float in_x = 0.0f )
	{
		iTween.MoveTo( this.gameObject,
		              iTween.Hash(
			"y",in_y,
			"x",in_x,
			"time",0.3f,
			"easeType",iTween.EaseType.linear,
			"oncomplete","LoopMotionTween_CompleteHandler",
			"oncompletetarget",this.gameObject
			)
			);
	}
	
	void LoopMotionTween_CompleteHandler()
	{
		//初期位置に戻す
		this.gameObject.transform.position = StartPosition;
		//ループ
		LoopMotionTween(StartPosition.y - MOVE_VAL_Y ,StartPosition.x );
	}
}
