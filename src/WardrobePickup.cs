/*
 * A pickup that puts its Wearable on the character that interacts with it. Init sets the pickup's
 * look from the wearable: the wearable's sprite for ordinary items, or the camo texture and color
 * for a WearableCamo. DoFrobbedAction drops whatever already occupies the same socket as a new
 * copy of this pickup, then wears this item and destroys the pickup.
 */
using UnityEngine;

public class WardrobePickup : Frobject {
	private Wearable m_wearable;

	public void Start() {
		if(LevelAssemblerRuleSetBase.transientObjects != null) {
			// Registered only while the level assembler's list exists; copies dropped in
			// DoFrobbedAction register here as well.
			LevelAssemblerRuleSetBase.transientObjects.Add( gameObject );
		}
	}

	public void Init( Wearable pWearable ) {
		if(pWearable == null) {
			Debug.LogError("wearable is null, what are you trying to pull?");
			return;
		}
		m_wearable = pWearable;
		WearableCamo camoSetting = m_wearable as WearableCamo;
		SpriteRenderer icon = GetComponent<SpriteRenderer>();
		if(camoSetting == null) {
			SpriteRenderer originalSprite = m_wearable.GetComponent<SpriteRenderer>();
			if(originalSprite == null) {
				Debug.LogError("error in " + m_wearable.gameObject.name);
				return;
			} else {
				icon.sprite = originalSprite.sprite;
			}
		} else {
			Texture camoOverlay = null;
			if(camoSetting.camoMat.HasProperty("_OtherTex")) {
				camoOverlay = camoSetting.camoMat.GetTexture("_OtherTex");
			}
			Material[] materials = GetComponent<SpriteRenderer>().materials;
			// When applyMaterialColor is set, slot 0 becomes camoMat itself before the texture and
			// color are written to it.
			if(camoSetting.applyMaterialColor ) {
				materials[0] = camoSetting.camoMat;
			}
			materials[0].SetTexture( "_OtherTex", camoOverlay );
			if(camoSetting.applyColor) {
				materials[0].SetColor( "_Color", camoSetting.camoColor );
			} else {
				materials[0].SetColor( "_Color", camoSetting.camoMat.color );
			}
			GetComponent<SpriteRenderer>().materials = materials;
		}
	}

	public override void DoFrobbedAction( GameObject frobbedBy ) {
		if(!WardrobeManager.Exists()) { return; }

		Character character = frobbedBy.GetComponent< Character >();
		if(character == null) { return; }

		character.DisallowFrob( this );

		Transform socket = WardrobeManager.FindSocket( character.transform, m_wearable.socket );
		Wearable toPopOff;
		// Camo is not read from a socket child; the character's current camo is the item replaced.
		if(m_wearable.socket == WearableSocket.eClothingSocket.camo) {
			toPopOff = character.m_currentCamo;
		} else {
			// Without the socket nothing is dropped, and Wear warns of it.
			toPopOff = socket ? socket.GetComponentInChildren< Wearable >() : null;
		}
		if(toPopOff != null) {
			// The handle is saved so the dropped copy is initialized with the entry from
			// WardrobeManager's wearables for this socket, not with the worn component.
			string popoffHandle = toPopOff.handle;
			GameObject instantiated = Instantiate( this.gameObject );
			instantiated.name = this.gameObject.name;
			// The dropped copy appears 3 units above the character, apart from the pickup being
			// consumed.
			instantiated.transform.position = character.transform.position + new Vector3( 0.0f, 3.0f, 0.0f );
			Wearable popedoff = WardrobeManager.GetWearables(m_wearable.socket).Find( (w) => {
				return w.handle == popoffHandle;
			} );
			instantiated.GetComponent< WardrobePickup >().Init( popedoff );
		}
		WardrobeManager.Wear( character.transform, m_wearable.handle );
		GameObject.Destroy(gameObject);
	}
}
