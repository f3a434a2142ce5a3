/*
 * Builds the menu scene in code. It makes a camera whose MenuCamera gets four anchor objects, the
 * shared managers and canvas, and a ButtonManager that lists each sub-menu's collider buttons. It
 * also makes a MenuManager whose worlds follow Content.worlds in order, the scrolling Map, the
 * recipe book page with four rank buttons, the daily panel, the mute button and the opening
 * screen. Kit.Fill only gives blanks to references that are still empty, so each Fill comes after
 * that object's explicit fields are set. The explicit values are kept and only the rest become
 * blanks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// The menu scene. An orthographic camera looks along +z; the main menu is around (0, 0), the map around (0, -20),
// the recipe book around (20, 0) and the pantry around (-20, 0). Buttons carry colliders for MenuManager's raycast.
public static class Menu
{
    /// <summary>
    /// A z of -10 puts each camera point ten units in front of the z = 0 plane. Items placed with a
    /// +10 z offset land on that plane, e.g. mapPoint + (-3, 6.5, 10) = (-3, -13.5, 0).
    /// </summary>
    public static readonly Vector3 mainPoint = new Vector3(0, 0, -10);
    public static readonly Vector3 mapPoint = new Vector3(0, -20, -10);
    public static readonly Vector3 bookPoint = new Vector3(20, 0, -10);
    public static readonly Vector3 pantryPoint = new Vector3(-20, 0, -10);

    public static void Build()
    {
        GameObject cameraObject = Kit.Make("MenuCamera", null, mainPoint);
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        // The orthographic half-height is 8, so the view is 16 world units tall.
        camera.orthographicSize = 8f;
        MenuCamera menuCamera = cameraObject.AddComponent<MenuCamera>();
        // Each anchor is its own root object at the matching point; MenuCamera receives their
        // transforms, not the vectors.
        menuCamera.mainMenuT = Kit.Make("MainMenuPoint", null, mainPoint).transform;
        menuCamera.mapT = Kit.Make("MapPoint", null, mapPoint).transform;
        menuCamera.recipeBookT = Kit.Make("RecipeBookPoint", null, bookPoint).transform;
        menuCamera.pantryT = Kit.Make("PantryPoint", null, pantryPoint).transform;
        menuCamera.standardSpeed = 0.02f;

        Scenes.Managers();
        Transform canvas = Scenes.Canvas();

        ButtonManager buttons = Kit.Make<ButtonManager>("ButtonManager", null, Vector3.zero);
        buttons.lockedStarColor = Color.black;
        buttons.unlockedStarColor = Color.white;
        buttons.buttonLargerScale = 1.3f;
        // The three main buttons stack three units apart at y = 2, -1 and -4. Their 1.2-tall boxes
        // leave 1.8 units between them.
        buttons.mainButtons.Add(Button<MapButton>("MapButton", new Vector3(0, 2, 0)));
        buttons.mainButtons.Add(Button<RecipeBookButton>("RecipeBookButton", new Vector3(0, -1, 0)));
        buttons.mainButtons.Add(Button<PantryButton>("PantryButton", new Vector3(0, -4, 0)));
        // Each sub-menu gets one back button at the upper left of its view. For the map that is
        // (0, -20, -10) + (-3, 6.5, 10) = (-3, -13.5, 0).
        buttons.mapButtons.Add(Back(MenuType.map, mapPoint + new Vector3(-3, 6.5f, 10)));
        buttons.recipeBookButtons.Add(Back(MenuType.recipeBook, bookPoint + new Vector3(-3, 6.5f, 10)));
        buttons.pantryButtons.Add(Back(MenuType.pantry, pantryPoint + new Vector3(-3, 6.5f, 10)));

        MenuManager menu = Kit.Make<MenuManager>("MenuManager", null, Vector3.zero);
        // One World per Content.worlds entry, in the same order, each with blank sprites and one
        // Level per listed name.
        foreach ((int price, string[] levels) w in Content.worlds)
        {
            World world = new World { price = w.price, sprite = new Sprite(), greySprite = new Sprite(), levels = new List<Level>() };
            foreach (string levelName in w.levels) world.levels.Add(new Level { levelName = levelName });
            menu.worlds.Add(world);
        }
        menu.worldButtonBoughtZPosition = 0.5f;
        menu.ticketsAddedNumber = 1f;
        menu.worldFragmentsAddedNumber = 1f;
        menu.loadingDelay = 0.5f;
        // Runs after the worlds and numbers are set, so only references still null get blank
        // objects.
        Kit.Fill(menu);

        Map map = Kit.Make<Map>("Map", null, mapPoint + Vector3.forward * 10);
        map.levelButton = Prefabs.levelButton;
        map.levelButtonDistance = 2.5f;
        map.worldDistance = 2f;
        map.minX = -16f;
        map.maxX = 0f;
        // With mapPoint.y = -20, the vertical scroll range is -26 to -15.
        map.scrollMinY = mapPoint.y - 6f;
        map.scrollMaxY = mapPoint.y + 5f;
        map.scrollSpeed = 0.5f;
        map.smoothSpeed = 0.05f;
        map.decayingMultiplier = 0.9f;
        // The curve falls linearly from 0.3 at 10 to 0 at 11; an input of 10.5 gives 0.15.
        map.buttonSizeBonusCurve = AnimationCurve.Linear(10f, 0.3f, 11f, 0f);
        // One level-button sprite and one world-button sprite per world, so both lists match the
        // world count.
        foreach ((int price, string[] levels) w in Content.worlds)
        {
            map.levelButtonsSprites.Add(new Sprite());
            map.worldButtonsSprites.Add(new Sprite());
        }
        map.worldCasesParent = Kit.Make("WorldCases", map.transform, map.transform.position).transform;
        // mapPoint + (0, 4, 10) puts the case at (0, -16, 0). The button is made there and then
        // parented with worldPositionStays true, so it stays at that world position.
        GameObject worldCase = Kit.Make("WorldCase", null, mapPoint + new Vector3(0, 4, 10));
        map.worldButton = Button<WorldButton>("WorldButton", worldCase.transform.position);
        map.worldButton.transform.SetParent(worldCase.transform, true);
        // The world button is filled before the map, so the map's Fill finds worldButton already
        // set and leaves it.
        Kit.Fill(map.worldButton);
        Kit.Fill(map);

        RecipeManager recipes = Kit.Make<RecipeManager>("RecipeManager", null, Vector3.zero);
        // A new list holding the same Recipe objects as Content.recipes. Adding to or removing
        // from it leaves Content's list unchanged.
        recipes.recipes = new List<Recipe>(Content.recipes);
        RecipePage page = Kit.Make<RecipePage>("RecipePage", null, bookPoint + new Vector3(0, 4, 10));
        VerticalScroller scroller = page.gameObject.AddComponent<VerticalScroller>();
        // The page starts at y = 4, so it scrolls between y 4 and 6 and between x 15.5 and 24.5.
        scroller.minY = page.transform.position.y;
        scroller.scrollMaxY = bookPoint.y + 6f;
        scroller.scrollMinX = bookPoint.x - 4.5f;
        scroller.scrollMaxX = bookPoint.x + 4.5f;
        scroller.scrollSpeed = 0.5f;
        scroller.smoothSpeed = 0.05f;
        scroller.decayingMultiplier = 0.9f;
        page.recipeCasesDistance = 2f;
        page.iconDistance = 0.8f;
        // These are canvas units; the hidden position is 400 units below the shown one.
        page.rankButtonsPosition = new Vector2(0, -800);
        page.rankButtonsHiddenPosition = new Vector2(0, -1200);
        page.rankButtonsShowingDelay = 0.3f;
        page.rankButtons = Kit.UI("RankButtons", canvas).GetComponent<RectTransform>();
        // Letters and values pair by index: rank 2 is "S", worth 200.
        string[] letters = { "B", "A", "S", "SSS" };
        int[] values = { 0, 100, 200, 400 };
        for (int i = 0; i < letters.Length; i++)
        {
            RecipeRank rank = Kit.Make<RecipeRank>("Rank" + letters[i], page.transform, page.transform.position);
            rank.index = i;
            rank.value = values[i];
            recipes.recipeRanks.Add(rank);
            // Rank buttons sit at x = 17, 19, 21 and 23, y = -6.5, on the z = 0 plane.
            RecipeRankButton rankButton = Button<RecipeRankButton>("RankButton" + letters[i], bookPoint + new Vector3(-3 + 2 * i, -6.5f, 10));
            rankButton.rankIndex = i;
            rankButton.GetComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 0.5f);   // two units apart: no overlap
            Kit.Fill(rankButton);
            page.recipeRankButtons.Add(rankButton);
            // Each rank button goes both in the page's list and in ButtonManager's recipe-book
            // list, after that list's back button.
            buttons.recipeBookButtons.Add(rankButton);
        }
        // A single case under the page. Its icon is filled before the case itself, so the case's
        // Fill keeps that icon.
        RecipeCase recipeCase = Kit.Make<RecipeCase>("RecipeCase", page.transform, page.transform.position);
        recipeCase.icon = Kit.Make<IngredientIcon>("Icon", recipeCase.transform, recipeCase.transform.position);
        Kit.Fill(recipeCase.icon);
        Kit.Fill(recipeCase);
        page.recipeCase = recipeCase.gameObject;

        Scenes.DailyPanel(canvas);
        // The mute button is a canvas UI Button wired to menu.Mute rather than a collider button,
        // so Host.Press can click it by name.
        MenuMuteButton mute = Kit.UI<MenuMuteButton>("MenuMuteButton", canvas);
        mute.gameObject.AddComponent<Image>();
        Kit.Fill(mute);
        Kit.Click(mute.gameObject, menu.Mute);
        // Added last, the opening screen is the canvas's last child and draws over the other
        // canvas items.
        Scenes.Opening(canvas);
    }

    /// <summary>
    /// Every menu button is a root object at the given world position with a solid 3 by 1.2 by 0.5
    /// box. The rank buttons resize theirs afterwards.
    /// </summary>
    static T Button<T>(string name, Vector3 position) where T : MenuButton
    {
        GameObject go = Kit.Make(name, null, position);
        Kit.Box(go, new Vector3(3f, 1.2f, 0.5f));
        return go.AddComponent<T>();
    }

    static MainMenuButton Back(MenuType type, Vector3 position)
    {
        // The name comes from the enum's text, e.g. MenuType.map gives "Backmap".
        MainMenuButton back = Button<MainMenuButton>("Back" + type, position);
        back.menuType = type;
        return back;
    }
}
