/*
 * One configurable curse on an idol. applyEffect announces curseText and, for the types with a
 * case, subscribes an Enforce handler to a player event or to the static candle or puddle event;
 * removeEffect announces absolveText and unsubscribes the same handler. A handler that sees its
 * rule broken calls idol.ThrowLightning. The jump timer also needs Heartbeat, which the idol's
 * coroutine drives.
 */
using System;
using UnityEngine;

[Serializable]
public class IdolEffect
{
    public enum Effect
    {
        NO_JUMPING,
        NO_FALLING,
        NO_CROUCHING,
        NO_CLIMBING,
        NO_WATER,
        NO_IDLE,
        JUMP_EVERY_X_SECONDS,
        NO_LIT_CANDLE,
        NO_UNLIT_CANDLE,
        NO_SPLASHING_IN_PUDDLES,
        MUST_SPLASH_IN_PUDDLES,
    }

    public Effect effectType;
    public string curseText;
    public string absolveText;
    public string description;
    /// <summary>
    /// For JUMP_EVERY_X_SECONDS, arg1 is the allowed gap in seconds between landings.
    /// </summary>
    public float arg1;
    public float arg2;
    public float arg3;
    /// <summary>
    /// Set in applyEffect and read by removeEffect, so removal must follow an apply on the same
    /// instance.
    /// </summary>
    private IdolGameLogic logic;
    private Idol idol;
    private PlayerMovement player;

    public void applyEffect(Idol idol, PlayerMovement player)
    {
        this.idol = idol;
        this.player = player;
        logic = GameObject.FindGameObjectWithTag("GameController").GetComponent<IdolGameLogic>();
        logic.Announce(curseText);
        switch (effectType)
        {
            case Effect.NO_JUMPING:
                player.onJumped += EnforceNoJumping;
                break;
            case Effect.NO_FALLING:
                player.onFall += EnforceNoFalling;
                break;
            case Effect.JUMP_EVERY_X_SECONDS:
                // Starts the timer at curse time, so the first deadline is arg1 seconds from now.
                timeOfLastJump = Time.time;
                player.onJumped += EnforceJumpEveryXSeconds;
                break;
            case Effect.NO_LIT_CANDLE:
                Candle.onLeaveCandle += EnforceNoLitCandle;
                break;
            case Effect.NO_UNLIT_CANDLE:
                Candle.onLeaveCandle += EnforceNoUnlitCandle;
                break;
            case Effect.NO_SPLASHING_IN_PUDDLES:
                PuddleNear.onLeavePuddle += EnforceNoSplashPuddle;
                break;
            case Effect.MUST_SPLASH_IN_PUDDLES:
                PuddleNear.onLeavePuddle += EnforceMustSplashPuddle;
                break;
        }
    }

    public void removeEffect(Idol idol, PlayerMovement player)
    {
        logic.Announce(absolveText);
        switch (effectType)
        {
            case Effect.NO_JUMPING:
                // Unsubscribing works only on the same player instance that applyEffect subscribed
                // to.
                player.onJumped -= EnforceNoJumping;
                break;
            case Effect.NO_FALLING:
                player.onFall -= EnforceNoFalling;
                break;
            case Effect.JUMP_EVERY_X_SECONDS:
                player.onJumped -= EnforceJumpEveryXSeconds;
                break;
            case Effect.NO_LIT_CANDLE:
                Candle.onLeaveCandle -= EnforceNoLitCandle;
                break;
            case Effect.NO_UNLIT_CANDLE:
                Candle.onLeaveCandle -= EnforceNoUnlitCandle;
                break;
            case Effect.NO_SPLASHING_IN_PUDDLES:
                PuddleNear.onLeavePuddle -= EnforceNoSplashPuddle;
                break;
            case Effect.MUST_SPLASH_IN_PUDDLES:
                PuddleNear.onLeavePuddle -= EnforceMustSplashPuddle;
                break;
        }
    }



    private void EnforceNoSplashPuddle(bool splashed)
    {
        if (splashed)
        {
            idol.ThrowLightning("Splashing offends me, die!");
        }
    }

    private void EnforceMustSplashPuddle(bool splashed)
    {
        if (!splashed)
        {
            idol.ThrowLightning("The touch of water is divine, to ignore it an insult!");
        }
    }
    
    private void EnforceNoJumping(float height)
    {
        idol.ThrowLightning("Grounded are my followers!");
    }

    private void EnforceNoFalling(float height)
    {
        Debug.Log("Fallen: "+height);
        // Only drops of more than one unit are punished: a 0.8 fall passes, while a 1.5 fall
        // throws lightning.
        if (height > 1)
        {
            idol.ThrowLightning("Do not tumble in my sight!");
        }
    }

    private float timeOfLastJump; 
    /// <summary>
    /// Subscribed to onJumped, which fires on landing, so the timer restarts when a jump ends, not
    /// when it starts.
    /// </summary>
    private void EnforceJumpEveryXSeconds(float height)
    {
        timeOfLastJump = Time.time;
    }

    private void EnforceJumpEveryXSeconds_Heartbeat()
    {
        if (effectType != Effect.JUMP_EVERY_X_SECONDS)
        {
            return;
        }
        // With arg1 = 5 and a landing at 10 s, the bolt comes once time passes 15 s; the timer
        // then resets, so staying grounded draws a bolt every 5 s.
        if (Time.time - timeOfLastJump > this.arg1)
        {
            timeOfLastJump = Time.time;
            Debug.Log("EnforceJumpEveryXSeconds_Heartbeat: timeout!");
            idol.ThrowLightning("Take to the air, peon!");
        }
    }

    private void EnforceNoLitCandle(bool burning)
    {
        // burning is the flag that Candle passes when it raises onLeaveCandle.
        if (burning)
        {
            idol.ThrowLightning("Darken my way, fool!");
        }
    }

    private void EnforceNoUnlitCandle(bool burning)
    {
        if (!burning)
        {
            idol.ThrowLightning("Light for my passing, ant!");
        }
    }
    

    /// <summary>
    /// Called by the idol's heartbeat coroutine; only the jump timer uses it, and every other type
    /// returns at once.
    /// </summary>
    public void Heartbeat()
    {
        EnforceJumpEveryXSeconds_Heartbeat();
    }


}
