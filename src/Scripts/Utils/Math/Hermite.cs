/*
 * Evaluates a cubic Hermite curve between two points with given tangents, and gathers sprite or
 * mesh components under a GameObject. Hermite takes its four vectors through Set or the
 * constructor and returns a point for a rate in Proc. MeshRendereContainer walks the direct
 * children of a root once, at construction, and wraps each matching component in a
 * ContainerObject. ForEach then passes those wrappers to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エルミート曲線演算
/// </summary>
public class Hermite
{
    /// <summary>
    /// 制御点Ｐ０
    /// </summary>
    Vector3 m_vPoint1 = Vector3.zero;
    /// <summary>
    /// 接線の傾きＰ０-Ｐ１
    /// </summary>
    Vector3 m_vTangent1 = Vector3.zero;
    /// <summary>
    /// 制御点Ｐ３
    /// </summary>
    Vector3 m_vPoint2 = Vector3.zero;
    /// <summary>
    /// 接線の傾きＰ２-Ｐ３
    /// </summary>
    Vector3 m_vTangent2 = Vector3.zero;


    /// <summary>
    /// All four vectors stay at zero, so Proc returns the zero vector until Set is called.
    /// </summary>
    public Hermite()
    {

    }
    public Hermite(Vector3 vPoint1,Vector3 vTangent1, Vector3 vPoint2, Vector3 vTangent2)
    {
        Set(vPoint1, vTangent1, vPoint2, vTangent2);
    }

    public void Set(Vector3 vPoint1, Vector3 vTangent1, Vector3 vPoint2, Vector3 vTangent2)
    {
        m_vPoint1 = vPoint1;
        m_vTangent1 = vTangent1;
        m_vPoint2 = vPoint2;
        m_vTangent2 = vTangent2;
    }

    //全体時間 0.0 - 1.0
    public Vector3 Proc(float fRate)
    {
        // Proc weights the four vectors with the Hermite basis h1 to h4. Rate 0 gives point 1 and
        // rate 1 gives point 2. At 0.5 the weights are 0.5, 0.125, 0.5 and -0.125. Rates outside 0
        // to 1 are not clamped and extend the same cubic.
        float t1 = fRate;
        float t2 = t1 * t1;
        float t3 = t1 * t1 * t1;

        // Hermite
        float h1 = 2.0f * t3 - 3.0f * t2 + 1;
        float h2 = t3 - 2.0f * t2 + t1;
        float h3 = -2.0f * t3 + 3.0f * t2;
        float h4 = t3 - t2;


        // Vector3 is a struct, so this is a copy; each axis is then overwritten by the weighted
        // sum.
        Vector3 vTemp = m_vPoint1;
        vTemp.x = vTemp.x * h1 + m_vTangent1.x * h2 + m_vPoint2.x * h3 + m_vTangent2.x * h4;
        vTemp.y = vTemp.y * h1 + m_vTangent1.y * h2 + m_vPoint2.y * h3 + m_vTangent2.y * h4;
        vTemp.z = vTemp.z * h1 + m_vTangent1.z * h2 + m_vPoint2.z * h3 + m_vTangent2.z * h4;
        return vTemp;
    }
}

/// <summary>
/// Wraps components found on the direct children of root, chosen by TYPE.
/// </summary>
public class MeshRendereContainer
{
    public enum TYPE
    {
        /// <summary>
        /// Values start at 1. MAX matches neither constructor branch, so it yields an empty list.
        /// </summary>
        ExSprite = 1,
        Mesh,

        MAX
    }


    //コンテナオブジェクト
    private List<ContainerObject> m_containerObjectList;

    public MeshRendereContainer(GameObject root, TYPE type)
    {
        if (root == null)
        {
            // A null root returns before the list is created, leaving m_containerObjectList null.
            return;
        }
        m_containerObjectList = new List<ContainerObject>();

        Transform children = root.transform;
        foreach (Transform t in children)
        {


            // For ExSprite, each child adds at most one wrapper, tested in the order exSprite,
            // exSpriteBorder, exSpriteFont; continue stops at the first match.
            if (type == TYPE.ExSprite)
            {
                exSprite exObj = t.GetComponent<exSprite>();
                if (exObj != null)
                {
                    ContainerObject cObj = new ContainerObject(exObj);
                    m_containerObjectList.Add(cObj);
                    continue;
                }


                exSpriteBorder eBorder = t.GetComponent<exSpriteBorder>();
                if (eBorder != null)
                {
                    ContainerObject cObj = new ContainerObject(eBorder);
                    m_containerObjectList.Add(cObj);
                    continue;
                }

                exSpriteFont exFont = t.GetComponent<exSpriteFont>();
                if (exFont != null)
                {
					ContainerObject cObj = new ContainerObject(exFont);
					m_containerObjectList.Add(cObj);
					continue;
                }
            }
            else if(type == TYPE.Mesh)
            {
                // For Mesh, a child with a MeshFilter adds its mesh; children without one are
                // skipped.
                MeshFilter mF = t.GetComponent<MeshFilter>();
                if (mF != null)
                {
                    ContainerObject cObj = new ContainerObject(mF.mesh);
                    m_containerObjectList.Add(cObj);
                }

            }
        }


    }

    public void ForEach(Action<ContainerObject> act)
    {
        foreach (ContainerObject co in m_containerObjectList)
        {
			if (co == null)
			{
				continue;
			}
			act(co);
        }
    }

}


/// <summary>
/// Each constructor sets one of the four references and leaves the other three null, so users test
/// which one is non-null.
/// </summary>
public class ContainerObject
{
    public ContainerObject(exSprite s)
    {
        exSpriteOject = s;
    }
	public ContainerObject(exSpriteBorder b)
	{
		exSpriteBorderObject = b;
	}
	public ContainerObject(exSpriteFont f)
    {
		exSproteFontObject = f;
    }
    public ContainerObject(Mesh m)
    {
        meshObject = m;
    }

    private exSprite m_exSpriteObject = null;
    public exSprite exSpriteOject
    {
        get
        {
            return m_exSpriteObject;
        }
        set
        {
            m_exSpriteObject = value;
        }
    }
	private exSpriteBorder m_exBoderObject = null;
	public exSpriteBorder exSpriteBorderObject
	{
		get
		{
			return m_exBoderObject;
		}
		set
		{
			m_exBoderObject = value;
		}
	}

	private exSpriteFont m_exSproteFontObject = null;
	public exSpriteFont exSproteFontObject
	{
		get
		{
			return m_exSproteFontObject;
		}
		set
		{
			m_exSproteFontObject = value;
		}
	}

    private Mesh m_meshObject = null;
    public Mesh meshObject
    {
        get
        {
            return m_meshObject;
        }
        set
        {
            m_meshObject = value;
        }
    }



    
}
