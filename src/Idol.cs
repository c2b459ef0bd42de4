/*
 * An idol's curse. Collecting it applies each listed effect to the player, shows the idol's name
 * and effect descriptions in the shared IdolContainer panel, and starts a heartbeat coroutine for
 * the effects until a crate absolves them. Effects punish the player through ThrowLightning, which
 * flies a bolt from the idol's UI icon to the player and costs one health point when it arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Idol : MonoBehaviour, IInteractable
{
    public string idolName;
    public IdolEffect[] effects;
    public Transform lightningSprite;
    public AudioClip lightningSound;

    private IdolGameLogic logic;
    private GameObject UI;
    private GameObject idolUIPanel;
    private AudioSource audio_source;
    private PlayerMovement player;
    private Coroutine heartbeat;

    private void Awake()
    {
        audio_source = GetComponent<AudioSource>();
        logic = GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>();
        idolUIPanel = GameObject.FindGameObjectWithTag("IdolContainer");
        UI = transform.FindChild("IdolUI").gameObject;
        UI.SetActive(false);
        // The child UI is moved under the shared panel, keeping its local layout (false), and
        // stays hidden until the idol is collected.
        UI.GetComponent<RectTransform>().SetParent(idolUIPanel.transform, false);
        HideLightning();
    }

    public void HideInGameSprite()
    {
        GetComponent<SpriteRenderer>().enabled = false;
        Vector3 p = transform.position;
        // The renderer is disabled and the idol is shifted 1000 units along x, which takes its
        // trigger away from the player while the object stays active so its coroutines keep
        // running.
        p.x -= 1000;
        transform.position = p;
    }

    public void CursePlayer(PlayerMovement player)
    {
        // Kept so that ThrowLightning can aim bolts at this player.
        this.player = player;
        Text idolUI = UI.GetComponentInChildren<Text>();
        idolUI.text = this.idolName + ": ";
        foreach (IdolEffect effect in effects)
        {            
            effect.applyEffect(this, player);
            idolUI.text += "\n" + effect.description;
        }
        UI.SetActive(true);
        heartbeat = StartCoroutine(EffectHeartbeat());
    }

    public void AbsolvePlayer(PlayerMovement player)
    {
        foreach (IdolEffect effect in effects)
        {
            effect.removeEffect(this, player);
        }
        UI.SetActive(false);
        StopCoroutine(heartbeat);
    }

    public void Interact()
    {
        logic.IdolCollected(this);
    }

    public string getInteractVerb()
    {
        return "Collect Idol?";
    }

    public void HideLightning()
    {
        lightningSprite.gameObject.SetActive(false);
    }

    public void ThrowLightning(string reason)
    {
        Image imgUI = UI.GetComponentInChildren<Image>();
        // With a null camera the icon's position is read as a screen point, then turned into a
        // world point so the bolt starts where the icon appears.
        Vector3 p1 = RectTransformUtility.WorldToScreenPoint(null, imgUI.transform.position);
        Vector3 p2 = Camera.main.ScreenToWorldPoint(p1);
        StartCoroutine(MoveLightning(p2, player.transform.position));
        // An empty reason throws the bolt without an announcement.
        if (reason != string.Empty)
        {
            logic.Announce(reason);
        }
    }
    
    private IEnumerator MoveLightning(Vector3 from, Vector3 to)
    {
        if (lightningSound != null)
        {
            audio_source.PlayOneShot(lightningSound);
        }
        lightningSprite.gameObject.SetActive(true);
        float p = 0;
        while (p < 1)
        {
            lightningSprite.position = Vector3.Lerp(from, to, p);
            // p grows by twice the frame time, so a flight lasts about half a second; the last
            // drawn point stops just short of the target.
            p += Time.deltaTime*2;
            yield return null;
        }
        HideLightning();
        // Damage lands only when the bolt arrives, one point per bolt.
        logic.TakeDamage();
    }

    private IEnumerator EffectHeartbeat()
    {
        while (true)
        {
            foreach (IdolEffect effect in effects)
            {
                effect.Heartbeat();
                // Yielding after each effect spreads them over frames: with three effects, each
                // one gets a heartbeat every fourth frame.
                yield return null;
            }
            yield return null;
        }
    }

}
