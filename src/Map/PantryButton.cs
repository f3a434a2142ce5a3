/*
 * Pans the camera to the pantry and swaps the main menu buttons for the pantry buttons.
 */
using UnityEngine;

public class PantryButton : MenuButton {
    public override void Activate() {
        base.Activate();
        GoToPantry();
    }

    public void GoToPantry() {
        MenuCamera.Instance.MoveToPosition(MenuCamera.Instance.pantryT.position);
        ButtonManager.Instance.ShrinkAllButtons(MenuType.main, 0f);
        ButtonManager.Instance.GrowAllButtons(MenuType.pantry, 0.3f);
    }
}
