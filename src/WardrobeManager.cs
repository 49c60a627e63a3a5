using UnityEngine;
using System.Collections.Generic;

public class WardrobeManager : MonoBehaviour {

	private static WardrobeManager staticReference;
	
	/// <summary>
	/// The clothing list.
	/// </summary>
	public List<Wearable> clothingList;
	
	/// <summary>
	/// The prefab which represents a dropped Wearable.
	/// </summary>
	public GameObject m_pickupPrefab;
	
	/// <summary>
	/// The maxmium amount by which to displace the clothing drop.
	/// </summary>
	public float maximumLootForce = 750;
	
	/// <summary>
	/// The clothing alias.
	/// </summary>
	private Dictionary<string, Wearable> clothingAlias;
	
	public static bool Exists() {
		return staticReference != null;
	}
	
	/// <summary>
	/// Setup the alias dictionary for human-readable textual recognition.
	/// </summary>
	void Start () {
		// Handles must be unique; the first Wearable with a handle wins and later duplicates are
		// only logged.
		staticReference = this;
		clothingAlias = new Dictionary<string, Wearable>();
		foreach(Wearable w in clothingList) {
			if(clothingAlias.ContainsKey(w.handle)) {
				Debug.LogWarning("WARNING: attempted to add clothing alias " + w.handle + " but one already exists.");
			} else {
				clothingAlias.Add(w.handle, w);
			}
		}
	}
	
	void Update () {
	}
	
	/***
	 * Finds the first correct socket.
	 * First attempts root, then children
	 */
	public static Transform FindSocket(Transform wearer, WearableSocket.eClothingSocket desiredSocket) {
		// A socket on the wearer itself takes precedence over those in its children.
		WearableSocket rootSocket = wearer.GetComponent<WearableSocket>();
		Transform finalSocket = null;
		if(rootSocket && rootSocket.socket == desiredSocket) {
			finalSocket = wearer;
		} else {
			WearableSocket[] sockets = wearer.GetComponentsInChildren<WearableSocket>();
			foreach(WearableSocket socket in sockets) {
				if(socket.socket == desiredSocket) {
					finalSocket = socket.transform;
					break;
				}
			}
		}
		return finalSocket;
	}
	
	/// <summary>
	/// Makes a transform wear a specified item.
	/// </summary>
	/// <param name='wearer'>
	/// The wearer.
	/// </param>
	/// <param name='itemHandle'>
	/// The human-readable handle of the item to wear.
	/// </param>
	public static void Wear(Transform wearer, string itemHandle) {
		// Throws if the handle is unknown or the manager has not started.
		Wearable beinWorn = staticReference.clothingAlias[itemHandle];
		//See if we can even find the right socket before doing anything
		Transform chosenSocket = FindSocket(wearer, beinWorn.socket);
		if(!chosenSocket) {
			Debug.LogWarning("WARNING: " + wearer.name + " is attempting to wear " + itemHandle + " but does not have the right socket!");
			return;
		}
		// Any existing Wearable in the socket is removed first, so each socket holds one item.
		foreach(Transform t in chosenSocket) {
			if(t.GetComponent<Wearable>()) {
				Destroy(t.gameObject);
			}
		}
		GameObject itemWorn = Instantiate(beinWorn.gameObject, chosenSocket.transform.position, Quaternion.identity) as GameObject;
		itemWorn.GetComponent<Wearable>().WornBy(chosenSocket);
		itemWorn.transform.localPosition = beinWorn.transform.position;
		itemWorn.transform.localRotation = beinWorn.transform.rotation;
		Vector3 absolute = itemWorn.transform.localScale;
		// A mirrored wearer (negative X scale) mirrors the item as well.
		if(wearer.localScale.x < 0) {
			absolute.x *= -1;
		}
		itemWorn.transform.localScale = absolute;
	}
	
	/// <summary>
	/// Returns a list of every Wearable in the game which equips to a certain region.
	/// </summary>
	/// <returns>
	/// The wearables on a given socket type.
	/// </returns>
	/// <param name='chosenSocket'>
	/// A WearableSocket.eClothingSocket value.
	/// </param>
	public static List<Wearable> GetWearables(WearableSocket.eClothingSocket chosenSocket) {
		if(staticReference == null) {
			// Falls back to searching the scene so this works before Start has run.
			staticReference = FindObjectOfType<WardrobeManager>();
		}
		List<Wearable> matching = new List<Wearable>();
		foreach(Wearable w in staticReference.clothingList) {
			if(w.socket == chosenSocket) {
				matching.Add(w);
			}
		}
		return matching;
	}
	
	/// <summary>
	/// Returns a list of every Wearable in the game which equips to a certain region, except the handles are strings.
	/// </summary>
	/// <returns>
	/// The wearable handles on a given socket type.
	/// </returns>
	/// <param name='chosenSocket'>
	/// A WearableSocket.eClothingSocket value.
	/// </param>
	public static List<string> GetWearableHandles(WearableSocket.eClothingSocket chosenSocket) {
		List<string> matching = new List<string>();
		if(staticReference != null) {
			foreach(Wearable w in staticReference.clothingList) {
				if(w.socket == chosenSocket) {
					matching.Add(w.handle);
				}
			}
		} else {
			Debug.LogWarning("WardrobeManager staticReference accessed before it existed");
		}
		return matching;
	}
	
	/// <summary>
	/// Returns the Wearable named by a certain handle. Note that this is a reference to the prefab and should not be actually used or modded.
	/// </summary>
	/// <returns>
	/// The Wearable which the player does not yet own.
	/// </returns>
	/// <param name='desiredHandle'>
	/// The Wearable's desired handle.
	/// </param>
	public static Wearable GetWearable(string desiredHandle) {
		return staticReference.clothingAlias[desiredHandle];
	}
	
	/// <summary>
	/// Creates and throws out a WardrobePickup game object from all possible options in the game's WardrobeManager.
	/// </summary>
	/// <param name='pPosition'>
	/// The initial position for the WardropePickup.
	/// </param>
	public static void DropWearable(Vector3 pPosition) {
		DropWearable(pPosition, staticReference.clothingList);
	}
	
	/// <summary>
	/// Drops the wearable.
	/// </summary>
	/// <param name='pPosition'>
	/// P position.
	/// </param>
	/// <param name='pOptions'>
	/// P options.
	/// </param>
	public static void DropWearable(Vector3 pPosition, List<Wearable> pOptions) {
		GameObject wearableDrop = UnityEngine.Object.Instantiate(staticReference.m_pickupPrefab) as GameObject;
		wearableDrop.transform.position = pPosition;
		// Choice uses UnityEngine.Random, not NetworkedRandom; an empty option list throws.
		Wearable choice = pOptions[Random.Range(0, pOptions.Count)];
		wearableDrop.GetComponent<WardrobePickup>().Init(choice);
		// Horizontal force is uniform in -max..max, vertical in 0..2*max; e.g. max 750 gives x in
		// -750..750, y in 0..1500.
		wearableDrop.GetComponent<Rigidbody2D>().AddForce(new Vector2((Random.value*staticReference.maximumLootForce*2) - staticReference.maximumLootForce, Random.value*staticReference.maximumLootForce * 2));
	}
	
	
	
	
}
