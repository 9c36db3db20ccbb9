using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EscortCommandGroup : MonoBehaviour
{
    [SerializeField]
    private List<Button> hidingCommands;
    // Start is called before the first frame update
    void Start()
    {
        // Buttons keep their scene state unless the debug console is present.
        if (DebugConsoleManager.Inst != null)
        {
            SetupEnableCommandButton(DebugConsoleManager.Inst.IsShowAllEscordCommand);
        }
    }

    // Update is called once per frame
    void Update()
    {
                
    }

    public void SetupEnableCommandButton( bool enable)
    {
        foreach ( var c in hidingCommands )
        {
            c.gameObject.SetActive( enable );
        }
    }
}
