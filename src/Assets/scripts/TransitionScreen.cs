using UnityEngine;

public class TransitionScreen : MonoBehaviour {

    private Material mat;

	// Use this for initialization
	void Start () {
	
        //半透明化するためのマテリアルを取得。
        MeshRenderer mr = GetComponent<MeshRenderer>();
        mat = mr.materials[0];

	}
	
	// Update is called once per frame
	void Update () {
        //ダイアログカメラから情報を取得
        Camera uiCamera = GameManager.GetInstance().UICameraDialog;
        ResizeCamera resizeCamera = uiCamera.GetComponent<ResizeCamera>();
        Vector2 cameraSize = new Vector2(resizeCamera.GetWidth(), resizeCamera.GetHeight());

        //オブジェクトの大きさはバーチャルカメラと同じ大きさに変更
        //これで画面にぴったり重なる
        transform.localScale = new Vector3(cameraSize.x * 1.0008f, cameraSize.y * 0.91f, 1.0f);

        //テクスチャの繰り返しがずれないように大きさを変更しておく
        mat.SetTextureScale("_MainTex", new Vector2(2f / (Screen.width / cameraSize.x), 1f));

        //テクスチャの向きを変更
        mat.SetTextureOffset("_MainTex", new Vector2((2f / (Screen.width / cameraSize.x) - 2f) * -0.25f, 0.0f));
	}
}
