/*
 * Posts the sound enum's name as a Wwise event on this object instead of going through
 * SoundManager.
 */
using UnityEngine;

public class ButtonSoundComponent_WithoutSoundManager : ButtonSoundComponent
{
    protected override void PlaySound(SfxEnum key)
    {
        AkSoundEngine.PostEvent(key.ToString(), gameObject);
    }
}
