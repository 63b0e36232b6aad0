using UnityEngine;
using System.Collections;

public class ThunderFunc : MonoBehaviour {
    // 雷鳴ってるかどうか
    private bool isThunder = false;
    // SEならしてるかどうか
    private bool isPlaySEWait = false;
    // 雷が鳴らないときの時間
    private float spaceTime = 0;

    // Use this for initialization
    void Start () {
        spaceTime = UnityEngine.Random.Range(2, 15);	// ランダムな値を取得
    }
	
	// Update is called once per frame
	void Update () {
        if(QuestManager.GetInstance() == null)
            return;

        // iTweenの再生
        if(isThunder == false && isPlaySEWait == false) {
            if(spaceTime <= 0) {
                float time = UnityEngine.Random.Range(0.3f, 0.8f);
                GameManager.GetInstance().addBGColor = Color.white;
                iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0.0f,
                        "to", 1.0f,
                        "time", time,
                        "easetype", iTween.EaseType.easeOutBack,
                        "onupdate", "ThrowColor",
                        "oncomplete", "ThunderEnd")
                    );
                spaceTime = 0.0f; // 経過時間をリセット
                isThunder = true; // 再生中はもう再生不能

                // SEならす
                if(time > 0.6f) {
                    StartCoroutine("PlaySE", (1f - time) * 3f);
                    isPlaySEWait = true;
                }
            }
            else
                spaceTime -= Time.deltaTime;
        }
	}
    // アニメーションに合わせて値更新
    void ThrowColor(float value_){
        if(QuestManager.GetInstance() == null)
            return;
        GameManager.GetInstance().addBGColor = Color.Lerp(Color.white, GameManager.GetInstance().defaultAddBGColor, value_);
    }

    void ThunderEnd() {
        isThunder = false;	// もう一度再生可能
        spaceTime = UnityEngine.Random.Range(2f, 15f);	// 新たにランダムな値を取得
        GameManager.GetInstance().addBGColor = GameManager.GetInstance().defaultAddBGColor;    // もとに戻す
    }

    IEnumerator PlaySE(float time) {
        yield return new WaitForSeconds(time);
        SoundManager.GetInstance().PitchChangePlay(SoundManager.SE.BG_Thunder);
        isPlaySEWait = false;
    }
}
