/*
 * Builds and lays out the recipe book: one case is cloned from a template for each recipe under
 * each rank, and the ranks are stacked vertically by accumulated offsets. InitializePage must run
 * first, since it fills each rank's case list and distance, which PlaceAllRanks and PutRankOnTop
 * later read. Those two methods reset the page to the scroller's minimum Y and adjust the
 * scroller's maximum Y. PlaceAllRanks shows every rank at its stored offset, and PutRankOnTop
 * shows only the chosen rank, placed at the top. The rank buttons panel slides in after a delay
 * and slides out on request.
 */
using DG.Tweening;
using PathCreation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RecipePage : MonoBehaviour
{
    public static RecipePage Instance;
    public float recipeCasesDistance = 0;
    public GameObject recipeCase;
    public float bRecipeCasesDistance = 0;
    public float aRecipeCasesDistance = 0;
    public float sRecipeCasesDistance = 0;
    public float sssRecipeCasesDistance = 0;
    public float iconDistance = 0;

    public List<RecipeRankButton> recipeRankButtons;

    private GameObject newCase;
    /// <summary>
    /// Running case counter shared with CreateCasesForRecipeList; it is reset for each rank so that
    /// case spacing and list indexing restart at zero.
    /// </summary>
    private int i;
    private RecipeRank lastRank;
    private void Awake()
    {
        Instance = this;

    }

    public RectTransform rankButtons;
    public Vector2 rankButtonsPosition;
    public Vector2 rankButtonsHiddenPosition;
    public float rankButtonsShowingDelay;
    public void InitializePage()
    {

        lastRank = new RecipeRank();
        lastRank.recipeCases = new List<RecipeCase>();
        foreach (RecipeRank rr in RecipeManager.Instance.recipeRanks)
        {
            rr.recipeCases = new List<RecipeCase>();
            i = 0;
            CreateCasesForRecipeList(rr.recipes, rr.recipeCases, rr.transform);
         
            // Each rank sits below the previous one by that rank's case count times the spacing.
            // For example, a previous rank with 3 cases at distance -2 and a spacing of 1 gives
            // -5. The first rank is measured against an empty placeholder at distance 0.
            rr.distance = lastRank.recipeCases.Count * -recipeCasesDistance + lastRank.distance;
            rr.transform.position += new Vector3(0, rr.distance, 0);
            lastRank = rr;
        }

        // The scroll limit spans every recipe at the case spacing, less a fixed 4 units.
        GetComponent<VerticalScroller>().maxY = RecipeManager.Instance.recipes.Count * recipeCasesDistance - 4;
        recipeCase.SetActive(false);

    }

    public void PlaceAllRanks()
    {
        transform.position = new Vector3(transform.position.x, GetComponent<VerticalScroller>().minY, transform.position.z);
        GetComponent<VerticalScroller>().maxY = RecipeManager.Instance.recipes.Count * recipeCasesDistance - 4;

        foreach (RecipeRank rr in RecipeManager.Instance.recipeRanks)
        {
            rr.gameObject.SetActive(true);
            rr.transform.position = transform.position + new Vector3(0, rr.distance, 0);
        }
    }

    public void CreateCasesForRecipeList(List<Recipe> recipeList, List<RecipeCase> recipeCasesList, Transform casesParent)
    {
        foreach (Recipe rec in recipeList)
        {
            newCase = Instantiate(recipeCase, casesParent);
            newCase.transform.position = casesParent.transform.position + new Vector3(0, -recipeCasesDistance * i, 0);
            recipeCasesList.Add(newCase.GetComponent<RecipeCase>());
            recipeCasesList[i].Initialize(rec);
            i++;
        }
    }


    public void PutRankOnTop(int index)
    {
        transform.position = new Vector3(transform.position.x, GetComponent<VerticalScroller>().minY, transform.position.z);


        foreach (RecipeRank rr in RecipeManager.Instance.recipeRanks)
        {
            if (rr.index == index)
            {
                rr.gameObject.SetActive(true);
                rr.transform.position = transform.position;
                GetComponent<VerticalScroller>().maxY = rr.recipeCases.Count * recipeCasesDistance - 4;

            }
            else
            {
                rr.gameObject.SetActive(false);
            }
        }
    }

    public IEnumerator ShowRankButtons()
    {
        yield return new WaitForSeconds(rankButtonsShowingDelay);
        rankButtons.DOAnchorPos(rankButtonsPosition, 0.5f);
    }

    public void HideRankButtons()
    {
        StopAllCoroutines();
        rankButtons.DOAnchorPos(rankButtonsHiddenPosition, 0.5f);
    }
}
