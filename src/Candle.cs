using UnityEngine;

/// <summary>
/// A candle the player can light or snuff by keypress. When the player leaves it, this reports
/// whether it was left burning.
/// </summary>
public class Candle : MonoBehaviour, IInteractable
{
    public delegate void LeaveCandle(bool burning);
    /// <summary>
    /// Static, so one subscriber hears every candle in the scene.
    /// </summary>
    public static LeaveCandle onLeaveCandle;
    public bool burning;

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            if (onLeaveCandle != null)
            {
                onLeaveCandle(burning);
            }
        }
    }

    public void Interact()
    {
        burning = !burning;
    }

    public string getInteractVerb()
    {
        return burning ? "Snuff Candle?" : "Light Candle?";
    }
}
