/*
 * Builds a rectangle mesh centred on the origin with a transparent outer ring EDGE_SIZE wide, like
 * the soft rim of the fan mesh. It uses the MeshFilter cached by the inherited Initialize, which
 * must run first. Its Setup is an overload of the base Setup, not a replacement for it.
 */
using UnityEngine;

/*
4-7
| |
0-3
*/

[RequireComponent( typeof( MeshFilter ) )]
[RequireComponent( typeof( MeshRenderer ) )]
public class RightBrainMeshSquare : RightBrainMesh
{

	private const float EDGE_SIZE = 2f;
	private const int VERTEX_NUM = 8;

	//--------------------------------------------------------------------------
	public void Setup( float width, float height, Color color )
	{
		// 各頂点
		Vector3[] vertices = new Vector3[ VERTEX_NUM ];
		// 頂点カラー
		Color[] colors = new Color[ VERTEX_NUM ];
		// UV座標
		Vector2[] uv = new Vector2[ VERTEX_NUM ];

		float halfWidth = width * 0.5f;
		float halfHeight = height * 0.5f;

		// 本体の4頂点
		vertices[ 0 ] = new Vector3( -halfWidth, -halfHeight );
		vertices[ 1 ] = new Vector3( -halfWidth, halfHeight );
		vertices[ 2 ] = new Vector3( halfWidth, -halfHeight );
		vertices[ 3 ] = new Vector3( halfWidth, halfHeight );

		halfWidth += EDGE_SIZE;
		// The outer corners move out diagonally: width 100 and height 40 give inner corners at
		// ±50/±20 and outer corners at ±52/±22.
		halfHeight += EDGE_SIZE;

		// フチの4頂点
		vertices[ 4 ] = new Vector3( -halfWidth, -halfHeight );
		vertices[ 5 ] = new Vector3( -halfWidth, halfHeight );
		vertices[ 6 ] = new Vector3( halfWidth, -halfHeight );
		vertices[ 7 ] = new Vector3( halfWidth, halfHeight );

		uv[ 0 ] = uv[ 4 ] = new Vector2( 0f, 0f );
		uv[ 1 ] = uv[ 5 ] = new Vector2( 0f, 1f );
		uv[ 2 ] = uv[ 6 ] = new Vector2( 1f, 0f );
		uv[ 3 ] = uv[ 7 ] = new Vector2( 1f, 1f );

		Color alphaZero = color;
		alphaZero.a = 0f;
		for ( int i = 0, count = VERTEX_NUM / 2 ; i < count ; ++i )
		{
			// 本体は指定色
			colors[ i ] = color;
			// 外側のフチは透明
			colors[ i + count ] = alphaZero;
		}

		// The first row fills the body. The next four rows are the left, top, right and bottom
		// strips, each joining an inner edge to its transparent outer copy.
		int[] indecies = {
			0, 1, 2, 2, 1, 3,
			0, 4, 5, 0, 5, 1,
			1, 5, 7, 1, 7, 3,
			3, 7, 6, 3, 6, 2,
			2, 6, 4, 2, 4, 0
		};

		Mesh mesh = new Mesh();
		mesh.vertices  = vertices;
		mesh.triangles = indecies;
		mesh.colors    = colors;
		mesh.uv        = uv;

		m_meshFilter.mesh = mesh;
	}
}
