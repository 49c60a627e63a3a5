/*
 * For every SpriteRenderer on this object and its descendants, Start creates three child objects,
 * one per colour channel R, G and B. Each child draws its source's sprite and colour with the
 * assigned material, has its channel index set on that material, and is recorded in a dictionary
 * with its channel.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoloChromaticAberrationComponent : MonoBehaviour
{
    public Material m_soloChromaticMaterial;
    private Dictionary<GameObject, ChromaticChild> m_chromaticChildren = new Dictionary<GameObject, ChromaticChild>();

    private void GenerateChromaticChildren()
    {
        SpriteRenderer lSR = GetComponent<SpriteRenderer>();

        m_chromaticChildren.Clear();

        // Sources are gathered before any child is made, so the new copies, which also carry
        // SpriteRenderers, are not given copies of their own.
        List<GameObject> sourceObjects = new List<GameObject>();

        foreach(var sr in GetComponentsInChildren<SpriteRenderer>())
        {
            sourceObjects.Add(sr.gameObject);
        }

        var lComps = new System.Type[] { typeof(SpriteRenderer) };

        foreach (var sourceObject in sourceObjects)
        {
            lSR = sourceObject.GetComponent<SpriteRenderer>();
            for (int i = 0; i < 3; ++i)
            {
                // Named after this component's object rather than the source, with the enum name
                // as suffix, e.g. "_chromaticChild_G" for i = 1.
                GameObject lNew = new GameObject(name + "_chromaticChild_" + (eColor)i, lComps);
                lNew.transform.parent = sourceObject.transform;

                SpriteRenderer lNewSR = lNew.GetComponent<SpriteRenderer>();

                // Each copy takes the sprite and colour of the object it sits under.
                lNewSR.sprite = lSR.sprite;
                lNewSR.color = lSR.color;

                lNewSR.material = m_soloChromaticMaterial;
                // Reading material here gives this renderer its own instance, so each copy keeps
                // its own _ChromaIndex of 0, 1 or 2.
                lNewSR.material.SetInt("_ChromaIndex", i);

                m_chromaticChildren.Add(lNew, new ChromaticChild((eColor)i));

            }
        }

    }

    private void Start()
    {
        GenerateChromaticChildren();
    }    

    private void Update()
    {

    }

    public enum eColor
    {
        R, G, B
    }

    private class ChromaticChild
    {
        public eColor m_color;
        public Vector2 m_offset;

        public ChromaticChild(eColor pColor)
        {
            m_color = pColor;
        }
    }
}
