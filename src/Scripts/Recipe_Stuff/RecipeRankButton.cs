/*
 * Toggle button that filters the recipe page to one rank. A click on an inactive button
 * deactivates every listed button and shows only its own rank, while a click on the active button
 * restores all ranks.
 */
using UnityEngine;

public class RecipeRankButton : MenuButton
{
    public int rankIndex;
    bool activated;

    public Sprite activeSprite;
    public Sprite passiveSprite;


    public SpriteRenderer sr;


    public void OnMouseUpAsButton()
    {
        Activate();
    }

    private void Start()
    {
        sr.sprite = passiveSprite;
    }

    public override void Activate()
    {
        SoundManager.Instance.PlaySound(SoundManager.Instance.pageTurn);


        if (activated == true)
        {
            sr.sprite = passiveSprite;

            RecipePage.Instance.PlaceAllRanks();
            activated = false;
            return;
        }

        foreach (RecipeRankButton rrb in RecipePage.Instance.recipeRankButtons)
        {
            rrb.activated = false;
            rrb.sr.sprite = rrb.passiveSprite;

        }



        sr.sprite = activeSprite;
        RecipePage.Instance.PutRankOnTop(rankIndex);
        activated = true;

    }


}
