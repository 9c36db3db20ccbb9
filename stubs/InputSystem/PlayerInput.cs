// Stand-in for the Input System's PlayerInput with its "Send Messages" behaviour: while it is enabled, its default map is on, and
// each action of its actions asset that is performed (or, for a Value action, canceled) sends On<ActionName>(InputValue) to the
// scripts on its object, as SendMessage does (a method without the parameter is called too).
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] InputActionAsset m_Actions;
        [SerializeField] string m_DefaultActionMap;

        void OnEnable()
        {
            if (m_Actions == null) return;
            foreach (var map in m_Actions.actionMaps)
                foreach (var action in map.actions)
                {
                    action.performed += OnActionTriggered;
                    action.canceled += OnActionTriggered;
                }
            if (!string.IsNullOrEmpty(m_DefaultActionMap)) m_Actions.FindActionMap(m_DefaultActionMap, true).Enable();
        }

        void OnDisable()
        {
            if (m_Actions == null) return;
            foreach (var map in m_Actions.actionMaps)
                foreach (var action in map.actions)
                {
                    action.performed -= OnActionTriggered;
                    action.canceled -= OnActionTriggered;
                }
            if (!string.IsNullOrEmpty(m_DefaultActionMap)) m_Actions.FindActionMap(m_DefaultActionMap, true).Disable();
        }

        void OnActionTriggered(InputAction.CallbackContext context)
        {
            if (!(context.performed || (context.canceled && context.action.type == InputActionType.Value))) return;
            var value = new InputValue(context.action);
            string message = "On" + context.action.name;
            foreach (var script in GetComponents<MonoBehaviour>())
                if (Engine.FindMethod(script.GetType(), message, 1) != null) Engine.Send(script, message, value);
                else Engine.Send(script, message);
        }
    }
}
