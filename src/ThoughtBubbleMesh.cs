/*
 * Builds a bubble-shaped mesh in code and animates it. Each frame is a rectangle whose edges are
 * lined with circles of slightly random radius (submesh 0), plus an inset rounded rectangle at z
 * -0.01 (submesh 1). RebuildFrames makes m_frameCount such frames from the current dimensions.
 * Update steps through them at m_fps and blends vertex positions toward the next frame between
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ThoughtBubbleMesh : MonoBehaviour
{
    public float m_radius = 1;
    private Vector2 m_startingDimensions;

    public float m_radiusEpsilon = 0.2f;

    public float m_inset = 0.15f;

    public static int m_segments = 20;

    public static float s_sqrtTwo = Mathf.Sqrt(2);

    public Vector2 m_Dimensions = Vector2.one;

    public int FrameCount { get { return m_frames == null ? -1 : m_frames.Count; } }

    public List<FrameData> m_frames = new List<FrameData>();

    public int m_frameCount = 1;
    public float m_fps = 60;
    private float m_elapsedFrameTime = 0;
    private int frameIndex = 0;

    public class FrameData
    {
        public Vector3[] verts;
        public int[] tris;
        public int[] tris2;
        public Vector2[] uvs;
    }

    public void Start()
    {
        if (GetComponent<MeshFilter>() != null)
        {
            if (GetComponent<MeshFilter>().sharedMesh == null)
                GetComponent<MeshFilter>().sharedMesh = new Mesh();

        }


        m_startingDimensions = new Vector2(m_Dimensions.x, m_Dimensions.y);

        if (FrameCount <= 0)
            RebuildFrames();
    }

    public void Update()
    {
        if (transform.localScale.sqrMagnitude < 0.001f)
            return;

        m_elapsedFrameTime += Time.deltaTime;

        // Each frame lasts 1 / m_fps seconds. When that passes, the next frame is applied whole
        // and the timer restarts from 0, dropping any excess.
        if (m_elapsedFrameTime > 1f / m_fps)
        {
            m_elapsedFrameTime = 0;
            frameIndex = (frameIndex + 1) % m_frames.Count;

            SetFrame(m_frames[frameIndex]);

        }
        else
        {
            // Blends with t = elapsed × m_fps: at 60 fps and 0.008 s elapsed, t is about 0.48.
            // Vertices are matched by index, which works because one RebuildFrames call builds all
            // frames from the same dimensions; only the radius jitter differs.
            var verts = GetComponent<MeshFilter>().mesh.vertices;

            for (int i = 0; i < verts.Length; i++)
            {
                int nextFrameIndex = (frameIndex + 1) % m_frames.Count;
                verts[i] = Vector3.Lerp(m_frames[frameIndex].verts[i], m_frames[nextFrameIndex].verts[i], m_elapsedFrameTime / (1f / m_fps));
            }

            GetComponent<MeshFilter>().mesh.vertices = verts;

        }

    }

    private void RebuildFrames()
    {
        m_frames.Clear();

        for (int i = 0; i < m_frameCount; i++)
        {
            m_frames.Add(GenerateMesh());
        }

        SetFrame(m_frames[0]);
        
    }

    private void SetFrame(FrameData pFrame, bool pUseSharedMesh = false)
    {
        // Keeps under the 65535-vertex limit of the default 16-bit index format. An oversized
        // frame is dropped and the mesh is left as it was.
        if (pFrame.verts.Length > 65000)
        {
            Debug.LogError("new frame has too many verts = " + pFrame.verts.Length);
            return;
        }

        Mesh lMesh = pUseSharedMesh ? GetComponent<MeshFilter>().sharedMesh : GetComponent<MeshFilter>().mesh;
        // Clearing first stops the old triangle lists from pointing at vertices the new array may
        // lack.
        lMesh.Clear();
        lMesh.subMeshCount = 2;
        lMesh.vertices = pFrame.verts;
        lMesh.SetTriangles(pFrame.tris, 0);
        lMesh.SetTriangles(pFrame.tris2, 1);
        lMesh.uv = pFrame.uvs;
    }

    public void GenerateAndSetMesh(bool pUseSharedMesh = false)
    {
        SetFrame(GenerateMesh(), pUseSharedMesh);
    }

    private FrameData GenerateMesh()
    {
        var verts = new List<Vector3>();
        var tris = new List<int>();
        var tris2 = new List<int>();

        var radians = (Mathf.PI * 2) / m_segments;

        var centerVerts = new HashSet<Vector2>();

        // Top-edge centres, stepping by m_radius from half a radius in. For width 2.5 and radius
        // 1, the loop gives -0.75 and 0.25, and 0.75 is added after it. The HashSet drops exact
        // repeats such as shared corners.
        for (float xPos = -m_Dimensions.x / 2 + (m_radius / 2); xPos <= m_Dimensions.x / 2 - (m_radius / 2); xPos += m_radius)
        {
            centerVerts.Add(new Vector2(xPos, m_Dimensions.y / 2 - m_radius / 2));
        }

        centerVerts.Add(new Vector2(m_Dimensions.x / 2 - (m_radius / 2), m_Dimensions.y / 2 - m_radius / 2));

        for (float xPos = -m_Dimensions.x / 2 + (m_radius / 2); xPos <= m_Dimensions.x / 2 - (m_radius / 2); xPos += m_radius)
        {
            centerVerts.Add(new Vector2(xPos, -m_Dimensions.y / 2 + m_radius / 2));
        }

        centerVerts.Add(new Vector2(m_Dimensions.x / 2 - (m_radius / 2), -m_Dimensions.y / 2 + m_radius / 2));

        for (float yPos = -m_Dimensions.y / 2 + (m_radius / 2); yPos <= m_Dimensions.y / 2 - (m_radius / 2); yPos += m_radius)
        {
            centerVerts.Add(new Vector2(-m_Dimensions.x / 2 + m_radius / 2, yPos));
        }

        for (float yPos = -m_Dimensions.y / 2 + (m_radius / 2); yPos <= m_Dimensions.y / 2 - (m_radius / 2); yPos += m_radius)
        {
            centerVerts.Add(new Vector2(m_Dimensions.x / 2 - m_radius / 2, yPos));
        }

        foreach (var vert in centerVerts)
        {
            // This per-circle jitter within ±m_radiusEpsilon/2 is what makes frames differ.
            var circleRadius = m_radius + UnityEngine.Random.Range(-m_radiusEpsilon / 2, m_radiusEpsilon / 2);

            // A fan of unshared triangles. Angle 0 is at +y and π/2 at +x, so each triangle runs
            // clockwise as seen looking along +z.
            for (float radian = 0; radian <= Mathf.PI * 2; radian += radians)
            {
                verts.Add(Vector2.zero + vert);
                verts.Add(VertFromRadian(radian - radians, circleRadius) + vert);
                verts.Add(VertFromRadian(radian, circleRadius) + vert);

                tris.Add(verts.Count() - 3);
                tris.Add(verts.Count() - 2);
                tris.Add(verts.Count() - 1);
            }
        }

        // The list holds Vector2, so the -0.01 z is dropped. The order bottom-left, bottom-right,
        // top-right, top-left is what the index arithmetic below relies on.
        var square = new List<Vector2>()
        {
            new Vector3(-m_Dimensions.x / 2, -m_Dimensions.y / 2, -0.01f),
            new Vector3(m_Dimensions.x / 2, -m_Dimensions.y / 2, -0.01f),
            new Vector3(m_Dimensions.x / 2, m_Dimensions.y / 2, -0.01f),
            new Vector3(-m_Dimensions.x / 2, m_Dimensions.y / 2, -0.01f)
        };

        foreach (var v in square)
            verts.Add(v);

        tris.Add(verts.Count - 1);
        tris.Add(verts.Count - 2);
        tris.Add(verts.Count - 3);
        tris.Add(verts.Count - 1);
        tris.Add(verts.Count - 3);
        tris.Add(verts.Count - 4);

        var rad = m_radius * 0.75f;

        // Adds one triangle per corner, from the centre to two points near that corner. With
        // dimensions 4 × 2, inset 0.15 and radius 1 (rad 0.75), bottom-left gives (-1.175, -0.925)
        // and (-1.925, -0.175). Odd corners swap indices so all four face the same way.
        for (int i = 0; i < square.Count; i++)
        {
            var vert = square[i % square.Count];
            var innerVert = new Vector2(vert.x * (1 - m_inset / m_Dimensions.x), vert.y * (1 - m_inset / m_Dimensions.y));

            var size = new Vector2(1 - (m_inset + 2 * rad) / m_Dimensions.x, 1 - (m_inset + 2 * rad) / m_Dimensions.y);

            verts.Add(new Vector3(0, 0, -0.01f));
            verts.Add(new Vector3(vert.x * (size.x), innerVert.y, -0.01f));
            verts.Add(new Vector3(innerVert.x, vert.y * (size.y), -0.01f));

            tris2.Add(verts.Count - 3);

            if (i % 2 == 0)
            {
                tris2.Add(verts.Count - 2);
                tris2.Add(verts.Count - 1);
            }
            else
            {
                tris2.Add(verts.Count - 1);
                tris2.Add(verts.Count - 2);
            }
        }

        // The last twelve vertices are the four corner triples. Each triangle fills one side's
        // strip between neighbouring corners' points, and i == 3 wraps from the first corner to
        // the last.
        for (int i = 0; i < 4; i++)
        {
            if (i % 2 != 0)
            {
                tris2.Add(verts.Count - (3 + 3 * i));
                tris2.Add(verts.Count - (1 + 3 * i));
                if (i == 3)
                {
                    tris2.Add(verts.Count - 1);
                }
                else
                {
                    tris2.Add(verts.Count - (4 + 3 * i));
                }
            }
            else
            {
                tris2.Add(verts.Count - (3 + 3 * i));
                tris2.Add(verts.Count - (2 + 3 * i));
                tris2.Add(verts.Count - (5 + 3 * i));
            }
        }


        // In the example, the bottom-left centre is (-1.175, -0.175), and rad 0.75 reaches exactly
        // the inset edges at x -1.925 and y -0.925.
        foreach (var vert in square)
        {
            var thisVert = new Vector3(vert.x * (1 - (m_inset + 2 * rad) / m_Dimensions.x), vert.y * (1 - (m_inset + 2 * rad) / m_Dimensions.y), 0);
            thisVert += new Vector3(0, 0, -0.01f);

            for (float radian = 0; radian <= Mathf.PI * 2; radian += radians)
            {
                verts.Add(Vector3.zero + thisVert);
                verts.Add((Vector3)VertFromRadian(radian - radians, rad) + thisVert);
                verts.Add((Vector3)VertFromRadian(radian, rad) + thisVert);

                tris2.Add(verts.Count() - 3);
                tris2.Add(verts.Count() - 2);
                tris2.Add(verts.Count() - 1);
            }
        }

        // UVs equal local x and y, so the texture follows mesh units.
        var newUVs = new List<Vector2>();
        foreach (var vert in verts)
        {
            newUVs.Add(new Vector2(vert.x, vert.y));
        }

        return new FrameData()
        {
            verts = verts.ToArray(),
            tris = tris.ToArray(),
            tris2 = tris2.ToArray(),
            uvs = newUVs.ToArray()
        };
    }

    private Vector2 VertFromRadian(float pRadians, float pRadius)
    {
        return new Vector2((Mathf.Sin(pRadians) * pRadius), (Mathf.Cos(pRadians) * pRadius));
    }

    public void ResetScale(Vector3 pNewScale)
    {
        // Moves the scale into the dimensions and sets the transform to unit scale, so circles
        // keep radius m_radius instead of being stretched.
        m_Dimensions = new Vector2(pNewScale.x, pNewScale.y);
        gameObject.transform.localScale = Vector3.one;

        RebuildFrames();

    }

    public void _ResetScale(Vector3 pNewScale)
    {
        var oldScale = transform.localScale;

        if(GetComponent<BoinkComponent>() != null)
        {
            oldScale = GetComponent<BoinkComponent>().InitialScale;
        }

        if(oldScale.magnitude == 0 || float.IsInfinity(oldScale.magnitude))
        {
            Debug.LogError("0 or infinity found in scale - aborting ResetScale, please fix this!");
            return;
        }

        // Old (2, 2, 1) and new (4, 2, 1) give a ratio of (2, 1, 1) with length ≈ 2.449, so the
        // dimensions become (1.633, 0.816) × (2, 1) = (3.266, 0.816).
        Vector3 newScaleRatio = new Vector3(pNewScale.x / oldScale.x, pNewScale.y / oldScale.y, pNewScale.z / oldScale.z);

        m_Dimensions = pNewScale / newScaleRatio.magnitude;

        m_Dimensions.x *= newScaleRatio.x;
        m_Dimensions.y *= newScaleRatio.y;



        Debug.LogError(string.Format("this is what I'd do: {0} * {1} ({2}", m_radius, newScaleRatio.magnitude, newScaleRatio));

        RebuildFrames();

    }

}
