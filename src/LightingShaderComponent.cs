/*
 * Keeps a square light map texture on this object's material. Each frame it resets every pixel to
 * black at defaultLightLevel alpha, then stamps a 16 by 16 block of low alpha at each local
 * character's screen position, scaled into texture space.
 */
using UnityEngine;
using System;

public class LightingShaderComponent : MonoBehaviour 
{
	public int size = 1024;
	
	public float defaultLightLevel = 0.8f;
	
	private Texture2D lightMap;
	private Color[] defaultLightRadius;
	private Color[] originalColors;
	
	private Camera cam;
	
	void Start()
	{
        BuidDefaultLightRadius();
        
        cam = UnityEngine.Object.FindObjectOfType<TrackingCamera>().GetComponent<Camera>();

		lightMap = new Texture2D(size, size, TextureFormat.ARGB32, false);
		lightMap.name = "LightMap";
		originalColors = new Color[ size * size ];
	    for (int i = 0; i < size * size; i++)
	    {
	    	originalColors[i] = new Color( 0, 0, 0, defaultLightLevel);
	    }
		
	    lightMap.SetPixels( originalColors );
	    lightMap.Apply();
	    
	    GetComponent<Renderer>().material.SetTexture("_OtherTex", lightMap);
	    GetComponent<Renderer>().material.color = Color.white;
	}
    
    /// <summary>
    /// Fills a radius by radius block (16 by 16, 256 entries) with alpha 0.1; Update recovers the
    /// side of 16 from the array length by square root.
    /// </summary>
    private void BuidDefaultLightRadius()
	{
        float radius = 16;
        
        defaultLightRadius = new Color[(int)(radius) * (int)(radius)];
        
        for (int i = 0; i < (radius) * (radius); i++)
		{
			defaultLightRadius[i] = new Color(0f,0f,0f,0.1f);
		}
	}
	
	void Update ()
	{
		// Resetting first clears the stamps left by the previous frame.
		lightMap.SetPixels( originalColors );
		lightMap.Apply();
		
		foreach( Character character in NetworkManager.staticManager.localCharacterList)
		{
			Vector2 location = cam.WorldToScreenPoint(character.transform.position);
			
			// Screen pixels become texture pixels: with size 1024 on a 1920 wide screen, x 960
			// becomes 512.
			location.x = ((location.x / Screen.width) * size);
			location.y = ((location.y / Screen.height) * size);
            
			int squareRoot = (int)Mathf.Sqrt(defaultLightRadius.Length);
			
			// The 16 by 16 block is held inside the texture (SetPixels throws past its edge), so
			// characters near or off screen light the nearest edge.
			lightMap.SetPixels( Mathf.Clamp((int)location.x, 0, size - squareRoot), Mathf.Clamp((int)location.y, 0, size - squareRoot), squareRoot, squareRoot, defaultLightRadius );
		}
		
		lightMap.Apply();
	}
}
