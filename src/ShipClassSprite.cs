/*
 * Scene-wide singleton that hands out ship class background sprites by array index.
 */
using UnityEngine;

public class ShipClassSprite : MonoBehaviour
{
    public Sprite[] shipClassBG;
    public static ShipClassSprite Inst;

    private void Awake()
    {
        Inst = this;
    }

    public Sprite GetShipClassSpriteByIndex(int index)
    {
        // Indices past the end return null, but a negative index still throws.
        if (index >= shipClassBG.Length) { return null; }

        return shipClassBG[index];
    }
}
