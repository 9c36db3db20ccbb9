/*
 * Exposes a static event that ApplySetting raises for every listener; Awake stores the most recent
 * instance in current.
 */
using UnityEngine;

public class GameMenuEvents : MonoBehaviour
{
    public static GameMenuEvents current;

    public delegate void ClickApplySetting();

    public static event ClickApplySetting OnclickApplySetting;

    private void Awake()
    {
        current = this;
    }

    public void ApplySetting()
    {
        OnclickApplySetting?.Invoke();
    }
}
