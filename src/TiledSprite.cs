/*
 * Hides the object's own sprite and draws the sprite once per whole unit of x scale, as children
 * counter-scaled back to the sprite's natural width.
 */
using UnityEngine;

public class TiledSprite : MonoBehaviour
{
    public Sprite sprite;
    public string sortingLayer;
    public int layerOrder;

    void Start()
    {
        var sr = GetComponent<SpriteRenderer>();
        if(sr)
        {
            sr.enabled = false;
        }


        // A scale of 3 gives children at local x 0, 1/3 and 2/3, which are 0, 1 and 2 units apart;
        // a scale of 3.5 gives four children.
        for (int tile = 0; tile < transform.localScale.x; ++tile)
        {
            GameObject s = new GameObject("_gunmud" + tile);
            s.transform.parent = gameObject.transform;
            s.transform.localPosition = new Vector3(tile/transform.localScale.x, 0);
            s.transform.rotation = transform.rotation;
            s.transform.localScale = new Vector3(1 / transform.localScale.x, 1, 1);
            var spr = s.AddComponent<SpriteRenderer>();
            spr.sortingLayerName = sortingLayer;
            spr.sortingOrder = layerOrder;
            spr.sprite = sprite;
        }
    }

    void Update()
    {

    }
}
