using UnityEngine;

public class AutoTintFlagColor : MonoBehaviour {

	public Loot.eLootTypes flag;
	
	// Use this for initialization
	void Start () {
		// Fills the color table first so the lookup finds the flag's entry.
		LootPinataComponent.SetFlagColors();
		GetComponent< Renderer >().material.color = LootPinataComponent.lootColorTable[ flag ];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
