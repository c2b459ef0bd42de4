/*
 * When the player leaves this trigger, raises the static onLeavePuddle event with the sibling
 * splash's splashedInIt flag, then clears that flag for the next visit.
 */
using UnityEngine;

public class PuddleNear : MonoBehaviour {

    public delegate void LeavePuddle(bool splashedInIt);
    public static LeavePuddle onLeavePuddle;
    private PuddleSplash splash;

    void Awake()
    {
        splash = transform.parent.GetComponentInChildren<PuddleSplash>();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            if (onLeavePuddle != null)
            {
                onLeavePuddle(splash.splashedInIt);
            }
            splash.splashedInIt = false;
        }
    }
}
