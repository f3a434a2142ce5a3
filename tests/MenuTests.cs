/*
 * Drives the main menu scene: the save file round trip, camera moves between pages, the level and
 * world map, the recipe book's ranks, and mute. Each test opens the menu with StartMenu. Some
 * tests first write a save with WriteSave into the temporary data folder that Play boots the game
 * with. Buttons are given as world points that the Play helpers turn into screen pixels, and Back
 * finds a page's back button by its offset from that page's point. AssertGroup and AssertCameraAt
 * are the checks shared across tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// World positions of the main page's map, recipe book and pantry buttons.
    /// </summary>
    static readonly Vector3 mapButton = new Vector3(0, 2, 0), bookButton = new Vector3(0, -1, 0), pantryButton = new Vector3(0, -4, 0);

    /// <summary>
    /// A page's back button sits at a fixed offset from the page's camera point: 3 left, 6.5 up, 10
    /// forward.
    /// </summary>
    static Vector3 Back(Vector3 page) => page + new Vector3(-3, 6.5f, 10);

    void StartMenu()
    {
        // Half a second lets the menu scene start before the test touches it.
        Host.Load("Menu");
        Host.Wait(0.5f);
    }

    /// <summary>
    /// Writes the save as indented JSON to data.json in this test's data folder. The test that uses
    /// it writes it before StartMenu.
    /// </summary>
    void WriteSave(Data save) => File.WriteAllText(Path.Combine(data, "data.json"), JsonUtility.ToJson(save, true));

    /// <summary>
    /// A shown group must have every button active at scale one. A hidden group must have every
    /// button inactive and shrunk to scale zero.
    /// </summary>
    static void AssertGroup(List<MenuButton> group, bool shown)
    {
        foreach (MenuButton b in group)
        {
            Assert.Equal(shown, b.canActivate);
            Assert.Equal(shown ? Vector3.one : Vector3.zero, b.transform.localScale);
        }
    }

    /// <summary>
    /// Within 0.01 of the point. The failure message gives where the camera actually is.
    /// </summary>
    static void AssertCameraAt(Vector3 point) => Assert.True(Vector3.Distance(MenuCamera.Instance.transform.position, point) < 0.01f, "camera at " + MenuCamera.Instance.transform.position);

    // 14
    [Fact]
    public void LeavingTheMenuSavesAndANewMenuReadsItBack()
    {
        StartMenu();
        // The W key adds 100 fragments, as the world test checks as well.
        Host.Key(KeyCode.W);
        MenuManager.Instance.LoadLevel("Tutorial1");
        // Loading a level from the menu is what writes data.json, so the file is checked after
        // this wait.
        Host.Wait(1f);
        string file = Path.Combine(data, "data.json");
        Assert.True(File.Exists(file));
        Data saved = JsonUtility.FromJson<Data>(File.ReadAllText(file));
        Assert.Equal(100, saved.worldFragments);
        Assert.Equal(new[] { 1, 0 }, saved.worldPossesions);
        // One completion entry for each of the six levels.
        Assert.Equal(6, saved.levelCompletions.Length);

        // Boots again on the same data folder, so the next menu starts fresh but can read the file
        // written above.
        Host.Boot(data, 1);
        StartMenu();
        Assert.Equal(100, MenuManager.Instance.worldFragments);
        Assert.Equal(new[] { 1, 0 }, MenuManager.Instance.worldPossession);
        NoErrors();
    }

    // 15
    [Fact]
    public void MenuButtonsMoveTheCameraAndSwapTheGroups()
    {
        StartMenu();
        ButtonManager buttons = ButtonManager.Instance;
        AssertGroup(buttons.mainButtons, true);
        AssertGroup(buttons.mapButtons, false);
        (Vector3 button, Vector3 page, List<MenuButton> group)[] pages =
        {
            (mapButton, Menu.mapPoint, buttons.mapButtons),
            (bookButton, Menu.bookPoint, buttons.recipeBookButtons),
            (pantryButton, Menu.pantryPoint, buttons.pantryButtons),
        };
        // For each page: tap its button, wait 1.5 s for the camera, check that the page's group
        // replaced the main group, then go back and check the reverse.
        foreach ((Vector3 button, Vector3 page, List<MenuButton> group) p in pages)
        {
            Tap(p.button);
            Host.Wait(1.5f);
            AssertCameraAt(p.page);
            AssertGroup(buttons.mainButtons, false);
            AssertGroup(p.group, true);
            Tap(Back(p.page));
            Host.Wait(1.5f);
            AssertCameraAt(Menu.mainPoint);
            AssertGroup(buttons.mainButtons, true);
            AssertGroup(p.group, false);
        }
        NoErrors();
    }

    // 16
    [Fact]
    public void MapBuildsLevelsScrollsAndLoadsALevel()
    {
        // Level 0 has 2 stars and the others none. The best scores are distinct, so each can be
        // matched to its button.
        WriteSave(new Data { levelCompletions = new[] { 2, 0, 0, 0, 0, 0 }, bestScores = new[] { 10, 20, 30, 40, 50, 60 }, worldPossesions = new[] { 1, 0 } });
        StartMenu();
        Map map = Map.Instance;
        Assert.Equal(6, map.levelButtons.Count);
        // Completing level 0 leaves levels 0 and 1 unlocked and the rest locked.
        Assert.Equal(new[] { true, true, false, false, false, false }, map.levelButtons.Select(b => b.level.unlocked));
        Assert.Equal(new[] { 10, 20, 30, 40, 50, 60 }, map.levelButtons.Select(b => b.level.bestScore));
        // The text format is "Best : " followed by the score, so index 4 shows 50.
        Assert.Equal("Best : 50", map.levelButtons[4].bestScoreText.text);
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, map.levelButtons.Select(b => b.level.worldIndex));

        Tap(mapButton);
        Host.Wait(1.5f);
        float x = map.transform.position.x;
        // A 6-unit swipe from right to left must move the map left by more than 1 unit.
        Drag(Menu.mapPoint + new Vector3(3, -3, 10), Menu.mapPoint + new Vector3(-3, -3, 10));
        Host.Wait(1f);
        Assert.True(map.transform.position.x < x - 1f, "map at " + map.transform.position);

        // A locked level's button does not answer
        Tap(map.levelButtons[2].transform.position);
        Host.Wait(1f);
        Assert.False(map.levelButtons[2].larger);

        LevelButton second = map.levelButtons[1];
        // The first tap enlarges the button and centres the camera on it, within 0.01 on x. The
        // second tap on it loads that level's scene.
        Tap(second.transform.position);
        Host.Wait(1f);
        Assert.True(second.larger);
        Assert.True(Mathf.Abs(second.transform.position.x - MenuCamera.Instance.transform.position.x) < 0.01f);
        Tap(second.transform.position);
        Host.Wait(1.5f);
        Assert.Equal("Tutorial2", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    // 17
    [Fact]
    public void WorldButtonBuysTheWorldWithEnoughFragments()
    {
        StartMenu();
        Tap(mapButton);
        Host.Wait(1.5f);
        // The active button of world 1, the one that starts unowned.
        WorldButton second = FindAll<WorldButton>().Single(b => b.gameObject.activeInHierarchy && b.worldIndex == 1);
        // Swipes left at most three times while the button is still past 900 pixels on screen x.
        for (int i = 0; i < 3 && OnScreen(second.transform.position).x > 900; i++)
        {
            Drag(Menu.mapPoint + new Vector3(4, -3, 10), Menu.mapPoint + new Vector3(-4, -3, 10));
            Host.Wait(1f);
        }
        MenuManager menu = MenuManager.Instance;
        // With no fragments, the tap must buy nothing.
        Tap(second.transform.position);
        Host.Wait(0.5f);
        Assert.Equal(0, menu.worldPossession[1]);
        Assert.Equal(0, menu.worldFragments);
        Assert.False(menu.worlds[1].unlocked);

        Host.Key(KeyCode.W);
        // The fragments rise at once, while the text shows "100" only after the 2.5 s wait.
        Assert.Equal(100, menu.worldFragments);
        Host.Wait(2.5f);
        Assert.Equal("100", menu.worldFragmentText.text);
        Tap(second.transform.position);
        Host.Wait(0.5f);
        Assert.Equal(1, menu.worldPossession[1]);
        // Buying world 1 spends all 100 fragments and unlocks it.
        Assert.Equal(0, menu.worldFragments);
        Assert.True(menu.worlds[1].unlocked);
        NoErrors();
    }

    // 18
    [Fact]
    public void RecipeBookRanksRecipesAndRankButtonsFilter()
    {
        StartMenu();
        RecipeRank[] ranks = RecipeManager.Instance.recipeRanks.ToArray();
        foreach (Recipe r in Content.recipes)
        {
            // A recipe's rank is the last one in the list whose value the recipe reaches, so with
            // ranks in rising order a value between two ranks goes to the lower one.
            RecipeRank rank = ranks.Last(k => r.value >= k.value);
            RecipeCase recipeCase = rank.recipeCases.Single(c => c.recipe == r);
            Assert.Equal(rank.transform, recipeCase.transform.parent);
            Assert.Equal(rank.index, r.rankIndex);
        }
        // The number of recipe cases in each of the four ranks.
        Assert.Equal(new[] { 2, 1, 1, 1 }, ranks.Select(k => k.recipeCases.Count));

        Tap(bookButton);
        Host.Wait(1.5f);
        Vector3 rankA = RecipePage.Instance.recipeRankButtons[1].transform.position;
        // The first tap on a rank button shows only that rank. A second tap on it shows them all
        // again.
        Tap(rankA);
        Host.Wait(0.2f);
        Assert.Equal(new[] { false, true, false, false }, ranks.Select(k => k.gameObject.activeSelf));
        Tap(rankA);
        Host.Wait(0.2f);
        Assert.All(ranks, k => Assert.True(k.gameObject.activeSelf));
        NoErrors();
    }

    // 19
    [Fact]
    public void MuteSilencesEveryAudioSourceAndShowsIt()
    {
        StartMenu();
        MenuMuteButton button = Find<MenuMuteButton>();
        // Press fails the test if the mute button is not on screen.
        Press("MenuMuteButton");
        Host.Wait(0.1f);
        AudioSource[] sources = FindAll<AudioSource>();
        Assert.NotEmpty(sources);
        // Every AudioSource in the scene must be muted, not only the menu's music.
        Assert.All(sources, a => Assert.True(a.mute));
        Assert.Same(button.mutedSprite, button.GetComponent<UnityEngine.UI.Image>().sprite);
        NoErrors();
    }
}
