/*
 * Pushes m_offset into the material's _posOffset vector while the object is selected in the
 * editor, fetching the Renderer lazily.
 */
using UnityEngine;

public class WorldSpaceShaderOffset : MonoBehaviour
{
    Renderer m_renderer = null;

    public Renderer RendererAccessor
    {
        get 
        { 
            if (m_renderer == null)
			{ 
                m_renderer = GetComponent<Renderer>(); 
            }
            return m_renderer;
        }
    }

    public Vector2 m_offset = Vector2.zero;
    
    private void Start()
    {    }

    private void OnDrawGizmosSelected()
    {
        if (RendererAccessor)
        { 
            // Writes sharedMaterial, so every renderer using that material sees the change.
            RendererAccessor.sharedMaterial.SetVector("_posOffset", m_offset);
        }
     }
	
}
