/*
 * Returns the camera to the main menu, shrinks the buttons of this button's menuType, and grows
 * the main menu buttons.
 */
using UnityEngine;

public class MainMenuButton : MenuButton {

    public MenuType menuType;

    public override void Activate() {

        base.Activate();

        MenuCamera.Instance.MoveToPosition(MenuCamera.Instance.mainMenuT.position);
        ButtonManager.Instance.ShrinkAllButtons(menuType, 0f);
        ButtonManager.Instance.GrowAllButtons(MenuType.main, 0.3f);

        // Leaving the recipe book also hides its rank buttons.
        if (menuType == MenuType.recipeBook) {
            RecipePage.Instance.HideRankButtons();
        }
    }
}
