/*
 * Singleton that shows or hides whole groups of menu buttons. Each MenuType maps to one list, and
 * ShrinkAllButtons or GrowAllButtons start a coroutine that waits the given delay and then shrinks
 * or grows that list. At Start the map, recipe book and pantry groups are shrunk, leaving the main
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonManager : MonoBehaviour
{
    public List<MenuButton> mainButtons;
    public List<MenuButton> mapButtons;
    public List<MenuButton> recipeBookButtons;
    public List<MenuButton> pantryButtons;
    
    public Color lockedStarColor;
    public Color unlockedStarColor;
    
    public Color invisibleColor;

    public static ButtonManager Instance;
    public float buttonLargerScale;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ShrinkAllButtons(MenuType.map, 0f);
        ShrinkAllButtons(MenuType.recipeBook, 0f);
        ShrinkAllButtons(MenuType.pantry, 0f);
    }

    /// <summary>
    /// A MenuType not listed here does nothing.
    /// </summary>
    public void ShrinkAllButtons(MenuType type, float delay)
    {
        if (type == MenuType.main)
        {
            StartCoroutine(ShrinkAllCoroutine(mainButtons, delay));
        }
        else if (type == MenuType.map)
        {
            StartCoroutine(ShrinkAllCoroutine(mapButtons, delay));
        }
        else if (type == MenuType.recipeBook)
        {
            StartCoroutine(ShrinkAllCoroutine(recipeBookButtons, delay));
        }
        else if (type == MenuType.pantry)
        {
            StartCoroutine(ShrinkAllCoroutine(pantryButtons, delay));
        }
    }

    private IEnumerator ShrinkAllCoroutine(List<MenuButton> buttons, float delay)
    {
        yield return new WaitForSeconds(delay);
        foreach (var button in buttons)
        {
            // canActivate is the filter: shrinking touches only buttons that have it set, and
            // GrowAllCoroutine grows only those that don't.
            if (button.canActivate)
            {
                button.Shrink();
            }
        }
    }

    public void GrowAllButtons(MenuType type, float delay)
    {
        if (type == MenuType.main)
        {
            StartCoroutine(GrowAllCoroutine(mainButtons, delay));
        }
        else if (type == MenuType.map)
        {
            StartCoroutine(GrowAllCoroutine(mapButtons, delay));
        }
        else if (type == MenuType.recipeBook)
        {
            StartCoroutine(GrowAllCoroutine(recipeBookButtons, delay));
        }
        else if (type == MenuType.pantry)
        {
            StartCoroutine(GrowAllCoroutine(pantryButtons, delay));
        }
    }

    private IEnumerator GrowAllCoroutine(List<MenuButton> buttons, float delay)
    {
        yield return new WaitForSeconds(delay);
        foreach (var button in buttons)
        {
            if (!button.canActivate)
            {
                button.Grow();
            }
        }
    }
}
