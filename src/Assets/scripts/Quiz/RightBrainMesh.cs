/*
 * Builds a filled fan-shaped mesh (a regular polygon, a circle or a sector) with a transparent rim
 * EDGE_SIZE wide that softens its outline. Initialize caches the components and assigns a new
 * vertex-colour material. It must run before Setup, which replaces the whole mesh on each call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
[RequireComponent( typeof( MeshFilter ) )]
public class RightBrainMesh : MonoBehaviour
{
	public const int VERTEX_COUNT_MIN = 3;
	protected const float EDGE_SIZE = 2f;

	protected MeshFilter m_meshFilter;
	protected MeshRenderer m_meshRenderer;
	protected Transform m_cachedTransform;
	public Transform CachedTransform{ get { return m_cachedTransform; } }

	//--------------------------------------------------------------------------
	public void Initialize()
	{
		m_meshFilter   = base.gameObject.GetComponent< MeshFilter >();
		m_meshRenderer = base.gameObject.GetComponent< MeshRenderer >();

		m_meshRenderer.material = new Material( Shader.Find( "Custom/VtxColorOnly-Transparent" ) );
		m_cachedTransform = base.transform;	
	}

    //angle360:1周
	public void Setup( float radius, int vertexCount, Color color, float angle = 360, Nullable<Quaternion> dirRot = null )
	{
		int v = vertexCount;
		// Fewer than three corners cannot enclose an area, so the count is raised to 3.
		if ( v < VERTEX_COUNT_MIN ) v = VERTEX_COUNT_MIN;


		List< Vector3 > vertices = new List< Vector3 >();
		List< Color > colors = new List< Color >();
		List< Vector2 > uv = new List< Vector2 >();


		vertices.Add( Vector3.zero );
		colors.Add( color );
		uv.Add( Vector2.zero );

		Vector3 vertPos = new Vector3( 0, radius, 0 );
		vertPos = dirRot.HasValue ? dirRot.Value * vertPos : vertPos;
		// Each step turns by angle/v degrees about z. With angle 360, the last of the v+1 rim
		// vertices lands on the first and closes the shape.
		Quaternion rot = Quaternion.Euler( 0f, 0f, angle / v );

		for ( int i = 0, count = v + 1 ; i < count ; ++i )
		{
			if (i > 0) vertPos = rot * vertPos;

			vertices.Add( vertices[ 0 ] + vertPos );
			colors.Add( color );
			uv.Add( Vector2.one );
		}


		List< int > indexList = new List< int >( v * 3 );

		for ( int i = 0 ; i < v ; ++i )
		{
			indexList.Add( 0 );
			// The indices run centre, next rim, current rim. Because the rim steps
			// counter-clockwise, each triangle is wound clockwise on screen, which Unity treats as
			// the front face.
			indexList.Add( i + 2 );
			indexList.Add( i + 1 );
		}


		// ここからフチ
		color.a = 0f;

		for ( int i = 0, count = v + 1 ; i < count ; ++i )
		{
			int next = ( i + 1 >= count ) ? 1 : i + 1;
			// Scaling by 100 before normalising keeps short radii above the length below which
			// normalized returns a zero vector.
			vertPos = ( ( vertices[ next ] - vertices[ 0 ] ) * 100f ).normalized;

			// Edge vertex i sits EDGE_SIZE outside rim vertex i+1 along its radial direction, at
			// index v+2+i. For v=4 this gives 11 vertices in all.
			vertices.Add( vertices[ i + 1 ] + vertPos * EDGE_SIZE );
			colors.Add( color );
			uv.Add( Vector2.zero );

		}


		for ( int i = 0 ; i < v ; ++i )
		{
			indexList.Add( i + 1 );
			indexList.Add( i + 2 );
			indexList.Add( i + v + 2 );
			indexList.Add( i + v + 2 );
			indexList.Add( i + 2 );
			indexList.Add( i + ( v + 2 ) + 1 );
		}

		// Mesh生成
		Mesh mesh = new Mesh();
		mesh.vertices  = vertices.ToArray();
		mesh.triangles = indexList.ToArray();
		mesh.colors    = colors.ToArray();
		mesh.uv        = uv.ToArray();

        m_meshFilter.mesh = mesh;
	}
}
