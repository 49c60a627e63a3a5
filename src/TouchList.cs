/*
 * Keeps a list of the colliders currently inside this object's 2D trigger, counting only those
 * that carry a component whose type name is m_filter. The Contains checks keep each collider
 * listed at most once.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchList : MonoBehaviour {
    public string m_filter;
    public List<Collider2D> m_touching;

    void Start()
    {
        m_touching = new List<Collider2D>();
    }

    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.GetComponent(m_filter) && !m_touching.Contains(other))
        {
            m_touching.Add(other);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.GetComponent(m_filter) && m_touching.Contains(other))
        {
            m_touching.Remove(other);
        }
    }

    
}
