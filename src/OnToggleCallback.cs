/*
 * Delegate types for UI callbacks: closing popups, updating pages and transferring ships, plus
 * toggle changes that carry an orientation, a firing chain or an airship.
 */
using PluggableAI;

public delegate void OnCloseFacilityPopup();

public delegate void OnCloseShipRosterShipyardPopup(int selectedIndex);

public delegate void OnCloseShipsSelectionPopup(int selectedIndex);

public delegate void OnFiringChainToggleChangeValueCallback(OrientationTypes orientationType, FiringChainTypes firingChainType, bool isOn);

public delegate void OnShipBattleResultRowToggle(Airship airship);

public delegate void OnToggleChangeValueCallback(OrientationTypes orientationTypeOut);

public delegate void OnTranferShipToLocation();

public delegate void OnUpdatePage();
