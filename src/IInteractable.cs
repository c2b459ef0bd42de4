/*
 * Something the player can act on, with the prompt text announced while in range.
 */
using UnityEngine;

interface IInteractable
{
    void Interact();
    string getInteractVerb();
}
