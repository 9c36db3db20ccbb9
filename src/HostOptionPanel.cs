/*
 * Shows a host menu for one lobby player. OpenPopup remembers the target, the two buttons send
 * that player an RPC to move to observers or disconnect, and closing clears the target, so presses
 * only work between open and close.
 */
using UnityEngine;

public class HostOptionPanel : BaseFullScreenPopup
{
    private PVPPlayerLobby currentPlayer;

    private RectTransform rect;

    protected override void Awake() {
        base.Awake();
        rect = GetComponent<RectTransform>();
    }

    public void OpenPopup(PVPPlayerLobby playerLobby) {
        mainUiTransition.PlayTransitionIn();
        base.OpenPopup();
        currentPlayer = playerLobby;
    }

    public override void ClosePopup() {
        mainUiTransition.PlayTransitionOut();
        base.ClosePopup();
        currentPlayer = null;
    }

    /// <summary>
    /// Writes through the RectTransform cached in Awake; the caller passes a world position.
    /// </summary>
    public void SetPosistion(Vector3 pos) {
        rect.position = pos;
    }

    public void OnPressMoveToObserver() {
        currentPlayer.RPC_MoveToObserver();
        ClosePopup();
    }

    public void OnPressKick() {
        currentPlayer.RPC_DisconnectFromServer();
        ClosePopup();
    }
}
