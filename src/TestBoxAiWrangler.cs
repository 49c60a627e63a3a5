/*
 * Test-scene setup. At start, every Character found gets a local player index counting from 1,
 * m_gunbucks of currency, and a crafted gun through its UIVending, so each one needs that
 * component. While the WardrobeManager exists, player 1's B button drops m_wearableForPickup at
 * (5, 5), or makes a default drop there when none is set.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestBoxAiWrangler : MonoBehaviour {
    public Wearable m_wearableForPickup = null;
    public int m_gunbucks = 1000;

    void Start()
    {
        Character[] characters = Object.FindObjectsOfType<Character>();
        for(int i = 0; i < characters.Length; i++)
        {
            characters[i].localPlayerIndex = i + 1;
            characters[i].GetComponent<UIVending>().SetCurrency(m_gunbucks);
            characters[i].GetComponent<UIVending>().CraftEZGun();
        }
    }

    void Update()
    {
        if(Utility.GetPlayerButtonDown("B", 1) && WardrobeManager.Exists())
        {
			if(m_wearableForPickup)
			{
                Vector3 location = new Vector2(5f, 5f);
                List<Wearable> wear = new List<Wearable>();
                wear.Add(m_wearableForPickup);
				WardrobeManager.DropWearable(location, wear);
			}
			else
			{
				WardrobeManager.DropWearable(new Vector2(5f, 5f));
			}
        }
    }
}
