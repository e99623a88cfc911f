/*
 * On contact, hands itself to the player's tutorial popup and reports PopupTutorial.
 */
using UnityEngine;

public class OnTrackPopupTutorial : OnTrack {
    public TouchGestures.GestureTypes GestureToShow;
    public string PopupText;
    private bool Completed;
    public bool LockInputOnDismiss = true;

    public override Player.CollideReactions PlayerCollided(Player player) {
        Player.Instance.ShowTutorialPopup(this);
        return Player.CollideReactions.PopupTutorial;
    }
}
