using UnityEngine;

public class DirectorBud : MonoBehaviour
{
    void Start() {
        UpdateAnimMoveSpeed(0f);
        GetComponent<DestructibleComponent>().OnKilled += EnableMeanEnding;
    }

    /// <summary>
    /// Runs once because it unsubscribes itself first.
    /// </summary>
    void EnableMeanEnding() {
        // make sure we have disabled this once
        GetComponent<DestructibleComponent>().OnKilled -= EnableMeanEnding;
        // kill the existing animation parts
        GetComponent<Animator>().enabled = false;
        
        // Makes the body parts physics-driven so they fall apart when the Animator stops.
        foreach (var rigidBody in GetComponentsInChildren<Rigidbody2D>()) {
            rigidBody.isKinematic = false;
        }

        // check to see if the child Corpse script has anything to do
        var corpse = GetComponentInChildren<Corpse>();
        if (corpse) {
            // Sent to the Corpse, which applies it as an impulse on the next FixedUpdate.
            corpse.Launch(new Vector2(20, -5f));
        }

        if (null != QuestManager.staticReference) {
            // Tells QuestManager to use the mean ending, if one exists.
            QuestManager.staticReference.m_useMeanEnding = true;
        }
    }
    void UpdateAnimMoveSpeed (float pValue) {
        GetComponent<Animator>().SetFloat("speed", pValue);
    }
}
