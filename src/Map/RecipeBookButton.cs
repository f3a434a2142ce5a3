/*
 * Pans the camera to the recipe book, swaps the main menu buttons for the recipe book buttons, and
 * starts showing the rank buttons.
 */
using UnityEngine;

public class RecipeBookButton : MenuButton {

    public override void Activate() {
        base.Activate();
        GoToRecipeBook();
    }

    public void GoToRecipeBook() {
        MenuCamera.Instance.MoveToPosition(MenuCamera.Instance.recipeBookT.position);
        ButtonManager.Instance.ShrinkAllButtons(MenuType.main, 0f);
        ButtonManager.Instance.GrowAllButtons(MenuType.recipeBook, 0.3f);
        RecipePage.Instance.StartCoroutine("ShowRankButtons");
    }
}
