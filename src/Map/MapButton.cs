/*
 * Moves the camera to the map after a 0.1 s wait and swaps the main menu buttons for the map
 * buttons.
 */
using UnityEngine;

public class MapButton : MenuButton {

    public override void Activate() {
        base.Activate();
        GoToMap();
    }

    public void GoToMap() {
        MenuCamera.Instance.MoveToPosition(MenuCamera.Instance.mapT.position, 0.1f);
        ButtonManager.Instance.ShrinkAllButtons(MenuType.main, 0f);
        ButtonManager.Instance.GrowAllButtons(MenuType.map, 0.3f);
    }
}
