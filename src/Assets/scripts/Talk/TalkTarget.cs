using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 会話の立ち位置 ( 左・中央・右 ) 1つ分.
/// レイヤー ( 奥・中・手前 ) 毎に、登場アニメーション用のオブジェクトとキャラクター画像を持つ.
/// </summary>
public class TalkTarget : MonoBehaviour
{
    /// <summary>立ち位置 ( 複数指定可 )</summary>
    [Flags]
    public enum TARGET
    {
        NONE = 0,
        L = 1 << 0,
        C = 1 << 1,
        R = 1 << 2,
    }

    /// <summary>レイヤー ( 複数指定可 )</summary>
    [Flags]
    public enum Layer
    {
        NONE = 0,
        BACK = 1 << 0,
        CENTER = 1 << 1,
        FRONT = 1 << 2,
    }

    public const Layer ALL_LAYER_MASK = Layer.BACK | Layer.CENTER | Layer.FRONT;

    /// <summary>スクリプトでの指定 ( 例 : "L", "LR", "C_FRONT" )</summary>
    private const char LAYER_SEPARATOR = '_';
    private const string LAYER_ALL = "ALL";

    /// <summary>フォーカスが外れている時の色</summary>
    private static readonly Color UNFOCUS_COLOR = new Color(0.5f, 0.5f, 0.5f, 1.0f);

    /// <summary>Layer 順 ( BACK, CENTER, FRONT ) の登場アニメーション用オブジェクト</summary>
    [SerializeField]
    private GameObject[] m_adjustObjects = new GameObject[0];

    /// <summary>Layer 順 ( BACK, CENTER, FRONT ) のキャラクター画像</summary>
    [SerializeField]
    private GameObject[] m_charaObjects = new GameObject[0];

    private Vector3[] m_defaultPositions;
    private Quaternion[] m_defaultRotations;
    private Vector3[] m_defaultScales;

    /// <summary>ダウンロード画像毎に保存した位置・回転・大きさ ( レイヤー番号 → 画像番号 → 値 )</summary>
    private Dictionary<int, Dictionary<int, Vector3>> m_savedPositions = new Dictionary<int, Dictionary<int, Vector3>>();
    private Dictionary<int, Dictionary<int, Quaternion>> m_savedRotations = new Dictionary<int, Dictionary<int, Quaternion>>();
    private Dictionary<int, Dictionary<int, Vector3>> m_savedScales = new Dictionary<int, Dictionary<int, Vector3>>();

    #region Parse
    /// <summary>"LC_FRONT" の立ち位置部分を解析する</summary>
    public static TARGET ParseTarget(string str)
    {
        TARGET target = TARGET.NONE;
        if (string.IsNullOrEmpty(str))
        {
            return target;
        }

        string targetStr = str.Trim().Split(LAYER_SEPARATOR)[0];
        foreach (char c in targetStr)
        {
            switch (c)
            {
                case 'L': target |= TARGET.L; break;
                case 'C': target |= TARGET.C; break;
                case 'R': target |= TARGET.R; break;
            }
        }
        return target;
    }

    /// <summary>"LC_FRONT" のレイヤー部分を解析する ( 省略時は CENTER )</summary>
    public static Layer ParseLayer(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return Layer.CENTER;
        }

        string[] items = str.Trim().Split(LAYER_SEPARATOR);
        if (items.Length < 2)
        {
            return Layer.CENTER;
        }

        switch (items[1])
        {
            case "BACK": return Layer.BACK;
            case "FRONT": return Layer.FRONT;
            case LAYER_ALL: return ALL_LAYER_MASK;
        }
        return Layer.CENTER;
    }

    /// <summary>複数指定の立ち位置を1つずつに分ける</summary>
    public static TARGET[] AnalyzeTarget(TARGET target)
    {
        List<TARGET> list = new List<TARGET>();
        foreach (TARGET t in new TARGET[] { TARGET.L, TARGET.C, TARGET.R })
        {
            if ((target & t) != 0)
            {
                list.Add(t);
            }
        }
        return list.ToArray();
    }
    #endregion

    /// <summary>
    /// 会話開始時の状態にする
    /// </summary>
    public void Initialize()
    {
        if (m_defaultPositions == null)
        {
            m_defaultPositions = new Vector3[m_charaObjects.Length];
            m_defaultRotations = new Quaternion[m_charaObjects.Length];
            m_defaultScales = new Vector3[m_charaObjects.Length];
            for (int i = 0; i < m_charaObjects.Length; ++i)
            {
                Transform tf = m_charaObjects[i].transform;
                m_defaultPositions[i] = tf.localPosition;
                m_defaultRotations[i] = tf.localRotation;
                m_defaultScales[i] = tf.localScale;
            }
        }

        gameObject.SetActive(true);
        for (int i = 0; i < m_charaObjects.Length; ++i)
        {
            ResetTransform(i);
            m_charaObjects[i].SetActive(false);
        }

        m_savedPositions.Clear();
        m_savedRotations.Clear();
        m_savedScales.Clear();

        SetCharaStatus(TalkCharaStatus.DISPLAYSTATUS.NONE);
        SetFocusColor(true);
    }

    /// <summary>登場アニメーション用のオブジェクト</summary>
    public GameObject[] GetObjects(Layer layer)
    {
        return GetLayerObjects(m_adjustObjects, layer);
    }

    /// <summary>キャラクター画像のオブジェクト</summary>
    public GameObject[] GetCharaObjects(Layer layer)
    {
        return GetLayerObjects(m_charaObjects, layer);
    }

    public void SetActiveCharaObject(Layer layer, bool isActive)
    {
        foreach (GameObject obj in GetCharaObjects(layer))
        {
            obj.SetActive(isActive);
        }
    }

    public void SetTexture(Texture texture, Layer layer)
    {
        foreach (GameObject obj in GetCharaObjects(layer))
        {
            Renderer charaRenderer = obj.GetComponent<Renderer>();
            if (charaRenderer != null)
            {
                charaRenderer.material.mainTexture = texture;
            }
        }
    }

    public void SetScaleDirect(Layer layer, Vector3 scale)
    {
        foreach (GameObject obj in GetCharaObjects(layer))
        {
            obj.transform.localScale = scale;
        }
    }

    /// <summary>
    /// 表示する画像に合わせて位置・回転・大きさを設定する ( ダウンロード画像は保存した値、なければ初期値 )
    /// </summary>
    public void SetCharacterTransform(Layer layer, int imgIndex, bool isRemote)
    {
        for (int i = 0; i < m_charaObjects.Length; ++i)
        {
            if ((layer & (Layer)(1 << i)) == 0)
            {
                continue;
            }

            ResetTransform(i);
            if (!isRemote)
            {
                continue;
            }

            Transform tf = m_charaObjects[i].transform;
            Vector3 position;
            if (TryGetSaved(m_savedPositions, i, imgIndex, out position))
            {
                tf.localPosition = position;
            }
            Quaternion rotation;
            if (TryGetSaved(m_savedRotations, i, imgIndex, out rotation))
            {
                tf.localRotation = rotation;
            }
            Vector3 scale;
            if (TryGetSaved(m_savedScales, i, imgIndex, out scale))
            {
                tf.localScale = scale;
            }
        }
    }

    public void SaveImageAndLayerPosition(Layer layer, int imgIndex, Vector3 position)
    {
        Save(m_savedPositions, layer, imgIndex, position);
    }

    public void SaveImageAndLayerRotation(Layer layer, int imgIndex, Quaternion rotation)
    {
        Save(m_savedRotations, layer, imgIndex, rotation);
    }

    public void SaveImageAndLayerScale(Layer layer, int imgIndex, Vector3 scale)
    {
        Save(m_savedScales, layer, imgIndex, scale);
    }

    public void RemoveImageAndLayerPosition(int imgIndex)
    {
        Remove(m_savedPositions, imgIndex);
    }

    public void RemoveImageAndLayerScale(int imgIndex)
    {
        Remove(m_savedScales, imgIndex);
    }

    /// <summary>話していないキャラクターは暗くする</summary>
    public void SetFocusColor(bool isEnable)
    {
        foreach (GameObject obj in m_charaObjects)
        {
            Renderer charaRenderer = obj.GetComponent<Renderer>();
            if (charaRenderer == null)
            {
                continue;
            }
            Color color = isEnable ? Color.white : UNFOCUS_COLOR;
            color.a = charaRenderer.material.color.a;
            charaRenderer.material.color = color;
        }
    }

    public void SetCharaStatus(TalkCharaStatus.DISPLAYSTATUS status)
    {
        TalkCharaStatus charaStatus = GetComponent<TalkCharaStatus>();
        if (charaStatus != null)
        {
            charaStatus.displayStatus = status;
        }
    }

    private GameObject[] GetLayerObjects(GameObject[] objects, Layer layer)
    {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < objects.Length; ++i)
        {
            if ((layer & (Layer)(1 << i)) != 0 && objects[i] != null)
            {
                list.Add(objects[i]);
            }
        }
        return list.ToArray();
    }

    private void ResetTransform(int index)
    {
        Transform tf = m_charaObjects[index].transform;
        tf.localPosition = m_defaultPositions[index];
        tf.localRotation = m_defaultRotations[index];
        tf.localScale = m_defaultScales[index];
    }

    private static void Save<T>(Dictionary<int, Dictionary<int, T>> saved, Layer layer, int imgIndex, T value)
    {
        for (int i = 0; i < 3; ++i)
        {
            if ((layer & (Layer)(1 << i)) == 0)
            {
                continue;
            }
            if (!saved.ContainsKey(i))
            {
                saved.Add(i, new Dictionary<int, T>());
            }
            saved[i][imgIndex] = value;
        }
    }

    private static bool TryGetSaved<T>(Dictionary<int, Dictionary<int, T>> saved, int layerIndex, int imgIndex, out T value)
    {
        value = default(T);
        return saved.ContainsKey(layerIndex) && saved[layerIndex].TryGetValue(imgIndex, out value);
    }

    private static void Remove<T>(Dictionary<int, Dictionary<int, T>> saved, int imgIndex)
    {
        foreach (Dictionary<int, T> dic in saved.Values)
        {
            dic.Remove(imgIndex);
        }
    }
}
