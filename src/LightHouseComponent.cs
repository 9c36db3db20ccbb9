/*
 * Registers itself with TimeOfDay.Inst from Start until OnDestroy and sets the Animator's isOn
 * flag through SetAnimBool; each enable turns it on, and with no Animator both do nothing.
 */
using UnityEngine;

public class LightHouseComponent : MonoBehaviour
{
    [SerializeField] private Animator anim;
    private int isOnHash;

    private void Awake()
    {
        isOnHash = Animator.StringToHash("isOn");
    }

    private void Start()
    {
        TimeOfDay.Inst.RegisterLightHouse(this);
    }

    public void SetAnimBool(bool isOn)
    {
        if (!anim) return;
        anim.SetBool(isOnHash, isOn);
    }
    private void OnDestroy()
    {
        TimeOfDay.Inst.UnRegisterLightHouse(this);
    }

    public void OnEnable()
    {
        if (!anim) return;
        this.anim.SetBool(isOnHash, true);
    }
}
