/*
 * Shows the observed Character's health as a row of indicators, one per health point at start,
 * animating them out on damage and back in on heals through callbacks registered in Start.
 * Indicator i stands for health point i+1, so both callbacks read the current health to pick which
 * indicators change.
 */
using UnityEngine;
using System.Collections.Generic;


public class HealthMonitor : MonoBehaviour
{
    public Character observed;
    public GameObject indicatorPrefab;

    private List<GameObject> indicators;

    // Use this for initialization
    void Start()
    {
        if (observed == null)
        {
            Debug.LogWarning("WARNING: HealthMonitor " + name + " does not have its observed property set");
            return;
        }

        observed.RegisterDamageCallback(OnDamaged);
        observed.RegisterHealCallback(OnHealed);

        CreateIndicators();
		ApplyCamoToIndicators( observed.m_currentCamo );
    }

    void CreateIndicators()
    {
        if (!indicatorPrefab)
        {
            Debug.LogWarning("WARNING: HealthMonitor " + name + " does not have its indicatorPrefab property set");
            return;
        }

        indicators = new List<GameObject>();

        //assumes that all indicators are about same size, may be a mistake in future
        float indicatorSize = indicatorPrefab.GetComponent<SpriteRenderer>().sprite.bounds.size.x * indicatorPrefab.transform.localScale.x;

        int healthValue = (int)observed.GetHealth();
        // Centers the row on the monitor: size 1 and health 4 put the first center at -2 + 0.5 =
        // -1.5, then -0.5, 0.5 and 1.5; a z of -1 places the indicators in front.
        Vector3 spawnPoint = transform.position + new Vector3(-indicatorSize * healthValue / 2f, 0f, -1f);
        spawnPoint.x += indicatorSize / 2f;

        for (int i = 0; i < healthValue; i++)
        {
            GameObject newIndicator = Instantiate(indicatorPrefab, spawnPoint, Quaternion.identity) as GameObject;
            newIndicator.transform.parent = transform;
            indicators.Add(newIndicator);
            spawnPoint.x += indicatorSize;
        }
    }

    public void OnDamaged(float amount, GameObject source, bool ignoreAttack = false, bool suppressFeedback = false)
    {
        // Every indicator at or above the current health is boinked out, including ones already
        // out; health 2 of 4 affects indices 2 and 3.
        float startIndex = Mathf.Clamp(observed.GetHealth(), 0, indicators.Count);

        for( int i = (int)startIndex; i < indicators.Count; i += 1 ) // explicit cast can be tossed when healthvalue is always an int
        {
            indicators[i].GetComponent<BoinkComponent>().BoinkOut();
        }
    }

    public void OnHealed(float amount, GameObject healer, bool suppressFeedback = false )
    {
        // Only the newly regained range is boinked in: healing 1 up to health 3 touches index 2
        // only.
        int startIndex = (int)Mathf.Clamp(observed.GetHealth() - amount, 0, indicators.Count);
        float endIndex = Mathf.Clamp(observed.GetHealth(), 0, indicators.Count);

        for (int i = startIndex; i < (int)endIndex; i++) // explicit cast can be tossed when healthvalue is always an int
        {
            indicators[i].GetComponent<BoinkComponent>().BoinkIn();
        }
    }

	public void ApplyCamoToIndicators( WearableCamo pWearable )
    {
		// Indicators stay null when Start returned early or the prefab was missing.
		if( indicators == null )
		{
			return;
		}
        foreach( GameObject indicator in indicators )
        {
            indicator.GetComponent<CamoflaugeComponent>().ApplyCamo(pWearable);
        }
    }
}
