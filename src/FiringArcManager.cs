/*
 * Keeps a fixed pool of four firing-arc objects and binds them to airships on demand. Start clones
 * the template four times, inactive. Registering takes the slot already bound to that ship or else
 * the first free one, binds and activates it, and applies the MaterialPreset whose key matches
 * ("player" or "enemy"). Unregistering unbinds and hides the slot. The public methods choose which
 * ships to cover: the player's ship, its allies, or GameManager's enemy ships.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
public class FiringArcManager : MonoBehaviour
{
    /// <summary>
    /// Set on every Awake, so the last instance to wake wins.
    /// </summary>
    public static FiringArcManager inst;
    [SerializeField] private Transform firingArcTemplate;
    private List<Transform> firingArcList = new List<Transform>();
    public List<string> debug = new List<string>();

    [SerializeField] [Header("Template Setup")] private MaterialPreset[] materialPreset;
    
    /// <summary>
    /// Pool size. Once all four slots are bound, further ships get no arc.
    /// </summary>
    const int maxFiringArc = 4;

    /// <summary>
    /// Colours and line size applied to an arc, selected by key.
    /// </summary>
    [System.Serializable]
    public class MaterialPreset
    {
        public string key;
        public Color bgColor;
        public Color baseColor;
        public Color lineColor;
        public float lineSize;
    }

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        for (int i = 0; i < maxFiringArc; i++)
        {
            Transform firingArc = Instantiate(firingArcTemplate, transform);
            firingArc.gameObject.SetActive(false);
            firingArcList.Add(firingArc);
        }
    }

    /// <summary>
    /// Hiding clears the player's arc and the enemy arcs but leaves allied arcs in place.
    /// </summary>
    public void ShowFiringArc(bool toShow)
    {
        if (toShow)
        { ShowPlayerFiringArc(); }
        else
        { DisablePlayerFiringArc(); DisableEnemyFleetFiringArc(); }
    }

    public void DisableEnemyFleetFiringArc()
    {
        if (GameManager.inst != null)
        {
            foreach (var ship in GameManager.inst.GetEnemyShips())
            {
                UnregisterFiringArcForAirship(ship);
            }
        }
    }

    /// <summary>
    /// Skips the player's own ship and null entries.
    /// </summary>
    public void EneblePlayerFleetFiringArc()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        foreach (var ship in playerShip.StateController.GetAllyShips())
        {
            if (ship != playerShip && ship != null)
            {
                RegisterFiringArcForAirship(ship, "player");
            }
        }
    }

    public void DisablePlayerFleetFiringArc()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        foreach (var ship in playerShip.StateController.GetAllyShips())
        {
            if (ship != playerShip)
            {
                UnregisterFiringArcForAirship(ship);
            }
        }
    }

    public void DisablePlayerFiringArc()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        UnregisterFiringArcForAirship(playerShip);
    }

    public void ShowEnemyFleetFiringArc()
    {
        if (GameManager.inst != null)
        {
            foreach (var ship in GameManager.inst.GetEnemyShips())
            {
                if (ship != null)
                { RegisterFiringArcForAirship(ship, "enemy"); }
            }
        }
    }

    public void ShowPlayerFiringArc()
    {
        Airship playerShip = PlayerManager.Inst.Airship.GetPlayerShip();
        RegisterFiringArcForAirship(playerShip, "player");
    }

    /// <summary>
    /// Returns without effect for a null ship or a full pool. If no preset key matches, the slot
    /// keeps the colours from its previous use.
    /// </summary>
    private void RegisterFiringArcForAirship(Airship airship,string presetString = "")
    {
        if (airship == null)
            return;
        
        // Duplicate calls for the same ship unbind and rebind the slot already bound to it.
        FiringArcComponent fac = GetFiringArcWithBindedShip(airship);
        if (fac != null)
            fac.UnbindShip();
        else
            fac = GetUnoccupyFiringArc();

        if (fac == null)
            return;

        fac.BindShip(airship);
        fac.gameObject.SetActive(true);
        
        if (!string.IsNullOrEmpty(presetString))
        {
            // The first preset with a matching key is used; later ones with the same key are
            // ignored.
            MaterialPreset preset = materialPreset.FirstOrDefault(k => k.key == presetString);
            if (preset != null)
            {
                fac.SetupMaterialPreset(preset.bgColor, preset.baseColor, preset.lineColor, preset.lineSize);
            }
        }
    }

    private void UnregisterFiringArcForAirship(Airship airship)
    {
        FiringArcComponent fac = GetFiringArcWithBindedShip(airship);
        if (fac)
        {
            fac.UnbindShip();
            fac.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A slot is free when its component's airship is null, and the first free one in creation
    /// order is returned. Every pooled clone is expected to carry a FiringArcComponent.
    /// </summary>
    private FiringArcComponent GetUnoccupyFiringArc()
    {
        for (int i = 0; i < firingArcList.Count; i++)
        {
            FiringArcComponent fac = firingArcList[i].GetComponent<FiringArcComponent>();
            if (fac.airship == null)
            {
                return fac;
            }
        }

        return null;
    }

    private FiringArcComponent GetFiringArcWithBindedShip(Airship airship)
    {
        for (int i = 0; i < firingArcList.Count; i++)
        {
            FiringArcComponent fac = firingArcList[i].GetComponent<FiringArcComponent>();
            if (fac != null && fac.airship == airship)
            {
                return fac;
            }
        }

        return null;
    }
}
