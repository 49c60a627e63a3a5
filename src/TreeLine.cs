/*
 * Fills a strip m_size units wide with randomly placed, scaled and tinted copies of m_tree,
 * parented to this object. Spawning runs in a coroutine that yields whenever a frame's worth of
 * real time has been spent. The editor gizmo previews the strip and the tree spacing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TreeLine : MonoBehaviour {
    public GameObject   m_tree;
    public float[]      m_scaleLimit            = new float[]{ 0.5f, 1.5f };
    public Color        m_atmosphereTint        = Color.black;
    public float        m_size                  = 1f;
    public float        m_treesPerUnit          = 1f;
    public bool         m_IsHorizontalFlipAllowed  = true;
    public bool         m_IsForeground          = false;

    private Queue<GameObject>   m_treeList;

	// Use this for initialization
	void Start () {
        StartCoroutine(SpawnTrees());
	}

    IEnumerator SpawnTrees()
    {
        // Also hands the first Camera found to FakeDepthTint as its parallax camera.
        FakeDepthTint.sParallaxCamera = FindObjectOfType<Camera>().transform;

        m_treeList = new Queue<GameObject>();
        float intervalStart = Time.realtimeSinceStartup;
        // The count is the absolute product, rounded: 10 units at 1.5 trees per unit gives 15
        // trees.
        int treesRemaining = Mathf.RoundToInt(Mathf.Abs(m_treesPerUnit * m_size));
        while(treesRemaining > 0)
        {
            GameObject g = GameObject.Instantiate(m_tree) as GameObject;
            // Each tree is registered with the level assembler's transient objects.
            LevelAssemblerRuleSetBase.transientObjects.Add(g);
            g.transform.parent = transform;
            float x = Random.value * m_size;
            float depth = Random.value;
            // x runs from -m_size/2 to +m_size/2 around this object, and the same 0 to 1 depth is
            // used as local z.
            g.transform.localPosition = new Vector3(-m_size/2f + x, 0f, depth);
            SpriteRenderer[] sr = g.GetComponentsInChildren<SpriteRenderer>();
            
            if (m_IsForeground)
            {
                // Foreground lines invert the tint weight, so trees at greater z are drawn less
                // tinted; their position keeps the original depth.
                depth = 1f - depth;
            }
            foreach(SpriteRenderer s in sr)
            {
                s.color = Color.Lerp(Color.white, m_atmosphereTint, depth);
            }
            g.NullGuard((FakeDepthTint c) => {
                c.m_IsForeground = m_IsForeground;
            });
            
            // One random scalar between the two limits is used for all three axes, so trees keep
            // their proportions; the x sign is chosen separately.
            float scalar = m_scaleLimit[0] + Random.value * (m_scaleLimit[1] - m_scaleLimit[0]);
            bool xSign = Random.value > 0.5f;
            Vector3 newScale = new Vector3(xSign && m_IsHorizontalFlipAllowed ? scalar : -scalar, scalar, scalar);
            g.transform.localScale = newScale;
            // Yields a frame once more than 1/60 second of real time has passed since the last
            // yield.
            if(Time.realtimeSinceStartup > intervalStart + 1f / 60f)
            {
                yield return 1;
                intervalStart = Time.realtimeSinceStartup;
            }
            treesRemaining--;
        }
    }

	// Update is called once per frame
	void Update () {
	
	}

    void OnDrawGizmosSelected()
    {
        Color g = m_atmosphereTint;
        g.a = 0.5f;
        Gizmos.color = g;
        Gizmos.DrawCube(transform.position + new Vector3(0f, 0.5f, 0f), new Vector3(m_size, 1f, 1f));

        Vector3 treeSize = new Vector3(0.1f, 1f, 1f);
        float position = 0f;
        while(position < m_size)
        {
            g.a = 0.25f;
            Gizmos.color = g;
            Vector3 tickPosition = transform.position;
            tickPosition.y ++;
            tickPosition.x += -m_size/2f + position;
            Gizmos.DrawCube(tickPosition, treeSize);
            // Ticks are spaced 1 / |m_treesPerUnit| apart, matching the spawn density.
            position += 1f/Mathf.Abs(m_treesPerUnit);
        }
    }
}
