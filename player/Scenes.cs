/*
 * Registers the game's scenes with Engine: "Menu" first, then one kitchen per Plan in list order.
 * Plan i takes Content.levels[i] and that level's name. The file also holds the builders the scene
 * code shares: the two managers, a 1080 by 1920 canvas, the opening screen, ingredient icons and
 * the daily recipe panel.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PathCreation.Examples;

// The scenes Unity would load from files, built in code: the menu at build index 0, then every level of
// MenuManager's worlds in map order (so that the next build index is the map's next level).
public static class Scenes
{
    public class Plan
    {
        public string name;
        public LevelData data;
        public int tutorial;
        /// <summary>
        /// Flags that Kitchen.Build reads for the level; tutorial stays 0 in the plans that do not
        /// set it.
        /// </summary>
        public bool hotPlate, cuttingPlate, cuttingHole, barbecue, bear, laser, fridge, eager, dailyPanel;
    }

    public static readonly List<Plan> plans = new List<Plan>();

    public static void Register()
    {
        // Cleared first so that a second Boot does not double the plans.
        plans.Clear();
        plans.Add(new Plan { tutorial = 1, hotPlate = true, cuttingPlate = true });
        plans.Add(new Plan { tutorial = 2, hotPlate = true, cuttingPlate = true });
        plans.Add(new Plan { tutorial = 3, hotPlate = true, cuttingPlate = true, fridge = true, dailyPanel = true });
        plans.Add(new Plan { hotPlate = true, cuttingHole = true, eager = true, dailyPanel = true });
        plans.Add(new Plan { barbecue = true, bear = true, cuttingPlate = true, dailyPanel = true });
        plans.Add(new Plan { laser = true, fridge = true, cuttingPlate = true, hotPlate = true, dailyPanel = true });
        Engine.AddScene("Menu", Menu.Build);
        for (int i = 0; i < plans.Count; i++)
        {
            Plan plan = plans[i];
            plan.data = Content.levels[i];
            plan.name = plan.data.name;
            // The lambda captures the loop body's own plan variable, so each scene builds from its
            // own plan.
            Engine.AddScene(plan.name, () => Kitchen.Build(plan));
        }
    }

    // DataManager and SoundManager, in every scene (the first ones are kept from scene to scene).
    public static void Managers()
    {
        new GameObject("DataManager").AddComponent<DataManager>();
        SoundManager sounds = new GameObject("SoundManager").AddComponent<SoundManager>();
        // Reads every public field of SoundManager. Each one whose value is a Sound gets a clip
        // named after the field; null values fail the pattern and are skipped.
        foreach (FieldInfo f in typeof(SoundManager).GetFields())
            if (f.GetValue(sounds) is Sound sound) sound.clips.Add(Content.Clip(f.Name, 0.3f));
    }

    public static Transform Canvas()
    {
        GameObject canvas = Kit.UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
        return canvas.transform;
    }

    public static OpeningScreen Opening(Transform canvas)
    {
        OpeningScreen opening = Kit.UI<OpeningScreen>("OpeningScreen", canvas);
        // OpeningScreen.Start puts the screen at the center; it then slides to y 3000 over 0.3
        // seconds.
        opening.openPosition = new Vector2(0, 3000);
        opening.transitionDuration = 0.3f;
        return Kit.Fill(opening);
    }

    public static IngredientIconUI IconUI(Transform parent)
    {
        IngredientIconUI icon = Kit.UI<IngredientIconUI>("Icon", parent);
        return Kit.Fill(icon);
    }

    public static DailyRecipePanel DailyPanel(Transform canvas)
    {
        DailyRecipePanel panel = Kit.UI<DailyRecipePanel>("DailyRecipePanel", canvas);
        panel.meatFamily = Content.meat;
        panel.veggieFamily = Content.veggies;
        panel.fruitFamily = Content.fruit;
        panel.meatSize = new Vector2(80, 80);
        panel.veggieSize = new Vector2(70, 70);
        panel.fruitSize = new Vector2(60, 60);
        panel.iconDistance = 90f;
        panel.firstDailyRecipe = Content.firstDailyRecipe;
        Kit.Fill(panel);
        // The skewer is a child of the panel, and its icon is built and filled under the skewer.
        DailyRecipeSkewer skewer = Kit.UI<DailyRecipeSkewer>("DailyRecipeSkewer", panel.transform);
        skewer.icon = IconUI(skewer.transform);
        skewer.iconsParent = skewer.transform;
        return panel;
    }
}
