/*
 * Tallies hits instead of reacting to them. Each hit adds to a hit count and a damage sum. A
 * coroutine logs both totals once about a second passes without a hit, then clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TargetDummyDamagableComponent : DamagableComponent
{
    protected float m_damageReportHitCount = 0;
    protected float m_damageReportDamageAmount = 0;
    protected Coroutine m_damageReportCoroutine = null;
    protected float m_timeUntilReport = 1;

    public void Damage(float amount, GameObject source, bool ignoreAttack = false, bool suppressFeedback = false)
    {
        // Each hit lifts the timer back to 1, pushing the report out: hits at 0 s and 0.5 s give a
        // report near 1.5 s. After a report the timer sits at or below 0, so the next hit restarts
        // it.
        m_timeUntilReport = m_timeUntilReport < 1 ? 1 : m_timeUntilReport;
        m_damageReportHitCount++;
        m_damageReportDamageAmount += amount;

        if(m_damageReportCoroutine == null)
        {
            m_damageReportCoroutine = StartCoroutine(Report());
        }
    }

    protected IEnumerator Report()
    {
        while (m_timeUntilReport > 0)
        {
            m_timeUntilReport -= Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();

        }

        Debug.LogError("TARGET DUMMY DAMAGE REPORT");
        Debug.LogError(string.Format("{0} hits, {1} damage", m_damageReportHitCount, m_damageReportDamageAmount));
        m_damageReportHitCount = 0;
        m_damageReportDamageAmount = 0;

        m_damageReportCoroutine = null;
    }
}
