/*
 * A wearable that, when worn, pushes its camo material and, if applyColor is set, its color onto
 * every CamoflaugeComponent under the wearer. If the wearer has a Character, it also gives that
 * character its handle and itself, then destroys its own object.
 */
using UnityEngine;

public class WearableCamo : Wearable
{
	public Material camoMat;
	public bool applyColor = false;
	public bool applyMaterialColor = false;
	public Color camoColor = Color.white;
	
	
	// Use this for initialization
	void Start() 
	{
	
	}
	
	// Update is called once per frame
	void Update() 
	{
	
	}
	
	public override void WornBy(Transform t)
	{
		SetCamoOnChildren(t.gameObject);
		Character c = t.gameObject.GetComponent<Character>();
		
		if(c)
		{
			c.camoHandle = this.handle;
			c.ApplyNewCamo(this);
			GameObject.Destroy(this.gameObject);
		}
	}
	
	void SetCamoOnChildren(GameObject g)
	{
		CamoflaugeComponent[] camoedChildren = g.GetComponentsInChildren<CamoflaugeComponent>();
		if(camoMat)
		{
			foreach(CamoflaugeComponent cc in camoedChildren)
			{
				cc.SetCamo(camoMat);
			}
		}
		
		if(applyColor)
		{
			foreach(CamoflaugeComponent cc in camoedChildren)
			{
				cc.SetColor(camoColor);
			}
		}
	}
}
