/*
 * Builds every ScriptableObject the game reads and keeps them in static fields and lists for the
 * scene builders. Build makes the settings, the three families, the shared wander behaviour and
 * the special behaviours, then ingredients that use them, recipes that point at those ingredients'
 * types, and levels that point at the ingredient list and the music. The order inside Build
 * matters: Add needs allIngredients and wander to exist already, RecipeOf and Level take their
 * index from how many were made before, and Level copies music, so music is set just before the
 * level loop. The small helpers each create and fill one asset.
 */
using System.Collections.Generic;
using UnityEngine;

// The game's content that Unity keeps as assets: settings, families, types, ingredients and their behaviours,
// recipes, levels and worlds. Built once, always in the same order, so that the instance ids the save holds
// stay the same from run to run. Meshes, materials, textures and sprites are blank placeholders.
public static class Content
{
    /// <summary>
    /// Each constant is used both as a GameObject layer and, shifted as 1 &lt;&lt; layer, as a mask
    /// bit; the walls layer 11 gives mask 2048.
    /// </summary>
    public const int GroundLayer = 8;
    public const int IngredientsLayer = 9;
    public const int WallsLayer = 11;
    public const int ButtonsLayer = 12;
    public const int HandlesLayer = 13;

    public static GlobalSettings settings;
    public static IngredientFamily meat, veggies, fruit;
    public static IngredientList allIngredients;
    /// <summary>
    /// Keyed by ingredient name; Add writes with the indexer, so a second ingredient with the same
    /// name would replace the first here while still getting its own entry in types and
    /// allIngredients.list.
    /// </summary>
    public static Dictionary<string, Ingredient> ingredients = new Dictionary<string, Ingredient>();
    /// <summary>
    /// One entry per Add call, in the order the ingredients are made.
    /// </summary>
    public static List<IngredientType> types = new List<IngredientType>();
    /// <summary>
    /// A recipe's index field equals its position in this list, since RecipeOf reads the count just
    /// before adding.
    /// </summary>
    public static List<Recipe> recipes = new List<Recipe>();
    /// <summary>
    /// Also the first entry of recipes, index 0.
    /// </summary>
    public static Recipe firstDailyRecipe;
    /// <summary>
    /// Filled in world order, so position and levelIndex agree: Tutorial1 to Tutorial3 are 0 to 2
    /// and Kitchen1 to Kitchen3 are 3 to 5.
    /// </summary>
    public static List<LevelData> levels = new List<LevelData>();
    public static AudioClip music;

    // Each world: its price and its levels' scene names, in map order.
    public static readonly (int price, string[] levels)[] worlds =
    {
        (0, new[] { "Tutorial1", "Tutorial2", "Tutorial3" }),
        (100, new[] { "Kitchen1", "Kitchen2", "Kitchen3" }),
    };

    /// <summary>
    /// Set on the first Build; later calls return at once, so lists are never filled twice.
    /// </summary>
    static bool built;
    /// <summary>
    /// One instance shared by every ingredient; it must exist before the first Add, which copies it
    /// into each ingredient.
    /// </summary>
    static WanderBehaviour wander;

    public static void Build()
    {
        if (built) return;
        built = true;

        settings = ScriptableObject.CreateInstance<GlobalSettings>();
        // Twelve streak scores, 10, 20 and so on up to 120; Kitchen makes one title per entry.
        for (int i = 0; i < 12; i++) settings.streakScores.Add(10 * (i + 1));
        settings.uncutMalus = 5;
        settings.uncookedMalus = 5;
        settings.eagerArmsAnimation = Arms("Eager", 2f);
        settings.panickArmsAnimation = Arms("Panic", 3f);
        settings.panickSpeed = 4f;
        settings.panickDuration = 1.5f;
        settings.panickDistance = 3f;

        // Arguments are uncut cooking, cut cooking, uncut burning, cut burning and skewer offset,
        // so meat cooks in 2.5 uncut or 1.5 cut and burns at 8 or 6.
        meat = Family("Meat", 2.5f, 1.5f, 8f, 6f, 0.1f);
        veggies = Family("Veggies", 2f, 1f, 7f, 5f, 0.05f);
        fruit = Family("Fruit", 1.5f, 1f, 6f, 5f, 0f);

        // Made directly rather than through Behaviour, so it gets no stateName here and its own
        // "Walk" arms animation.
        wander = ScriptableObject.CreateInstance<WanderBehaviour>();
        wander.name = "Wander";
        wander.frequency = 2f;
        wander.duration = 1.5f;
        wander.speed = 1.5f;
        wander.choiceMask = 1 << WallsLayer;
        wander.turnSpeed = 0.3f;
        wander.turnSmoothing = 0.2f;
        wander.armsAnimation = Arms("Walk", 2f);

        ChargeBehaviour charge = Behaviour<ChargeBehaviour>("Charge");
        charge.frequency = 6f;
        charge.playParticles = true;
        charge.hitFX = Prefabs.fx;
        charge.chargingUpTime = 1f;
        charge.speed = 6f;
        charge.pushForce = 5f;
        charge.sightDistance = 3f;
        charge.choiceMask = 1 << WallsLayer;
        // Walls and ingredients bits together: 2048 | 512 = 2560.
        charge.environmentMask = (1 << WallsLayer) | (1 << IngredientsLayer);

        CharmBehaviour charm = Behaviour<CharmBehaviour>("Charm");
        charm.frequency = 5f;
        charm.charmDistance = 1.5f;
        charm.turnSpeed = 0.3f;
        charm.kissFX = Prefabs.fx;
        charm.charmedArmsAnimation = Arms("Charmed", 1f);
        charm.charmedState = "Charmed";

        DashBehaviour dash = Behaviour<DashBehaviour>("Dash");
        dash.force = 6f;
        dash.duration = 1f;
        dash.obstacleMask = 1 << WallsLayer;

        SpikeBehaviour spike = Behaviour<SpikeBehaviour>("Spike");
        spike.frequency = 5f;
        spike.chargingUpTime = 1f;
        spike.chargingUpDistance = 2.5f;
        spike.spikeRange = 2.5f;
        spike.spikedSpeed = 3f;
        spike.spikedDuration = 1.5f;
        spike.spikeFX = Prefabs.fx;
        spike.hitFX = Prefabs.fx;
        spike.spikedAnimation = Arms("Spiked", 3f);
        spike.ingredientMask = 1 << IngredientsLayer;

        HugBehaviour hug = Behaviour<HugBehaviour>("Hug");
        hug.frequency = 5f;
        hug.hugDistance = 2f;
        hug.turnSpeed = 0.3f;
        hug.hugForce = 2f;

        ForceBehaviour force = Behaviour<ForceBehaviour>("Force");
        force.sightDistance = 2f;
        force.obstacleMask = 1 << WallsLayer;
        // The carrot's Force rules: this one covers Transformation interest within 8 units with a
        // desired distance of 1.
        force.rules.Add(new ForceRule { state = ForceState.Approach, interest = ForceInterest.Transformation, detectionDistance = 8f, desiredDistance = 1f, speed = 2f, turnSpeed = 0.2f, playParticles = true, particleType = ForceParticle.Stress });
        // The Avoid rule targets the Evil alignment within 3 units with a desired distance of 4.
        force.rules.Add(new ForceRule { state = ForceState.Avoid, interest = ForceInterest.Alignement, interestAlignement = Alignement.Evil, detectionDistance = 3f, desiredDistance = 4f, speed = 3f, turnSpeed = 0.2f, playParticles = true, particleType = ForceParticle.Crying });

        // Made directly rather than through Behaviour, so no stateName or arms animation; it goes
        // into the mushroom's passive behaviours, not its behaviours.
        ExplodeOnContactBehaviour explode = ScriptableObject.CreateInstance<ExplodeOnContactBehaviour>();
        explode.name = "ExplodeOnContact";
        explode.distance = 0.8f;

        // Must exist before the first Add, which appends each ingredient to its list.
        allIngredients = ScriptableObject.CreateInstance<IngredientList>();
        allIngredients.name = "AllIngredients";
        Ingredient beef = Add("Beef", TypeName.Beef, meat, Alignement.Evil, charge);
        beef.uncutPenalty = true;
        Add("Fig", TypeName.Fig, fruit, Alignement.Good, charm);
        Add("Salmon", TypeName.Salmon, meat, Alignement.Neutral, dash);
        Ingredient pineapple = Add("Pineapple", TypeName.Pineapple, fruit, Alignement.Evil, spike);
        pineapple.resilient = true;
        Add("Tomato", TypeName.Tomato, veggies, Alignement.Good, hug);
        // A null behaviour leaves the chicken with only the shared wander behaviour.
        Ingredient chicken = Add("Chicken", TypeName.Chicken, meat, Alignement.Neutral, null);
        chicken.uncookedPenalty = true;
        Add("Carrot", TypeName.Carrot, veggies, Alignement.Good, force);
        Ingredient mushroom = Add("Mushroom", TypeName.Mushroom, veggies, Alignement.Evil, null);
        mushroom.passiveBehaviour.Add(explode);
        Ingredient artichoke = Add("Artichoke", TypeName.Artichoke, veggies, Alignement.Neutral, null);
        artichoke.uncutPenalty = true;

        // Recipes in the book's ranks (B from 0, A from 100, S from 200, SSS from 400)
        firstDailyRecipe = RecipeOf("Chicken Duo", 60, (chicken, 2));
        // Lookups by name throw KeyNotFoundException if no ingredient of that name was added
        // above.
        RecipeOf("Surf and Turf", 120, (beef, 1), (ingredients["Salmon"], 1));
        RecipeOf("Garden", 80, (ingredients["Tomato"], 1), (ingredients["Carrot"], 1));
        RecipeOf("Tropical", 220, (pineapple, 1), (ingredients["Fig"], 1));
        RecipeOf("Royal", 450, (beef, 2), (artichoke, 1), (ingredients["Fig"], 1));

        // Set before the level loop because Level copies the current music into each level.
        music = Clip("Music", 120f);
        // Runs across all worlds rather than restarting per world, so the second world's levels
        // get 3 to 5.
        int levelIndex = 0;
        foreach ((int price, string[] names) world in worlds)
            foreach (string levelName in world.names)
                levels.Add(Level(levelName, levelIndex++));
        // Per-level starting ingredients by list position; level 0 also lowers its cap from the
        // default 8 to 2.
        levels[0].initialIngredients.Add(chicken);
        levels[0].maxIngredients = 2;
        levels[1].initialIngredients.Add(artichoke);
        levels[2].initialIngredients.Add(ingredients["Fig"]);
        levels[2].initialIngredients.Add(beef);
        levels[3].initialIngredients.AddRange(new[] { chicken, ingredients["Tomato"] });
        levels[4].initialIngredients.AddRange(new[] { beef, ingredients["Carrot"] });
        levels[5].initialIngredients.AddRange(new[] { ingredients["Salmon"], ingredients["Fig"] });
    }

    static IngredientFamily Family(string name, float uncutCooking, float cutCooking, float uncutBurning, float cutBurning, float offset)
    {
        IngredientFamily family = ScriptableObject.CreateInstance<IngredientFamily>();
        family.name = name;
        family.uncutCookingTime = uncutCooking;
        family.cutCookingTime = cutCooking;
        family.uncutBurningTime = uncutBurning;
        family.cutBurningTime = cutBurning;
        family.skewerVerticalOffset = offset;
        return family;
    }

    /// <summary>
    /// Gives both arms the same curves: x and z stay at 0, y rises from 0 to 0.2 at half time and
    /// back to 0 at time 1.
    /// </summary>
    public static ArmsAnimation Arms(string name, float speed)
    {
        ArmsAnimation arms = ScriptableObject.CreateInstance<ArmsAnimation>();
        arms.name = name;
        arms.speed = speed;
        foreach (ArmAnimation side in new[] { arms.leftArmAnimation, arms.rightArmAnimation })
        {
            side.xCurve = AnimationCurve.Constant(0f, 1f, 0f);
            side.yCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 0f));
            side.zCurve = AnimationCurve.Constant(0f, 1f, 0f);
            // Loop wrapping makes each curve repeat past 0 to 1 instead of holding its end value.
            foreach (AnimationCurve curve in new[] { side.xCurve, side.yCurve, side.zCurve }) curve.preWrapMode = curve.postWrapMode = WrapMode.Loop;
        }
        return arms;
    }

    /// <summary>
    /// The one name becomes the asset name, the state name and the arms animation's name, with arms
    /// speed 2.
    /// </summary>
    static T Behaviour<T>(string name) where T : AutonomousBehaviour
    {
        T behaviour = ScriptableObject.CreateInstance<T>();
        behaviour.name = name;
        behaviour.stateName = name;
        behaviour.armsAnimation = Arms(name, 2f);
        return behaviour;
    }

    /// <summary>
    /// Makes the ingredient's type and then the ingredient itself, and records both in Content's
    /// lists.
    /// </summary>
    static Ingredient Add(string name, TypeName typeName, IngredientFamily family, Alignement alignement, AutonomousBehaviour behaviour)
    {
        IngredientType type = ScriptableObject.CreateInstance<IngredientType>();
        type.name = name;
        type.typeName = typeName;
        type.family = family;
        type.recipeIcon = new Sprite { name = name + "Icon" };
        types.Add(type);

        Ingredient ingredient = ScriptableObject.CreateInstance<Ingredient>();
        ingredient.name = name;
        ingredient.type = type;
        ingredient.uncutMesh = new Mesh { name = name };
        ingredient.cutMesh = new Mesh { name = name + "Cut" };
        ingredient.uncutMat = new Material { name = name };
        ingredient.cutMat = new Material { name = name + "Cut" };
        ingredient.uncutHighPoint = 1f;
        ingredient.cutHighPoint = 0.5f;
        ingredient.armsAttachPoints.uncutPositions.leftArmAttachPoint = new Vector3(-0.4f, 0.3f, 0f);
        ingredient.armsAttachPoints.uncutPositions.rightArmAttachPoint = new Vector3(0.4f, 0.3f, 0f);
        ingredient.armsAttachPoints.cutPositions.leftArmAttachPoint = new Vector3(-0.3f, 0.2f, 0f);
        ingredient.armsAttachPoints.cutPositions.rightArmAttachPoint = new Vector3(0.3f, 0.2f, 0f);
        ingredient.faceAnimation = ScriptableObject.CreateInstance<FaceAnimation>();
        ingredient.faceAnimation.name = name + "Face";
        // Three face frames of 0.4 each start at 0, 0.4 and 0.8; the loop leaves time at 1.2.
        float time = 0f;
        for (int i = 0; i < 3; i++)
        {
            ingredient.faceAnimation.frames.Add(new FaceFrame { texture = new Texture2D { name = name + "Face" + i }, duration = 0.4f, time = time });
            time += 0.4f;
        }
        ingredient.faceAnimation.duration = time;
        ingredient.bloodColor = Color.red;
        ingredient.stunTime = 1f;
        ingredient.idleArmAnimation = Arms(name + "Idle", 1f);
        ingredient.alignement = alignement;
        ingredient.wanderBehaviour = wander;
        // Skipped for null, so an ingredient can have no special behaviour.
        if (behaviour != null) ingredient.behaviours.Add(behaviour);
        ingredients[name] = ingredient;
        allIngredients.list.Add(ingredient);
        return ingredient;
    }

    /// <summary>
    /// Each part stores the ingredient's type, not the ingredient, with its amount; Royal gives
    /// beef 2, artichoke 1 and fig 1.
    /// </summary>
    static Recipe RecipeOf(string name, int value, params (Ingredient ingredient, int amount)[] parts)
    {
        Recipe recipe = ScriptableObject.CreateInstance<Recipe>();
        recipe.name = name;
        recipe.value = value;
        recipe.index = recipes.Count;
        foreach ((Ingredient ingredient, int amount) part in parts)
            recipe.compoundIngredients.Add(new RecipeAmount { ingredient = part.ingredient.type, amount = part.amount });
        recipes.Add(recipe);
        return recipe;
    }

    /// <summary>
    /// Values shared by every level; Build then sets each level's starting ingredients and can
    /// change its cap.
    /// </summary>
    static LevelData Level(string name, int index)
    {
        LevelData level = ScriptableObject.CreateInstance<LevelData>();
        level.name = name;
        level.levelIndex = index;
        level.spawnInterval = 4f;
        level.allIngredients = allIngredients;
        level.music = music;
        level.musicVolume = 0.5f;
        level.skewerAmount = 3;
        level.oneStarScore = 50;
        level.twoStarScore = 150;
        level.threeStarScore = 300;
        level.levelTime = 40f;
        level.maxIngredients = 8;
        level.afterSkewerBurstAmount = 2;
        // Keys at 0 with value 2 and at 8 with value 1.
        level.spawnCurve = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(8f, 1f));
        return level;
    }

    /// <summary>
    /// Mono, 44100 samples per second, not streamed; the 120 s music has 120 × 44100 = 5,292,000
    /// samples.
    /// </summary>
    public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}
