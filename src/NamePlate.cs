using UnityEngine;


[RequireComponent(typeof(WorldSpaceExtents))]
public class NamePlate : MonoBehaviour {
	
	private WorldSpaceExtents extents;
	
	private bool isHidden = false;
	
	private GameObject pseudoParent;
	private Vector3 pseudoParentOffset;
	private Character owner;
	
	private float maxVisibleVelocity = 5.0f;
	
	// Use this for initialization
	void Start () 
    {
		// The plate must start as a child of a Character, which it then detaches from.
		owner = transform.parent.GetComponent<Character>();

		// Local player 0 never gets a plate: the component is disabled, so Update and OnGUI don't
		// run, and the plate stays on its owner, so it goes with it.
		if (owner.localPlayerIndex == 0)
		{
			isHidden = true;
			this.enabled = false;
			return;
		}

		extents = this.GetComponent<WorldSpaceExtents>();
		pseudoParent = transform.parent.gameObject;
		// The offset is captured before unparenting, so the plate follows its owner at the same
		// place without inheriting rotation or scale.
		pseudoParentOffset = transform.position - transform.parent.position;
		transform.parent = null;
	}
	
	// Update is called once per frame
	void Update () 
    {
		// Detached plates don't die with their owner, so the plate removes itself here.
		if (!pseudoParent)
		{
			Destroy(this.gameObject);
			return;
		}

		transform.position = pseudoParent.transform.position + pseudoParentOffset;
		
	}
	
	void OnGUI()
	{
		if (!owner)
		{
			return;
		}
		
		// The name is hidden while the owner moves faster than 5 units per second.
		if (owner.rootRigidbody2D.velocity.magnitude <= maxVisibleVelocity)
		{
			isHidden = false;
		}
		else
		{
			isHidden = true;
		}
		
		if (!isHidden)
		{
			GUI.skin = UIGameStatus.staticReference.defaultSkin;
			GUI.DrawTexture(extents.extentsAsScreenSpace(), UIGameStatus.staticReference.SelectedElementTexture);
			string title = pseudoParent.name + "\n$" + pseudoParent.GetComponent<UIVending>().GetGunbucks();
			GUI.Label(extents.extentsAsScreenSpace(), title, GUI.skin.GetStyle("GB_TextOnlyNoPadding"));
		}
	}
}
