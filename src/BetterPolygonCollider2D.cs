/*
 * Gives the PolygonCollider2D a triangle built from the x and y of the mesh's first three
 * vertices. This runs at Start and again whenever the object is selected in the editor, so the
 * gizmo matches; the mesh needs at least three vertices.
 */
using UnityEngine;

[RequireComponent( typeof( PolygonCollider2D ) )]
public class BetterPolygonCollider2D : MonoBehaviour {
	PolygonCollider2D mc;

	// Use this for initialization
	void Start () {
		mc = GetComponent< PolygonCollider2D >();
		Mesh mesh = GetComponent< MeshFilter >().mesh;
		mc.points = new Vector2[]{ new Vector2( mesh.vertices[ 0 ].x, mesh.vertices[ 0 ].y )
			, new Vector2( mesh.vertices[ 1 ].x, mesh.vertices[ 1 ].y )
			, new Vector2( mesh.vertices[ 2 ].x, mesh.vertices[ 2 ].y ) };

	}

	void OnDrawGizmosSelected() {
		mc = GetComponent< PolygonCollider2D >();
		Mesh mesh = GetComponent< MeshFilter >().sharedMesh;
		mc.points = new Vector2[]{ new Vector2( mesh.vertices[ 0 ].x, mesh.vertices[ 0 ].y )
			, new Vector2( mesh.vertices[ 1 ].x, mesh.vertices[ 1 ].y )
			, new Vector2( mesh.vertices[ 2 ].x, mesh.vertices[ 2 ].y ) };
	}
}
