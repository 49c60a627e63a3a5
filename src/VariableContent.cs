/*
 * Decides whether placed content stays active: Normal content stays only when a NetworkedRandom
 * draw is at most oddsOfAppearing, and every other category is switched off outright.
 */
using UnityEngine;

[RequireComponent(typeof(GeneralRPC),typeof(NetworkView))]
public class VariableContent : MonoBehaviour {
	
	public enum eContentCategory{
		Normal,
		RidiculousTreasure,
		NonEliteEnemySpawn,
		EliteEnemySpawn,
		Destructible,
		Resource,
	};
	public eContentCategory contentCategory = eContentCategory.Normal;
	public float minimumChallengeLevel = -1;
	public float oddsOfAppearing = 0.5f;
	
	public void DetermineVariance() {
		if(contentCategory == eContentCategory.Normal) {
			if(NetworkedRandom.NextFloat() > oddsOfAppearing) {
				gameObject.SetActive(false);
			}
		} else {
			gameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start () {
	}
}
