/*
 * A trigger volume that rewards the skater followed by the main camera. Blue gates add bonus time
 * and score. Red and black gates set the combo multiplier when the skater leaves the ground inside
 * them. Start sets the rewards from the gate type. Enter, stay and exit all run the same check, so
 * a takeoff is caught whichever callback it falls in. The triggered flag blocks repeat rewards
 * until a restart clears it. The static hit effect is shared, so each new flash replaces the last.
 */
using UnityEngine;

[AddComponentMenu("Gameplay/Time Bonus Gate")]
public class BonusGate : MonoBehaviour
{
    public GateType gateType;
    public static ScreenEffect gateHitEffect = null;

    private float timeBonus = 1f;
    private int scoreBonus = 100;
    private int jumpFromHereMultiplier = 0;
    private int landNearHereMultiplier = 0;

    private float blueGatePitch = 1f;

    private Skater skater;

    internal bool triggered = false;

    void Start()
    {
        // Gate types not listed keep the field defaults: one second of time, 100 points and no
        // multipliers.
        switch (gateType)
        {
            case GateType.Blue:
                timeBonus = 3f;
                scoreBonus = 100;
                jumpFromHereMultiplier = 0;
                landNearHereMultiplier = 0;
                break;
            case GateType.Black:
                timeBonus = 0;
                scoreBonus = 0;
                jumpFromHereMultiplier = 5;
                landNearHereMultiplier = 0;
                break;
            case GateType.Red:
                timeBonus = 0;
                scoreBonus = 0;
                jumpFromHereMultiplier = 2;
                landNearHereMultiplier = 0;
                break;
        }

        triggered = false;

        // Time and multipliers share one triggered flag, so a gate with both would pay only
        // whichever fires first.
        if (timeBonus > 0f)
        {
            if (jumpFromHereMultiplier > 0 || landNearHereMultiplier > 0)
            {
                Util.DebugLogError("gates won't work for bonus and multiplier");
            }
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        OnTriggerStay(coll);
    }

    void OnTriggerExit(Collider coll)
    {
        OnTriggerStay(coll);
    }

    void OnTriggerStay(Collider coll)
    {
        // The skater comes from the main camera's target, not from the collider, so any collider
        // inside the volume runs the check for the player's skater.
        SkaterCam cam = (SkaterCam)Camera.main.GetComponent(typeof(SkaterCam));
        Skater skater = (Skater)cam.target.GetComponent(typeof(Skater));

        bool wasTriggered = triggered;
        if (timeBonus != 0 || scoreBonus != 0)
        {
            if (!triggered)
            {
                if(SoundManager.instance != null && UISounds.instance != null)
                {
                    // The pitch rises 0.05 per gate counted by the sound manager; with a counter
                    // of 4 it is 1.2.
                    float pitch = blueGatePitch + SoundManager.instance.gateCounter*0.05f;
                    UISounds.instance.PlayUISound(UISounds.instance.bonusTime, 1f, pitch);
                }
                
                skater.tracker.flagBonusTime += timeBonus;
                skater.tracker.AddToTotalScore(scoreBonus);
                triggered = true;

                Analytics.Event("BlueGate");
            }
        }

        // Takeoff edge: in the air this frame but not last frame.
        if (skater.AirState(skater.lState) && !skater.AirState(skater.lastFrameLstate))
        {
            if (jumpFromHereMultiplier > 0)
            {
                if (!triggered)
                {
                    // This replaces the combo multiplier instead of adding to it.
                    skater.tracker.comboMultiplier = jumpFromHereMultiplier;

                    if (SoundManager.instance != null && UISounds.instance != null)
                    {
                        UISounds.instance.PlayUISound(UISounds.instance.bonusMultiplier);
                    }
                    Analytics.Event("RedGate");
                }

                triggered = true;
            }
        }

        // Landing edge: on the ground this frame after being in the air last frame. This path adds
        // to the multiplier.
        if (!skater.AirState(skater.lState) && skater.AirState(skater.lastFrameLstate))
        {
            if (landNearHereMultiplier > 0)
            {
                if (!triggered)
                {
                    skater.tracker.comboMultiplier += landNearHereMultiplier;

                    if (SoundManager.instance != null && UISounds.instance != null)
                    {
                        UISounds.instance.PlayUISound(UISounds.instance.bonusMultiplier);
                    }

                    if (jumpFromHereMultiplier == 2)
                    {
                        Analytics.Event("RedGate");
                    }
                    if (jumpFromHereMultiplier == 5)
                    {
                        Analytics.Event("BlackGate");
                    }
                }
                triggered = true;
            }
        }

        //Flash screen when hit
        if (triggered && !wasTriggered)
        {
            // Only the frame the flag flips gets a flash. The previous effect is destroyed first
            // because one static field holds it for all gates.
            ScreenEffect.DestroyEffect(gateHitEffect);

            switch (gateType)
            {
                case GateType.Blue:
                    gateHitEffect = ScreenEffect.CreateEffect("UI_GateFlags_Blue");
                    if (SoundManager.instance!=null)
                    {
                        // Blue gates also advance the sound manager's counter, which raises the
                        // pitch for the next blue gate.
                        SoundManager.instance.gateTriggered = true;
                        SoundManager.instance.gateTimer=0f;
                        SoundManager.instance.gateCounter++;
                    }

                    break;
                case GateType.Black:
                    gateHitEffect = ScreenEffect.CreateEffect("UI_GateFlags_Black");
                    break;
                case GateType.Red:
                    gateHitEffect = ScreenEffect.CreateEffect("UI_GateFlags_Red");
                    break;
            }
        }
    }
}
