using UnityEngine;

/// <summary>
/// EVEモデルの表示
/// </summary>
public class EVEModelCtrl : MonoBehaviour {
    GameObject m_Model;

    public void SetModel( ResourceHolder holder ) {
        if ( m_Model != null ) {
            Destroy( m_Model );
            m_Model = null;
        }
        if ( holder == null || holder.Resource == null ) {
            return;
        }
        m_Model = Instantiate( holder.Resource ) as GameObject;
        m_Model.transform.parent = transform;
        m_Model.transform.localPosition = Vector3.zero;
        m_Model.transform.localScale = Vector3.one;
        m_Model.transform.localRotation = Quaternion.identity;
    }
}
