/*
 * Per-page counter values and linked toggle read by the how-to-play panel.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;
public class HowToPlayPageDetail : MonoBehaviour
{
    public int subIndex = 0;
    public int subCountMax = 0;

    public HowToPlayToggle howToPlayToggle;

}
