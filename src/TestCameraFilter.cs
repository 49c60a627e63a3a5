using UnityEngine;

public class TestCameraFilter : MonoBehaviour 
{
	public Material m_filter;
	public float offset;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// The same value goes into both channels of the red aberration offset before the whole frame
	/// is filtered.
	/// </summary>
	void OnRenderImage(RenderTexture  src, RenderTexture  dest)
	{		
		m_filter.SetVector( "_AberrationOffsetRed", new Vector2(offset, offset) ); 		
		Graphics.Blit(src, dest, m_filter);
	}
	
	void OnPreRender()
	{}
	
	void OnPostRender()
	{}	
}
