/*
 * Downloads into the image cache every path in a list that is not cached yet, one request at a
 * time, shows progress with a DataLoading object, and reports the outcome through a one-shot
 * callback. LoadData filters the list and either calls back at once with ALREADY_LOAD or spawns
 * the progress object and starts LoadListData. Each successful completion in OnComplete drops the
 * head of the queue, advances the counter and calls LoadListData again, which requests the next
 * path or, when the queue is empty, calls back with RESULT_OK and closes the progress object. A
 * failed request opens a retryable error dialog that either requests the same path again or
 * switches to the fatal scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RaidPreLoad : MonoBehaviour {

    public enum Result
    {
        /// <summary>
        /// Passed to the callback when every requested path is already cached, so no download and
        /// no progress object happen.
        /// </summary>
        ALREADY_LOAD = -1,
    }

    private int m_loadCount;
    private List<string> m_loadList = new List<string>();
    private DataLoading m_loadingObj;
    /// <summary>
    /// Cleared after each invocation so it fires at most once per LoadData call.
    /// </summary>
    private Action<int> m_onComplete;

    public void LoadData(List<string> _list, Action<int> _onComplete)
    {
        m_onComplete = _onComplete;
        // The queue is reused between calls, so it is emptied before being refilled.
        m_loadList.Clear();

        foreach (string _path in _list)
        {
            // 取得ずみか
            if (!ImageCache.checkImageExists(_path))
            {
                m_loadList.Add(_path);
            }
        }

        // Example: three paths that are all cached leave the queue empty, so the callback gets -1
        // right away and nothing is instantiated.
        if (m_loadList.Count <= 0)
        {
            if (m_onComplete != null)
            {
                m_onComplete(((int)Result.ALREADY_LOAD));
                m_onComplete = null;
            }
            return;
        }

        m_loadCount = 0;
        m_loadingObj = ((GameObject)Instantiate(Resources.Load("Prefabs/System/DataLoading"))).GetComponent<DataLoading>();
        m_loadingObj.transform.parent = this.transform;
        m_loadingObj.transform.localPosition = Vector3.zero;
        m_loadingObj.transform.localScale = Vector3.one;
        // The progress object is told the total up front, and UpdateCount later reports how many
        // are done.
        m_loadingObj.Initialize(m_loadList.Count);
        LoadListData();
    }

    private void LoadListData()
    {
        if (m_loadList.Count > 0)
        {
            // Only the head of the queue is requested; the next request is made from OnComplete,
            // so downloads never overlap.
            string [] _path = {m_loadList[0]};
            NetworkRequestManager.GetInstance().requestCacheImagesByPath(_path, OnComplete, 3);
        }
        else
        {
            if (m_onComplete != null)
            {
                m_onComplete(AbstractNetworkAction.RESULT_OK);
                m_onComplete = null;
            }
            if (m_loadingObj != null)
            {
                m_loadingObj.Close();
                m_loadingObj = null;
            }
        }
    }

    private void OnComplete(int result)
    {
        // On failure the path stays at the head of the queue, so Retry requests that same path
        // again.
        if (result < 0)
        {
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, result, (int _ret) => {
                if (_ret == DialogManager.RETRY)
                {
                    this.LoadListData();
                }
                else
                {
                    GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
            });
        }
        else
        {
            // Example: with three queued paths, the second success leaves one path queued and sets
            // the count to 2.
            m_loadList.RemoveAt(0);
            m_loadCount++;
            m_loadingObj.UpdateCount(m_loadCount);
            this.LoadListData();
        }
    }
}
