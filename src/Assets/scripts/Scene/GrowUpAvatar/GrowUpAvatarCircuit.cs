/*
 * Groups the wiring lines of one circuit on the GrowUpAvatar screen so they can be switched
 * together. At Awake it walks its own hierarchy, adds a GrowUpAvatarLine component to every object
 * named exactly LINE, and keeps those components in a list. SetActive then passes its flag to each
 * of them. Initialize only records which circuit this is.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GrowUpAvatar画面の配線用クラス
/// ボタンの内側が接続済みになるライン
/// </summary>
public class GrowUpAvatarCircuit : MonoBehaviour
{
    //cont
    private static readonly string NAME_LINE = "LINE";

    //data
    //何番目の配線か
    private int m_id = -1;

    //child
    private List<GrowUpAvatarLine> m_lineList;

    //----------------------------------------------------------
    // acc
    //----------------------------------------------------------
    public int Id
    {
        // Stays -1 until Initialize is called.
        get
        {
            return m_id;
        }
    }
    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    void Awake()
    {
        RegisterObjects();
    }

    //----------------------------------------------------------
    // my function
    //----------------------------------------------------------
    /// <summary>
    /// オブジェクトを登録する
    /// </summary>
    private void RegisterObjects()
    {
        if (m_lineList == null)
        {
            m_lineList = InitializeAndGetLineListInChildren(gameObject);
        }
    }

    /// <summary>
    /// オブジェクトの子供の中からラインのリストを取得する
    /// それと同時にコンポーネントの設定もする
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    static private List<GrowUpAvatarLine> InitializeAndGetLineListInChildren(GameObject obj)
    {
        List<GrowUpAvatarLine> lineList = new List<GrowUpAvatarLine>();

        //リストに子を入れていく
        Transform[] trans = obj.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren includes this object itself and, with this overload, skips
        // inactive children, so a LINE object that is inactive at Awake gets no component and is
        // never switched.
        foreach (Transform t in trans)
        {
            GameObject targetObject = t.gameObject;

            // The match is on the exact name at any depth, so nested LINE objects are collected
            // too.
            if (targetObject.name != NAME_LINE)
            {
                continue;
            }

            //リストに格納
            lineList.Add(targetObject.AddComponent<GrowUpAvatarLine>());
        }

        return lineList;
    }

    /// <summary>
    /// idを設定する
    /// </summary>
    /// <param name="id"></param>
    public void Initialize(int id)
    {
        m_id = id;
    }

    /// <summary>
    /// ラインがアクティブ状態にするか
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActive(bool isActive)
    {
        // Requires Awake to have built the list; with no LINE children the call does nothing.
        m_lineList.ForEach(line =>
            {
                line.SetActive(isActive);
            });
    }
}
