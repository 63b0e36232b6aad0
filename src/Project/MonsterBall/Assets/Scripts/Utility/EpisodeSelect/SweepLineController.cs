/*
 * Animates a sweeping line on this object's material. Start swaps the shader for Custom/SweepLine
 * and keeps the original. Update moves _LinePos through one sweep every m_time seconds, with an
 * m_interval pause between sweeps. OnDestroy puts the original shader back.
 */
using UnityEngine;

public class SweepLineController : MonoBehaviour
{
	private float          m_time           = 1.0f;
	private float          m_interval       = 0.05f;
	private float          m_width          = 15.0f;
	private float          m_counter        = 0;
	private float          m_intervalCounter= 0;
	private Material       m_material       = null;
	private MeshFilter     m_meshFilter     = null;
	private Shader         m_backupShader   = null;
	
	void Start()
	{
		Renderer r = base.gameObject.renderer.renderer;
		m_meshFilter = base.gameObject.GetComponent<MeshFilter>();
		
		if(r == null)
		{
			return;
		}
		
		m_material = r.material;
		
		if(m_material == null)
		{
			return;
		}
		
		m_backupShader = m_material.shader;
		
		m_material.shader = Shader.Find("Custom/SweepLine");
		m_material.SetFloat("_LinePos", 0);
		m_material.SetFloat("_LineWidth", m_width);
		m_counter = m_time;
	}
	
	void Update()
	{
		if(m_intervalCounter > 0)
		{
			m_intervalCounter -= Time.deltaTime;
			return;
		}
		
		if(m_material != null)
		{
			float linePos = 0;
			
			if(m_meshFilter != null)
			{
				// The position starts from the third UV of the mesh and adds sweep progress 1 -
				// counter/time; for example, with m_time 1 and 0.25 s left, the progress adds
				// 0.75.
				linePos = m_meshFilter.mesh.uv[2].x + m_meshFilter.mesh.uv[2].y;
				if(m_time != 0)
				{
					linePos += 1-(m_counter / m_time);
				}
			}
			
			m_material.SetFloat("_LinePos", linePos);
			m_material.SetFloat("_LineWidth", m_width);
		}
		
		m_counter -= Time.deltaTime;
		if(m_counter <= 0)
		{
			// After a sweep ends, updates pause for 0.05 s before the counter restarts at m_time.
			m_intervalCounter = m_interval;
			m_counter = m_time;
		}
	}
	
	void OnDestroy()
	{
		if(m_backupShader != null && m_material != null)
		{
			m_material.shader = m_backupShader;
		}
	}
}
