/*
 * Loads a model asset through ResourceManager, instantiates it, moves it onto the 3DUI layer and
 * plays the animation on its child named CAMERA. The outcome goes to a callback as
 * RESULT_SUCCEEDED or RESULT_FAILED. RequestInitialize queues the load, OnCompleteDownloadAsset
 * receives it and calls InstantiateModel, and DeleteThis disposes the resource holder, destroys
 * the model and then this object.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ポータル＆リザルト画面表示を担当するマップ管理List
/// </summary>
public class VoteMapManager : CustomBehaviour
{
    public const int RESULT_FAILED = -1;
    public const int RESULT_SUCCEEDED = 0;

    /// <summary>
    /// Prefixed to the model name to build both the load key and the lookup key in the result
    /// dictionary, so the two must match.
    /// </summary>
    private const string FORMAT_KEY_MODEL = "voevm_";

    private string m_modelAssetName = string.Empty;
    private Animation m_cameraAnim;

    private Action<int> m_onCompleteInitialize;

    private ResourceHolder m_resourceHolderMap = null;

    private GameObject m_modelObject = null;

    public void DeleteThis()
    {
        if (m_resourceHolderMap != null)
        {
            m_resourceHolderMap.Dispose();
            m_resourceHolderMap = null;
        }

        if (m_modelObject != null)
        {
            UnityEngine.Object.Destroy(m_modelObject);
            m_modelObject = null;
        }

        Destroy(gameObject);
    }

    public void RequestInitialize(string modelAssetName, int modelAssetVersionID, Action<int> onCompleteInitialize)
    {
        m_modelAssetName = modelAssetName;
        m_onCompleteInitialize = onCompleteInitialize;

        // An empty name, a version of 0 or less, or a null callback fails at once; the failure is
        // reported only when a callback exists.
        if (string.IsNullOrEmpty(modelAssetName) || modelAssetVersionID <= 0 || onCompleteInitialize == null)
        {
            if (onCompleteInitialize != null)
            {
                onCompleteInitialize(RESULT_FAILED);
            }
            return;
        }

        try
        {
            // An exception while queuing the load is reported as a failure instead of being
            // thrown.
            string keyMap = FORMAT_KEY_MODEL + modelAssetName;

            List<LoadCommand> listCommand = new List<LoadCommand>();
            listCommand.Add(new LoadCommand(keyMap, modelAssetVersionID, string.Empty));

            ResourceManager rm = EL_Singleton<ResourceManager>.GetInstance();
            rm.Load(listCommand, OnCompleteDownloadAsset, null);
        }
        catch (Exception e)
        {
            if (onCompleteInitialize != null)
            {
                onCompleteInitialize(RESULT_FAILED);
            }
        }
    }

    private void OnCompleteDownloadAsset(Dictionary<string, ResourceHolder> loadedResourceList)
    {
        // Rebuilt from the stored name so it matches the key used when queuing.
        string keyMap = FORMAT_KEY_MODEL + m_modelAssetName;


        try
        {
            // These throws send failures into the catch. A throw from the success callback also
            // lands there and causes a second call with RESULT_FAILED.
            if (loadedResourceList == null || loadedResourceList.Count <= 0)
            {
                throw new Exception("Failed to download VoteMap data!!");
            }

            if (!loadedResourceList.ContainsKey(keyMap))
            {
                throw new Exception("invalid data " + keyMap);
            }

            m_resourceHolderMap = loadedResourceList[keyMap];
            InstantiateModel(m_resourceHolderMap.Resource);

            if (m_onCompleteInitialize != null)
            {
                m_onCompleteInitialize(RESULT_SUCCEEDED);
            }
        }
        catch (Exception e)
        {

            if (m_onCompleteInitialize != null)
            {
                m_onCompleteInitialize(RESULT_FAILED);
            }
        }
    }

    private void InstantiateModel(UnityEngine.Object prefabObject)
    {
        m_modelObject = (GameObject)UnityEngine.Object.Instantiate(prefabObject);
        var go = m_modelObject;
        // Drops the "(Clone)" suffix Unity appends, so the instance keeps the prefab's name.
        go.name = go.name.Replace("(Clone)", string.Empty);

        PrepareHierarchy(go);
    }

    private void PrepareHierarchy(GameObject rootObject)
    {
        // The result includes the root itself. The default overload skips inactive children, so
        // those keep their current layer.
        Transform[] childTrans = rootObject.GetComponentsInChildren<Transform>();

        if (childTrans == null)
        {
            return;
        }

        int layer = LayerMask.NameToLayer("3DUI");
        for (int idx = 0; idx < childTrans.Length; idx++)
        {
            // アニメーションで切り替える場合があるので再帰的にセットします。
            childTrans[idx].gameObject.layer = layer;

            switch (childTrans[idx].name)
            {
                // Each child named CAMERA has its Animation played; m_cameraAnim keeps the last
                // one found.
                case "CAMERA":
                    GameObject obj = childTrans[idx].gameObject;
                    m_cameraAnim = obj.GetComponent<Animation>();
                    PlayCameraAnimation();
                    break;
                default:
                    break;
            }

        }
    }

    private void PlayCameraAnimation()
    {
        if (m_cameraAnim != null)
        {
            m_cameraAnim.Play();
        }
    }
}
