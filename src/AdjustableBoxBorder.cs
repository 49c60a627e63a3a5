/*
 * Sizes a border mesh or thought bubble around a screen-space text rectangle and draws the text
 * over it with IMGUI. When no ThoughtBubbleMesh is present, Start pulls the vertices inside
 * innerBounds toward the mesh origin by borderThickness, and OnDrawGizmos previews the same result
 * in the editor. TransformToWorld fits the object's scale and position to a GUI rectangle, hands
 * the new scale to BoinkComponent, and keeps a shrunken copy of the rectangle for OnGUI. Outside
 * that call the object stays parented to the main camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdjustableBoxBorder : MonoBehaviour {
    public float borderThickness = 0.1f;

    Vector3[] verts;
    MeshFilter meshFilter;
    Vector3[] defaultVerts;
    List<int> innerVerts;
    Rect textBounds;

    public Rect innerBounds;
    [HideInInspector]
    public string text;

    float lastBorderThickness;

    private ThoughtBubbleMesh _bubble;
    public ThoughtBubbleMesh ThoughtBubble {
        get {
            _bubble = _bubble == null ? GetComponent<ThoughtBubbleMesh>() : _bubble;
            return _bubble;
        }
    }
	// Use this for initialization
	void Start () {
        if(!ThoughtBubble) {
		    meshFilter = GetComponent< MeshFilter >();
		    defaultVerts = meshFilter.mesh.vertices;

		    AssignInnerVerts();

		    ApplyBorderThickness();
        }

		transform.parent = Camera.main.transform;
	}

	void AssignInnerVerts() {
		// Rect.Contains tests only x and y, so inner vertices are chosen by their position in the
		// mesh's local plane, whatever their z.
		verts = meshFilter.sharedMesh.vertices;
		innerVerts = new List<int>();

		for(int i = 0; i < verts.Length; ++i) {
			if(innerBounds.Contains( verts[ i ] )) {
				innerVerts.Add( i );
			}
		}
	}

	void ApplyBorderThickness( bool isEditor = false ) {
		foreach(var i in innerVerts) {
			// Scales about the local origin: (0.4, 0.3) with a thickness of 0.5 becomes (0.2,
			// 0.15). verts is re-read from sharedMesh before each call, so the scaling does not
			// compound across calls.
			verts[ i ] *= borderThickness;
		}

		if(isEditor) {
			Utility.GizmoDrawPolygon( transform, verts, Color.blue );
		} else {
			meshFilter.mesh.vertices = verts;
		}
	}

	public void TransformToWorld( Rect screenSpaceRect ) {
		textBounds = screenSpaceRect;

        // Changing width and height keeps xMin and yMin fixed, so the next line moves the
        // rectangle back onto the original center. For example, 200 x 100 centered at (300, 200)
        // with thickness 0.8 becomes 160 x 80 at the same center.
        textBounds.width *= borderThickness;
        textBounds.height *= borderThickness;
        textBounds.center = screenSpaceRect.center;


		// Unparented while scaling so that localScale is in world units; reparenting afterwards
		// keeps the world transform.
		transform.parent = null;

        // GUI rectangles count y down from the top, while ScreenToWorldPoint counts up from the
        // bottom, so the center's y is mirrored; width and height stay the same.
        screenSpaceRect.center = new Vector2(screenSpaceRect.center.x, Screen.height - screenSpaceRect.center.y);
		// The world size is the distance between the projected edges, measured along one screen
		// axis at a time.
		float width = (Camera.main.ScreenToWorldPoint( new Vector3( screenSpaceRect.xMin, 0.0f ) ) - Camera.main.ScreenToWorldPoint( new Vector3( screenSpaceRect.xMax, 0.0f ) )).magnitude;
		float height = (Camera.main.ScreenToWorldPoint( new Vector3( 0.0f, screenSpaceRect.yMin ) ) - Camera.main.ScreenToWorldPoint( new Vector3( 0.0f, screenSpaceRect.yMax ) )).magnitude;
        if (ThoughtBubble) {
            ThoughtBubble.ResetScale(new Vector3(width, height, 1 ));
        }
        else { 
            transform.localScale = new Vector3(width, height, 1 );
        }
		Vector3 position = Camera.main.ScreenToWorldPoint( screenSpaceRect.center );
		position.z = transform.position.z;
		transform.position = position;
		transform.parent = Camera.main.transform;
		// BoinkComponent animates toward its initial scale, so it is given the fitted size;
		// otherwise the next BoinkIn would restore the previous size.
		GetComponent<BoinkComponent>().SetInitialScale( this.transform.localScale );
	}

	public void ApplyCamo( WearableCamo camo ) {
		if(camo) {
			Texture camoOverlay = null;
			if(camo.camoMat.HasProperty("_OtherTex")) {
				camoOverlay = camo.camoMat.GetTexture("_OtherTex");
			}
			Material[] materials = GetComponent<Renderer>().materials;
			materials[0].SetTexture("_OtherTex", camoOverlay);
			if( camo.applyColor ) {
				materials[0].SetColor("_Color", camo.camoColor );
			} else {
				materials[0].SetColor("_Color", camo.camoMat.color );
			}
			GetComponent<Renderer>().materials = materials;
		}
	}

	public Rect GetTextBounds() {
		return textBounds;
	}

	public void SetEnabled( bool flag = true ) {
		BoinkComponent boinker = GetComponent<BoinkComponent>();
		if(!flag) {
			boinker.BoinkOut ();
		} else {
			boinker.BoinkIn ();
		}
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnDrawGizmos() {
        if (!ThoughtBubble) {
		    if(!meshFilter) {
			    meshFilter = GetComponent< MeshFilter >();
		    }
		    defaultVerts = meshFilter.sharedMesh.vertices;

		    AssignInnerVerts();

		    ApplyBorderThickness(true);

		    Utility.GizmoDrawRect( transform, innerBounds, Color.white );
        }
	}

	public void OnGUI() {
        if (UIGameStatus.activeBodyTextSkin != null) {
            GUI.Label(textBounds, text, UIGameStatus.activeBodyTextSkin);
    	}
    }
}
