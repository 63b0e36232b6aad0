/*
 * Finds the highest and lowest depth among the given cameras and passes the base class's
 * Initialize a range widened by DEPTH_MERGIN on each side, so the capture covers exactly that band
 * of cameras.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cameraのキャプチャクラス
/// </summary>
public class CameraCaptureRenderTexture : ScreenCaptureRenderTexture
{
    //クリアレイヤーのdepth差
    private const float DEPTH_MERGIN = 0.1f;
    
    /// <summary>
    /// 初期化
    /// 指定したカメラ群の描画結果をキャプチャする
    /// 最大depth,最小depthに自動的に設定し、マップ上のエフェクトカメラが描画されないようにする。
    /// </summary>
    /// <param name="targetCameras">対象のカメラ群</param>
    public override void Initialize( List<Camera> targetCameras )
    {
        // A null or empty list leaves both bounds at 0, giving a range of 0.1 down to -0.1; camera
        // depths 1, -2 and 3 give 3.1 down to -2.1.
        float maxDepth = 0;
        float minDepth = 0;
        if( targetCameras != null )
        {
            for( int i = 0, length = targetCameras.Count; i < length; ++i )
            {
                float currentDepth = targetCameras[i].depth;
                if( i == 0 )
                {
                    maxDepth = minDepth = currentDepth;
                }else if( maxDepth < currentDepth )
                {
                    maxDepth = currentDepth;
                }else if( minDepth > currentDepth )
                {
                    minDepth = currentDepth;
                }
            }
        }
        Initialize(targetCameras, maxDepth + DEPTH_MERGIN, minDepth - DEPTH_MERGIN);
    }
}
