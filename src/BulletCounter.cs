using UnityEngine;
using System.Collections.Generic;

/* This class displays a changing number floating over the player. 
 * To function, this script must be attached to an empty GameObject, and make that GameObject a child of the Player.
 */
public class BulletCounter : MonoBehaviour
{
    // The image base image for the word BULLETS:
    public Transform m_header;

    // padding between the BULLETS and the number.
    public float m_headerPadding = 1.5f;
    // The sprites for the digits 0-9, indexed by digit
    public List<Sprite> m_digitPool;

    // these sprites get the sprites from the digit pool.
    List<SpriteRenderer> m_digits;
    
    Gun m_observed;

    public float m_fadeTime = 2f;
    public float m_fadeDelay = 1f;

    float m_timer = 0f;

    //our ordering within the ui
    int m_layer;

    /// <summary>
    /// Expects a Gun somewhere under the parent and a SpriteRenderer on m_header, otherwise Start
    /// throws.
    /// </summary>
    void Start()
    {
        m_digits = new List<SpriteRenderer>();
        // observe bullet changes for display
        m_observed = transform.parent.GetComponentInChildren<Gun>();
        m_observed.AmmoChangedCallback += BulletCountChanged;
        //set the layer we expect to be
        m_layer = m_header.GetComponent<SpriteRenderer>().sortingLayerID;
    }

    public void Update()
    {
        m_timer -= Time.deltaTime;
        // Draws nothing while the timer is still inside the delay window or has run out, so the
        // counter holds its last alpha.
        if (m_timer - m_fadeTime > m_fadeDelay || m_timer < 0f) return;

        //calculate a timer for the fade in and out
        float percent = (m_timer / m_fadeTime);
        percent = Mathf.Clamp01(percent);
        //rendering data for the counter
        Color fadeColor = m_header.GetComponent<SpriteRenderer>().color;
        // Alpha below 0.1 snaps to 0 so the counter disappears fully.
        fadeColor.a = (percent < 0.1f) ? 0f : percent;


        // apply the fade data
        m_header.GetComponent<SpriteRenderer>().color = fadeColor;
        
        foreach (SpriteRenderer digit in m_digits) {
            digit.color = fadeColor;
            // pin the layer
            digit.sortingLayerID = m_layer;
        }
    }

    // called when the bullet count changes.
    void BulletCountChanged()
    {
        // reset the UI timer
        m_timer = m_fadeDelay + m_fadeTime;

        // and update the display
        UpdateText(m_observed.GetBulletsInMag());
    }

    // Creates, or updates, child image components with the right sprites to display the specified count.
    public void UpdateText(long pCount)
    {
        // turn count into number characters
        string s = string.Format("{0}", pCount);
        // will accumulate the horizontal size of all digit images.
        float stringWidth = 0;

        //for each character in the count
        for (int i = 0; i < s.Length; i++)
        {
            // if the child image doesn't exist, instance one
            if (m_digits.Count <= i)
            {
                // Digit objects are only ever added, never destroyed, so m_digits grows to the
                // longest count shown.
                var newDigit = new GameObject();
                newDigit.transform.parent = transform;
                newDigit.transform.localScale = Vector3.one;
                newDigit.transform.localPosition = new Vector3(i, 0f, 0f);
                var spriteRenderer = newDigit.AddComponent<SpriteRenderer>();

                m_digits.Add(spriteRenderer);
            }

            // and assign the sprite for this charachter to the sprite from the pool, specified for that character.
            m_digits[i].sprite = m_digitPool[int.Parse(s[i].ToString())];
            // Uses bounds.max.x as the width, which equals the full width only for sprites whose
            // pivot is at the left edge.
            stringWidth += m_digits[i].sprite.bounds.max.x;
        }

        for (int i = s.Length; i < m_digits.Count; i++)
        {
            // Surplus digits left from a longer earlier count are blanked instead of removed.
            m_digits[i].sprite = null;
        }

        //center around the origin of the counter
        //(0,0) is used as to try to make the counter fit as much as possible without overlapping the player
        float cx = -stringWidth / 2.0f;

        //if there is an image file for the BULLETS header
        if (m_header)
        {
            var pos = m_header.transform.localPosition;
            //offset it (to the left) to accomadate the width of the image
            pos.x = cx - m_header.GetComponent<SpriteRenderer>().sprite.bounds.max.x * m_headerPadding;
            //move to the origin
            m_header.transform.localPosition = pos;
        }

        for (int i = 0; i < s.Length; i++)
        {
            var pos = m_digits[i].transform.localPosition;
            pos.x = cx;
            m_digits[i].transform.localPosition = pos;

            cx += m_digits[i].sprite.bounds.max.x;
        }
    }
}
