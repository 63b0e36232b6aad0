using UnityEngine;

public class EnemyRecoverFont : MonoBehaviour {

    // Use this for initialization
    void Start () {
        // 上昇させて上限までに消える
        iTween.MoveTo(gameObject, iTween.Hash(
            "y", transform.position.y + 1.0f,
            "time", 0.5f,
            "oncomplete", "OnComplete", "easeType", iTween.EaseType.easeOutBounce));
    }

    // Update is called once per frame
    void Update () {
    
    }

    void OnComplete()
    {
        Destroy(gameObject);
    }
}
