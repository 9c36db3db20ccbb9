/*
 * Lets a part check and spend its airship's power and ammo through the airship's resource system.
 * Each check raises the matching insufficient-resource event, and spending is a separate call.
 */
using Databox;
using UnityEngine;

public class BaseResourcePart : GenericPart
{ 
    public Airship CurrentAirship { get { return currentAirship; } set { currentAirship = value; } }

    /// <summary>
    /// Adds current power to this frame's refill and compares the sum with the request. The event
    /// is raised on every call with true when short and false when enough. Example: 5 stored plus 2
    /// refill against 8 gives false and sends true.
    /// </summary>
    protected bool IsCanConsumePower(float power)
    {
        bool isCanConsume = currentAirship.ResourceSystem.GetCurrentPower() + currentAirship.ResourceSystem.GetUpdateFramePowerRefill() >= power;

        if (CurrentAirship != null)
        {
            CurrentAirship.ShipEventSystem.onInsufficientPower?.Invoke(!isCanConsume);
        }

        return isCanConsume;
    }

    /// <summary>
    /// Works like the power check, adding this frame's ammo consume value to current ammo. The
    /// insufficient-ammo event gets the negated result.
    /// </summary>
    protected bool IsCanConsumeAmmo(float ammount)
    {
        bool isCanConsume = currentAirship.ResourceSystem.GetCurrentAmmo() + currentAirship.ResourceSystem.GetUpdateFrameConsumeAmmo( ) >= ammount;

        if (CurrentAirship != null)
        {
            CurrentAirship.ShipEventSystem.onInsufficientAmmo?.Invoke(!isCanConsume);
        }

        return isCanConsume;
    }

    protected void ConsumePower(float power)
    {
        currentAirship.ResourceSystem.ConsumePower(power);
    }

    protected void ConsumeAmmo(float amount)
    {
        currentAirship.ResourceSystem.ConsumeAmmo(amount);
    }

    public override void DestroyPart()
    {
        Destroy(gameObject);
    }
}
