/*
 * Tells the scene's game logic when the object tagged Player enters this trigger, and the logic
 * then lifts the curses of all held idols.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crate : MonoBehaviour
{
    private IdolGameLogic logic;

    private void Awake()
    {
        logic = GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            logic.TouchedCrate();
        }
    }
}
