/*
 * Shows the day's recipe in a panel that slides in and out from the left. Start records the
 * laid-out position as open, shifts the panel 400 units left to close it, and after 0.1 s picks a
 * recipe. That recipe is firstDailyRecipe until firstDailyRecipeAccomplished is set, and after
 * that comes from RecipeManager. SetRecipe fills the labels and has DailyRecipeSkewer build the
 * icon row. CheckRecipe credits a match at most once, and the recipe is cleared five seconds
 * later. Toggle slides the panel and can advance the recipe tutorial.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;


public class DailyRecipePanel : MonoBehaviour
{
    #region Singleton

    public static DailyRecipePanel Instance;

    #endregion
    public Recipe currentRecipe;
    /// <summary>
    /// False while the slide tween runs, so Toggle ignores presses until the tween completes.
    /// </summary>
    private bool canToggle = true;

    public TextMeshProUGUI pointsText;
    public TextMeshProUGUI nameText;

    public IngredientFamily meatFamily;
    public Vector2 meatSize;
    public IngredientFamily veggieFamily;
    public Vector2 veggieSize;
    public IngredientFamily fruitFamily;
    public Vector2 fruitSize;

    public GameObject accomplishedOverlay;

    public float iconDistance;

    /// <summary>
    /// Until this is set, GetRecipe uses firstDailyRecipe instead of asking RecipeManager.
    /// </summary>
    public bool firstDailyRecipeAccomplished;
    public Recipe firstDailyRecipe;

    private RectTransform rt;
    public Vector2 openPosition;
    public Vector2 closedPosition;
    public bool dailyRecipeAccomplished;

    private bool open;

    private void Awake()
    {
        
        Instance = this;
        rt = GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start()
    {
        accomplishedOverlay.SetActive(false);
        openPosition = rt.anchoredPosition;
        // The laid-out position counts as open; the closed position, where the panel starts, is
        // 400 units to the left.
        closedPosition = openPosition - new Vector2(400, 0);
        rt.anchoredPosition = closedPosition;
        StartCoroutine("GetRecipe");
    }

    IEnumerator GetRecipe()
    {
        // Waits 0.1 scaled seconds before reading RecipeManager.Instance; if that is still null
        // and no recipe was assigned, the panel shows nothing.
        yield return new WaitForSeconds(0.1f);
        if (currentRecipe == null && RecipeManager.Instance != null)
        {
            if (!firstDailyRecipeAccomplished)
            {
                currentRecipe = firstDailyRecipe;
                dailyRecipeAccomplished = false;
            }
            else
            {
                currentRecipe = RecipeManager.Instance.ChooseDailyRecipe();
                dailyRecipeAccomplished = false;
            }
        }
        if (currentRecipe != null)
            SetRecipe(currentRecipe);
    }

    /// <summary>
    /// Returns true only when given the same Recipe as currentRecipe while it is not yet
    /// accomplished, and a match also runs AccomplishRecipe. A recipe therefore scores at most
    /// once.
    /// </summary>
    public bool CheckRecipe(Recipe recipe)
    {
        if(recipe == currentRecipe)
        {
            if(!dailyRecipeAccomplished)
            {
                AccomplishRecipe();
                return true;
            }
            return false;
        }
        return false;
    }

    public void AccomplishRecipe()
    {
        print("Recipe accomplished !");
        accomplishedOverlay.SetActive(true);
        if (!firstDailyRecipeAccomplished)
        {
            firstDailyRecipeAccomplished = true;
        }
        dailyRecipeAccomplished = true;

        // Tweens a throwaway float from 5 to 0 over 5 seconds purely as a timer. When it ends,
        // currentRecipe becomes null, and CheckRecipe returns false for any recipe until another
        // is set.
        float range = 5;
        DOTween.To(() => range, x => range = x, 0, range).OnComplete(() =>
        {
            currentRecipe = null;
        });
    }

    /// <summary>
    /// Slides between openPosition and closedPosition over 0.5 s, playing a sound when a
    /// SoundManager exists.
    /// </summary>
    public void Toggle()
    {
        if (canToggle)
        {
            if (open)
            {
                if(SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.dailyPanelClose);
                }
                canToggle = false;
                open = false;
                rt.DOAnchorPos(closedPosition, 0.5f).SetEase(Ease.OutBack, 1.01f).OnComplete(() =>
                {
                    canToggle = true;
                });
            }
            else
            {
                if (SoundManager.Instance != null)
                {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.dailyPanelOpen);
                }
                canToggle = false;
                open = true;
                rt.DOAnchorPos(openPosition, 0.5f).SetEase(Ease.OutBack, 1.01f).OnComplete(() =>
                {
                    // Opening the panel during recipe tutorial step 1 moves that tutorial on once
                    // the slide finishes.
                    if(TutorialManager.Instance != null)
                    {
                        if (TutorialManager.Instance.recipeTutorialOngoing && TutorialManager.Instance.recipeStepIndex == 1)
                        {
                            TutorialManager.Instance.RecipeTutorialNextStep();
                        }
                    }
                    canToggle = true;
                });
            }
        }
    }

    /// <summary>
    /// The labels come from the Recipe's name and value; a value of 150 gives 150 POINTS. The icon
    /// row is then rebuilt.
    /// </summary>
    public void SetRecipe(Recipe recipe)
    {
        currentRecipe = recipe;
        nameText.text = recipe.name;
        pointsText.text = recipe.value.ToString() + " POINTS";
        CreateRecipe();
    }

    public void CreateRecipe()
    {
        DailyRecipeSkewer.Instance.Create(currentRecipe.compoundIngredients);
    }

}
