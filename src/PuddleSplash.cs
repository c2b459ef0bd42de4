using UnityEngine;

/// <summary>
/// The water of a puddle, inside PuddleNear's wider trigger. Records whether the player splashed in
/// it on this visit.
/// </summary>
public class PuddleSplash : MonoBehaviour
{
    public bool splashedInIt;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            splashedInIt = true;
        }
    }
}
