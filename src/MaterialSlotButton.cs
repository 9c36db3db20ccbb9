/*
 * A material slot that also exposes a Button for its owner to wire click handlers to.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialSlotButton : MaterialSlotBase
{
    [SerializeField] private Button button;

    public Button Button
    {
        get { return button; }
        set { button = value; }
    }

    private void Awake()
    {
        
    }
}
