using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 画面のキャプチャクラス
/// 対象カメラ群の描画結果を depth 順にレンダーテクスチャへ描く
/// </summary>
public class ScreenCaptureRenderTexture : MonoBehaviour
{
    private List<Camera> m_targetCameras = new List<Camera>();
    private float m_maxDepth = float.MaxValue;
    private float m_minDepth = float.MinValue;
    private RenderTexture m_renderTexture;
    private bool m_isCaptureEveryFrame = false;

    /// <summary>
    /// 初期化
    /// 指定したカメラ群の描画結果をキャプチャする
    /// </summary>
    /// <param name="targetCameras">対象のカメラ群</param>
    public virtual void Initialize( List<Camera> targetCameras )
    {
        Initialize( targetCameras, float.MaxValue, float.MinValue );
    }

    /// <summary>
    /// 初期化
    /// 対象カメラ群のうち depth が minDepth ～ maxDepth のものをキャプチャする
    /// </summary>
    public void Initialize( List<Camera> targetCameras, float maxDepth, float minDepth )
    {
        m_targetCameras.Clear();
        if( targetCameras != null )
        {
            m_targetCameras.AddRange( targetCameras );
        }
        m_targetCameras.Sort( ( a, b ) => a.depth.CompareTo( b.depth ) );
        m_maxDepth = maxDepth;
        m_minDepth = minDepth;
    }

    /// <summary>
    /// キャプチャしたテクスチャを返す ( isOnce が false なら毎フレーム描き直す )
    /// </summary>
    public RenderTexture Capture( bool isOnce )
    {
        if( m_renderTexture == null )
        {
            m_renderTexture = new RenderTexture( Screen.width, Screen.height, 24 );
        }
        m_isCaptureEveryFrame = !isOnce;
        Render();
        return m_renderTexture;
    }

    private void LateUpdate()
    {
        if( m_isCaptureEveryFrame )
        {
            Render();
        }
    }

    private void Render()
    {
        for( int i = 0, length = m_targetCameras.Count; i < length; ++i )
        {
            Camera target = m_targetCameras[i];
            if( target == null || target.depth > m_maxDepth || target.depth < m_minDepth )
            {
                continue;
            }

            RenderTexture orgTexture = target.targetTexture;
            target.targetTexture = m_renderTexture;
            target.Render();
            target.targetTexture = orgTexture;
        }
    }

    private void OnDestroy()
    {
        if( m_renderTexture != null )
        {
            m_renderTexture.Release();
            m_renderTexture = null;
        }
    }
}
