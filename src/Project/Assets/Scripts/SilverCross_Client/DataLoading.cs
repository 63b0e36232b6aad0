/*
 * Shows loading progress as count over the maximum given to Initialize, for example 3/12.
 */
using UnityEngine;

public class DataLoading : MonoBehaviour {
	[SerializeField]
	private SysFontText m_loadingCount;

    int m_max;

    public void Initialize(int max) {
        m_max = max;
        UpdateCount(0);
    }
    public void UpdateCount(int cnt) {
        m_loadingCount.Text = cnt + "/" + m_max;
    }

    public void Close() {
		Destroy (gameObject);
	}
}
