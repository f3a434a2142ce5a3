/*
 * Builds one level's scene from a Scenes.Plan entirely in code. Build lays down the camera,
 * counter and walls, the shared managers and canvas, then the game, finger, spawn, skewer, score
 * and end-screen managers with their UI, and last the stations and tutorial the plan asks for.
 * Station buttons are made before the stations, and a station is built under the same plan flag as
 * its button, so the dictionary lookups always find it. The spawn zone exists before the cutting
 * hole that points at it, and the fridge before the tutorial that moves it. Kit.Fill gives blank
 * objects to every reference field left empty after the explicit setup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using PathCreation.Examples;

// A level's scene: a kitchen counter seen from above (the camera 20 units over it, looking down, +z up the
// screen), its walls, the game's managers and UI, and the stations of the level's plan with their buttons.
// The counter's top is at y = 0, from x -6 to 6 and from z -10 to 10; its collider reaches past the view's edges.
public static class Kitchen
{
    /// <summary>
    /// World positions, y being height above the counter top; the hot plate and cutting plate
    /// mirror each other at x -3.5 and 3.5, each with its button nearer the side wall.
    /// </summary>
    public static readonly Vector3 hotPlate = new Vector3(-3.5f, 0.6f, 5f);
    public static readonly Vector3 hotPlateButton = new Vector3(-5f, 0.25f, 8.5f);
    public static readonly Vector3 cuttingPlate = new Vector3(3.5f, 0.6f, 5f);
    public static readonly Vector3 cuttingPlateButton = new Vector3(5f, 0.25f, 8.5f);
    public static readonly Vector3 cuttingHole = new Vector3(3.5f, 0.6f, -1f);
    public static readonly Vector3 cuttingHoleButton = new Vector3(5f, 0.25f, 2f);
    public static readonly Vector3 barbecue = new Vector3(-3.5f, 0f, -1f);
    public static readonly Vector3 laserTarget = new Vector3(3.5f, 0.6f, -1f);
    public static readonly Vector3 laserButton = new Vector3(5f, 0.25f, 2f);
    /// <summary>
    /// The paw's swipe runs along z = -3 from x 5 to x 1.
    /// </summary>
    public static readonly Vector3 bearStart = new Vector3(5f, 0.6f, -3f);
    public static readonly Vector3 bearEnd = new Vector3(1f, 0.6f, -3f);
    public static readonly Vector3 eagerZone = new Vector3(-3.5f, 0.5f, -1f);
    public static readonly Vector3 fridgeHandle = new Vector3(-5f, 0.6f, -6f);
    /// <summary>
    /// Each spot gets a trigger box and a FridgeSpot in Fridge.
    /// </summary>
    public static readonly Vector3[] fridgeSpots = { new Vector3(-5f, 0.5f, -8.7f), new Vector3(-3.5f, 0.5f, -8.7f) };
    public static readonly Vector3 spawnZone = new Vector3(0f, 0.6f, -6f);
    public static readonly Vector3 tutorialTrigger = new Vector3(0f, 0.5f, 3f);

    /// <summary>
    /// One layer's bit, e.g. Mask(9) = 512.
    /// </summary>
    static int Mask(int layer) => 1 << layer;

    public static void Build(Scenes.Plan plan)
    {
        GameObject cameraObject = Kit.Make("Main Camera", null, new Vector3(0, 20, 0));
        cameraObject.tag = "MainCamera";
        // A 90° turn about x points the camera's forward axis straight down at the counter.
        cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        cameraObject.AddComponent<Camera>();

        // Centred at y -0.5 with height 1 so its top is at 0; 14 by 24 spans x -7 to 7 and z -12
        // to 12.
        GameObject counter = Kit.Make("Counter", null, new Vector3(0, -0.5f, 0), Content.GroundLayer);
        Kit.Box(counter, new Vector3(14, 1, 24));
        // Each wall is 1 thick, so the side walls' inner faces sit at x ±6 and the end walls' at z
        // ±10, matching the counter's playing area.
        Wall(new Vector3(-6.5f, 1f, 0), new Vector3(1, 80, 22));
        Wall(new Vector3(6.5f, 1f, 0), new Vector3(1, 80, 22));
        Wall(new Vector3(0, 1f, -10.5f), new Vector3(14, 80, 1));
        Wall(new Vector3(0, 1f, 10.5f), new Vector3(14, 80, 1));

        Scenes.Managers();
        Transform canvas = Scenes.Canvas();

        GameManager game = Kit.Make<GameManager>("GameManager", null, Vector3.zero);
        game.globalSettings = Content.settings;
        game.gameMusic = Kit.Make<DynamicAudioSource>("Music", null, Vector3.zero);
        game.gameMusic.loops = true;
        game.gameMusic.baseVolume = 0.5f;
        // Starts hidden; its Resume, Mute, Restart and Menu buttons are its children, so they show
        // only with it.
        game.pauseMenu = Kit.UI("PauseMenu", canvas);
        game.pauseMenu.SetActive(false);
        // The canvas Pause button and the menu's Resume both call PauseGame.
        Kit.Click(Kit.UI("Pause", canvas), game.PauseGame);
        Kit.Click(Kit.UI("Resume", game.pauseMenu.transform), game.PauseGame);
        Kit.Click(Kit.UI("Mute", game.pauseMenu.transform), game.Mute);
        Kit.Click(Kit.UI("Restart", game.pauseMenu.transform), game.RestartLevelNoSave);
        Kit.Click(Kit.UI("Menu", game.pauseMenu.transform), game.ReturnToMenu);

        // Buttons first: a held button is let go in its Update, then pressed again by the finger.
        Dictionary<string, ButtonScript> buttons = new Dictionary<string, ButtonScript>();
        // Keys must match the lookups at the end of Build; three stations use Hold buttons and the
        // laser a Toggle one.
        if (plan.hotPlate) buttons["hotPlate"] = Button(hotPlateButton, ButtonMode.Hold);
        if (plan.cuttingPlate) buttons["cuttingPlate"] = Button(cuttingPlateButton, ButtonMode.Hold);
        if (plan.cuttingHole) buttons["cuttingHole"] = Button(cuttingHoleButton, ButtonMode.Hold);
        if (plan.laser) buttons["laser"] = Button(laserButton, ButtonMode.Toggle);

        // The fridge's particles read the handle before a finger moves it.
        GameObject fridge = plan.fridge ? Fridge() : null;

        // Two fingers with ids 0 and 1, each with its own circle, line and name tag.
        InteractionManagerManager fingers = Kit.Make<InteractionManagerManager>("InteractionManagerManager", null, Vector3.zero);
        for (int id = 0; id < 2; id++)
        {
            InteractionManager finger = Kit.Make<InteractionManager>("InteractionManager" + id, fingers.transform, Vector3.zero);
            finger.fingerId = id;
            finger.circleTransform = Kit.Make("Circle", finger.transform, new Vector3(0, 0.05f, 0)).transform;
            finger.circleTransform.localScale = Vector3.one * 1.5f;
            finger.lineRenderer = Kit.Make<LineRenderer>("Line", finger.transform, Vector3.zero);
            finger.nameTagDebug = Kit.Make<TextMeshPro>("NameTag", finger.transform, Vector3.zero);
            finger.selectionRadius = 1f;
            // Half a unit inside the walls' inner faces at x 6 and z 10.
            finger.kitchenBounds = new Vector3(5.5f, 0, 9.5f);
            finger.groundMask = Mask(Content.GroundLayer);
            finger.ingredientsMask = Mask(Content.IngredientsLayer);
            finger.buttonsMask = Mask(Content.ButtonsLayer);
            finger.handlesMask = Mask(Content.HandlesLayer);
            finger.smoothTime = 0.05f;
            finger.heldIngredientHeight = 2f;
            finger.circleApparitionTime = 0.2f;
            fingers.interactionManagers.Add(finger);
        }

        SpawnManager spawn = Kit.Make<SpawnManager>("SpawnManager", null, Vector3.zero);
        spawn.levelData = plan.data;
        // Spawning starts off in any tutorial level, when plan.tutorial is above 0.
        spawn.canSpawn = plan.tutorial == 0;
        spawn.spawnZone = Kit.Make<SpawnZoneScript>("SpawnZone", null, spawnZone);
        spawn.spawnZone.size = new Vector3(8, 0, 3);

        Skewer();

        ScoreManager score = Kit.Make<ScoreManager>("ScoreManager", null, Vector3.zero);
        score.settings = Content.settings;
        score.label = Kit.UI("Label", canvas);
        score.label.AddComponent<Label>();
        score.labelParent = canvas;
        score.scoreMessage = Prefabs.scoreMessage;
        score.messagesParent = (RectTransform)canvas;
        score.titleGO = Kit.UI("Title", canvas);
        score.titleGO.AddComponent<Image>();
        // Reads Content.settings, so Content.Build must have run; with its twelve streak scores
        // this makes twelve hidden title images and sprites.
        for (int i = 0; i < Content.settings.streakScores.Count; i++)
        {
            score.titleSprites.Add(new Sprite());
            score.titles.Add(Kit.UI<Image>("Title" + i, canvas).rectTransform);
            score.titles[i].gameObject.SetActive(false);
        }
        // Three pairs, matching the three stamp sprites and sizes added just below.
        score.stampScoreThresholds = new[] { new Vector2Int(0, 0), new Vector2Int(60, 1), new Vector2Int(120, 2) };
        for (int i = 0; i < 3; i++)
        {
            score.rankStampSprites.Add(new Sprite());
            score.rankStampSizes.Add(new Vector2(200, 200));
        }
        score.labelDelay = 0.6f;
        score.cameraDistanceToIngredient = 4f;
        score.rankStampDelay = 0.3f;
        score.scoreSmoothSpeed = 0.3f;
        score.pitchIncrementing = 0.1f;
        score.starThresholdShownYPos = -100f;
        score.starThresholdHiddenYPos = 200f;
        // Runs after the explicit values so that only fields still empty get blank objects.
        Kit.Fill(score);

        GameEndManager end = Kit.Make<GameEndManager>("GameEndManager", null, Vector3.zero);
        end.skewersParent = canvas;
        end.gameEndSkewer = Kit.UI<GameEndSkewer>("GameEndSkewer", canvas);
        end.gameEndSkewer.icon = Scenes.IconUI(end.gameEndSkewer.transform);
        end.gameEndSkewer.iconsParent = end.gameEndSkewer.transform;
        end.iconDistance = 90f;
        end.meatSize = new Vector2(80, 80);
        end.veggieSize = new Vector2(70, 70);
        end.fruitSize = new Vector2(60, 60);
        end.meatFamily = Content.meat;
        end.veggieFamily = Content.veggies;
        end.fruitFamily = Content.fruit;
        end.skewerHiddenY = -2000f;
        end.lockedStarColor = Color.black;
        end.unlockedStarColor = Color.white;
        end.cinematicScoreSize = 80;
        end.levelCompletedDuration = 0.5f;
        end.gameEndScreenDelay = 0.5f;
        end.endMultiplierDelay = 0.5f;
        end.newBestDelay = 0.2f;
        end.buttonsDelay = 0.2f;
        end.starLightingDelay = 0.2f;
        // Fill must run before the next lines: it creates the end buttons and gameEndRt they are
        // moved under and wired to; without it those fields would be null.
        Kit.Fill(end);
        // The end buttons are on the end screen, shown with it.
        foreach (GameObject b in new[] { end.backToMenuButton, end.retryButton, end.nextButton }) b.transform.SetParent(end.gameEndRt, false);
        // The menu button's click calls Activate on a BackToMenuButton added to that same object.
        Kit.Click(end.backToMenuButton, end.backToMenuButton.AddComponent<BackToMenuButton>().Activate);
        // Retry here restarts with RestartLevelSave, while the pause menu's Restart uses
        // RestartLevelNoSave.
        Kit.Click(end.retryButton, game.RestartLevelSave);
        Kit.Click(end.nextButton, game.NextLevel);

        SkewerDisplayManager displays = Kit.Make<SkewerDisplayManager>("SkewerDisplayManager", null, Vector3.zero);
        // Six display points at z -30, -35 and so on to -55, with the end point at -65, all beyond
        // the counter's far edge at z -10.
        for (int i = 0; i < 6; i++) displays.displays.Add(Kit.Make("Display" + i, null, new Vector3(0, 0.6f, -30f - 5f * i)).transform);
        displays.endTransform = Kit.Make("End", null, new Vector3(0, 0.6f, -65f)).transform;

        SkewerUIManager skewerUI = Kit.Make<SkewerUIManager>("SkewerUIManager", null, Vector3.zero);
        // Only created and filled; no reference to it is kept.
        Kit.Fill(Kit.UI<SkewerCounter>("SkewerCounter", canvas));
        SkipButton skip = Kit.UI<SkipButton>("SkipButton", canvas);
        Kit.Click(skip.gameObject, skip.Press);
        // One constraint slot; constraints and constraintIcons stay in step, one image per slot.
        SkewerConstraintManager constraints = Kit.UI<SkewerConstraintManager>("SkewerConstraintManager", canvas);
        GameObject constraint = Kit.UI("Constraint", constraints.transform);
        constraints.constraints.Add(constraint);
        constraints.constraintIcons.Add(constraint.AddComponent<Image>());
        SkewerConstraintCinematic cinematic = Kit.UI<SkewerConstraintCinematic>("SkewerConstraintCinematic", constraints.transform);
        cinematic.presentedPosition = new Vector2(0, 200);
        cinematic.presentedScale = 2f;
        cinematic.presentingDuration = 0.5f;
        cinematic.placingDuration = 0.5f;
        GameRecipeManager recipes = Kit.Make<GameRecipeManager>("GameRecipeManager", null, Vector3.zero);
        // A new list, so changes to the manager's list leave Content.recipes as it is.
        recipes.recipes = new List<Recipe>(Content.recipes);
        recipes.recipeScoringTime = 1f;
        Kit.Make<IngredientIntroductionManager>("IngredientIntroductionManager", null, Vector3.zero);
        Scenes.Opening(canvas);
        // The daily panel, its toggle and a RecipeManager exist only when the plan asks for them.
        if (plan.dailyPanel)
        {
            DailyRecipePanel daily = Scenes.DailyPanel(canvas);
            Kit.Click(Kit.UI("DailyRecipeToggle", daily.transform), daily.Toggle);
            Kit.Make<RecipeManager>("RecipeManager", null, Vector3.zero).recipes = new List<Recipe>(Content.recipes);
        }

        if (plan.hotPlate) HotPlate(buttons["hotPlate"]);
        if (plan.cuttingPlate) CuttingPlate(buttons["cuttingPlate"]);
        // Needs the spawn zone made earlier; the hole's portal is placed at that zone.
        if (plan.cuttingHole) CuttingHole(buttons["cuttingHole"], spawn.spawnZone);
        if (plan.barbecue) Barbecue();
        if (plan.bear) Bear();
        if (plan.laser) Laser(buttons["laser"]);
        // A trigger 2.5 by 2.5 at the same x and z as the barbecue.
        if (plan.eager) Kit.Box(Kit.Make("EagerZone", null, eagerZone), new Vector3(2.5f, 1f, 2.5f), true).gameObject.AddComponent<EagerZoneScript>();
        // Passed the fridge, which is null when the plan has none.
        if (plan.tutorial > 0) Tutorial(plan.tutorial, canvas, fridge);
    }

    static void Wall(Vector3 position, Vector3 size) => Kit.Box(Kit.Make("Wall", null, position, Content.WallsLayer), size);

    /// <summary>
    /// The object is named after the mode, e.g. "ButtonHold", and sits on the buttons layer so
    /// fingers can find it through buttonsMask.
    /// </summary>
    static ButtonScript Button(Vector3 position, ButtonMode mode)
    {
        GameObject go = Kit.Make("Button" + mode, null, position, Content.ButtonsLayer);
        ButtonScript button = go.AddComponent<ButtonScript>();
        button.buttonMode = mode;
        // A trigger 1.5 by 1.5 that checks only for ingredients.
        button.triggerCheck = Kit.Box(go, new Vector3(1.5f, 0.5f, 1.5f), true);
        button.triggerCheckMask = Mask(Content.IngredientsLayer);
        button.visualTransform = Kit.Make("Visual", go.transform, position).transform;
        // Overrides the world position just given; the visual sits 0.404 above the button's
        // origin.
        button.visualTransform.localPosition = new Vector3(0, 0.404f, 0);
        button.buttonRenderer = button.visualTransform.gameObject.AddComponent<MeshRenderer>();
        button.offMaterial = new Material { name = "Off" };
        button.onMaterial = new Material { name = "On" };
        button.visualDampingValue = 0.1f;
        return button;
    }

    /// <summary>
    /// Both skewers hang off a pivot at the counter's centre: the fake one 10.5 ahead and the real
    /// one 12 behind, each turned 180° about y.
    /// </summary>
    static void Skewer()
    {
        Vector3 center = new Vector3(0, 0.6f, 0);
        SkewerManager skewer = Kit.Make<SkewerManager>("SkewerManager", null, center);
        skewer.skewerPivot = Kit.Make("SkewerPivot", null, center).transform;
        skewer.fakeSkewer = Kit.Make("FakeSkewer", skewer.skewerPivot, center).transform;
        skewer.fakeSkewer.localPosition = new Vector3(0, 0, 10.5f);
        skewer.fakeSkewer.localRotation = Quaternion.Euler(0, 180, 0);
        Kit.Make<MeshRenderer>("FakeModel", skewer.fakeSkewer, skewer.fakeSkewer.position);
        skewer.realSkewer = Kit.Make("RealSkewer", skewer.skewerPivot, center).transform;
        skewer.realSkewer.localPosition = new Vector3(0, 0, -12f);
        skewer.realSkewer.localRotation = Quaternion.Euler(0, 180, 0);
        Kit.Make<MeshRenderer>("SkewerModel", skewer.realSkewer, skewer.realSkewer.position);
        skewer.elevationPoint = Kit.Make("ElevationPoint", null, new Vector3(0, 8, 2)).transform;
        skewer.fadeBackgroundSprite = Kit.Make<SpriteRenderer>("FadeBackground", null, new Vector3(0, 10, 0));
        // Fully transparent and inactive at start.
        skewer.fadeBackgroundSprite.color = new Color(0, 0, 0, 0);
        skewer.fadeBackgroundSprite.gameObject.SetActive(false);
        skewer.skewerFX = Prefabs.fx;
        skewer.hitFreezeCurve = AnimationCurve.Linear(0, 0, 1, 1);
        skewer.alphaCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        skewer.skewerRadius = 0.6f;
        skewer.skewerSpeed = 0.6f;
        skewer.delay = 1.5f;
        skewer.telegraphColor = Color.red;
        skewer.turnSpeed = 90f;
        skewer.delayBeforeOut = 0.5f;
        skewer.ingredientsMask = Mask(Content.IngredientsLayer);
    }

    /// <summary>
    /// Looks up public instance fields by these names on the station's type and gives each one
    /// found the shared effect; names the type lacks are skipped.
    /// </summary>
    static void Particles<T>(T station) where T : Component
    {
        foreach (string name in new[] { "justCookedPrefab", "cookingFlamesPrefab", "whiteSmokePrefab", "darkSmokePrefab", "laserSmokeFX", "laserFX", "cutVFX", "destroyedIngredientFX", "inPortalFX", "outPortalFX" })
        {
            System.Reflection.FieldInfo f = typeof(T).GetField(name);
            if (f != null) f.SetValue(station, Prefabs.fx);
        }
        // The value is boxed as a LayerMask, so a field of that name must be a LayerMask for
        // SetValue to accept it; a station without the field is skipped.
        station.GetType().GetField("ingredientsMask")?.SetValue(station, (LayerMask)Mask(Content.IngredientsLayer));
        Kit.Fill(station);
    }

    static void HotPlate(ButtonScript button)
    {
        HotPlateScript plate = Kit.Make<HotPlateScript>("HotPlate", null, hotPlate);
        plate.button = button;
        plate.plateSize = new Vector3(3f, 1.2f, 3f);
        plate.timeToTurnOnAndOff = 0.3f;
        plate.onAlpha = 1f;
        // A 2 s looping clip that starts muted, under the plate.
        plate.sizzlingSound = Kit.Make<DynamicAudioSource>("Sizzling", plate.transform, hotPlate);
        plate.sizzlingSound.clip = Content.Clip("Sizzling", 2f);
        plate.sizzlingSound.startsMuted = true;
        plate.sizzlingSound.loops = true;
        plate.sizzlingSound.baseVolume = 0.1f;
        Particles(plate);
    }

    static void CuttingPlate(ButtonScript button)
    {
        CuttingPlateScript plate = Kit.Make<CuttingPlateScript>("CuttingPlate", null, cuttingPlate);
        plate.buttons.Add(button);
        // Half a unit above the plate and 2.5 further along +z.
        plate.knifeTransform = Kit.Make("Knife", null, cuttingPlate + new Vector3(0, 0.5f, 2.5f)).transform;
        plate.plateSize = new Vector3(1.2f, 1.2f, 2.5f);
        plate.offset = 1f;
        Particles(plate);
    }

    static void CuttingHole(ButtonScript button, SpawnZoneScript zone)
    {
        CuttingHoleScript hole = Kit.Make<CuttingHoleScript>("CuttingHole", null, cuttingHole);
        hole.buttons.Add(button);
        hole.holeSize = new Vector3(2f, 2f, 2f);
        hole.portalDepth = -1f;
        hole.portalSpawnDelay = 0.3f;
        hole.doorMoveSpeed = 0.3f;
        hole.spawnZone = zone;
        hole.topDoor = Kit.Make("TopDoor", hole.transform, cuttingHole).transform;
        hole.bottomDoor = Kit.Make("BottomDoor", hole.transform, cuttingHole).transform;
        // Not parented to the hole; placed at the spawn zone's position.
        hole.portalTransform = Kit.Make("Portal", null, zone.transform.position).transform;
        Particles(hole);
    }

    static void Barbecue()
    {
        BarbecueScript grill = Kit.Make<BarbecueScript>("Barbecue", null, barbecue);
        grill.cookRadius = 2f;
        grill.carbonizeRadius = 0.3f;
        Particles(grill);
    }

    static void Bear()
    {
        // Zone and paw start 1.5 past bearStart, at x 6.5; the start and end markers are children
        // of the zone.
        BearZoneScript bear = Kit.Make<BearZoneScript>("BearZone", null, bearStart + new Vector3(1.5f, 0, 0));
        bear.radius = 1f;
        bear.frequency = 6f;
        bear.variance = 1f;
        bear.bearSwipeTime = 0.6f;
        bear.bearPawTransform = Kit.Make("Paw", null, bearStart + new Vector3(1.5f, 0, 0)).transform;
        bear.startPawPosition = Kit.Make("PawStart", bear.transform, bearStart).transform;
        bear.endPawPosition = Kit.Make("PawEnd", bear.transform, bearEnd).transform;
        bear.cutVFX = Prefabs.fx;
        Particles(bear);
    }

    static void Laser(ButtonScript button)
    {
        // Hung at the right wall's inner face, x 6, 3 units up.
        LaserScript laser = Kit.Make<LaserScript>("Laser", null, new Vector3(6f, 3f, -1f));
        laser.buttons.Add(button);
        laser.laserRadius = 1.2f;
        laser.target = Kit.Make("LaserTarget", null, laserTarget).transform;
        laser.follower = laser.target.gameObject.AddComponent<PathFollower>();
        // Four points forming a diamond 1 unit wide, with the laser target at its right corner.
        laser.follower.path = new[] { laserTarget, laserTarget + new Vector3(-0.5f, 0, 0.5f), laserTarget + new Vector3(-1f, 0, 0), laserTarget + new Vector3(-0.5f, 0, -0.5f) };
        laser.follower.speed = 0.5f;
        laser.laserPivot = Kit.Make("LaserPivot", laser.transform, laser.transform.position).transform;
        laser.laserDistanceFromPivot = 0.5f;
        laser.laserCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        Particles(laser);
    }

    static GameObject Fridge()
    {
        GameObject fridge = Kit.Make("Fridge", null, new Vector3(-4.25f, 0, -8f));
        // On the handles layer so fingers can grab it through handlesMask; its range runs from x
        // -5 to -3.
        Handle handle = Kit.Make<Handle>("Handle", fridge.transform, fridgeHandle, Content.HandlesLayer);
        handle.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
        handle.minX = fridgeHandle.x;
        handle.maxX = fridgeHandle.x + 2f;
        FridgeDoorScript door = Kit.Make<FridgeDoorScript>("Door", fridge.transform, fridge.transform.position);
        door.handle = handle;
        // Door heights for open and closed.
        door.openY = 3f;
        door.closedY = 0f;
        FridgeParticleScript particles = Kit.Make<FridgeParticleScript>("FridgeParticles", fridge.transform, fridge.transform.position);
        particles.handle = handle;
        particles.openFridgePsys = particles.gameObject.AddComponent<ParticleSystem>();
        foreach (Vector3 spot in fridgeSpots)
            Kit.Box(Kit.Make("FridgeSpot", fridge.transform, spot), new Vector3(1f, 1f, 1f), true).gameObject.AddComponent<FridgeSpot>();
        return fridge;
    }

    /// <summary>
    /// kind 1, 2 or 3 turns on the base, timer or recipe tutorial; any other positive kind runs
    /// past the three-entry arrays below and throws IndexOutOfRangeException.
    /// </summary>
    static void Tutorial(int kind, Transform canvas, GameObject fridge)
    {
        TutorialManager tutorial = Kit.Make<TutorialManager>("TutorialManager", null, Vector3.zero);
        tutorial.baseTutorialEnabled = kind == 1;
        tutorial.timerTutorialEnabled = kind == 2;
        tutorial.recipeTutorialEnabled = kind == 3;
        tutorial.ingredientList = Content.allIngredients;
        tutorial.tutorialStartingDelay = 0.5f;
        tutorial.panelOpeningSpeed = 0.2f;
        tutorial.inputBlockingTime = 0.2f;
        tutorial.forcedAngle = 180;
        // Kinds 1 and 2 force constraints; only kind 2 puts a 0 in the middle slot, the rest are
        // -1.
        tutorial.forcesConstraints = kind <= 2;
        tutorial.forcedConstraints = kind == 2 ? new[] { -1, 0, -1 } : new[] { -1, -1, -1 };
        tutorial.chickenDroppingDelay = 0.5f;
        tutorial.burningWarnDelay = 0.5f;
        tutorial.congratulationsDelay = 0.5f;
        tutorial.timerShowingDelay = 0.5f;
        tutorial.firstSkewingDelay = 1f;
        tutorial.skewerExplanationDelay = 0.5f;
        tutorial.minScoreExplanationDelay = 0.5f;
        tutorial.constraintPresentationDelay = 0.5f;
        tutorial.skewItButtonPresentationDelay = 0.5f;
        tutorial.recipePresentationDelay = 0.5f;
        tutorial.dailyRecipePresentationDelay = 0.5f;
        tutorial.fridgePresentationDelay = 0.5f;
        for (int i = 0; i < 20; i++) tutorial.baseTutorialPanels.Add(Kit.UI("BasePanel" + i, canvas));
        for (int i = 0; i < 8; i++) tutorial.timerTutorialPanels.Add(Kit.UI("TimerPanel" + i, canvas));
        for (int i = 0; i < 8; i++) tutorial.recipeTutorialPanels.Add(Kit.UI("RecipePanel" + i, canvas));
        tutorial.tutorialTrigger1 = Kit.Box(Kit.Make("TutorialTrigger", null, tutorialTrigger), new Vector3(3f, 1f, 3f), true).gameObject;
        tutorial.tutorialTrigger1.AddComponent<TutorialTrigger>();
        // Placed on the hot plate with the same 3 by 1.2 by 3 size as the plate.
        tutorial.tutorialOverlapChecker1 = Kit.Make<TutorialOverlapChecker>("TutorialOverlapChecker", null, hotPlate);
        tutorial.tutorialOverlapChecker1.overlapDimensions = new Vector3(3f, 1.2f, 3f);
        tutorial.tutorialOverlapChecker1.ingredientsMask = Mask(Content.IngredientsLayer);
        tutorial.fridge = fridge;
        if (fridge != null)
        {
            tutorial.fridgeHiddenPos = -20f;
            // The fridge is shown at its own x, -4.25, and hidden at -20.
            tutorial.fridgeShownPos = fridge.transform.position.x;
        }
        // Runs after the fridge positions, so it only fills what is still empty.
        Kit.Fill(tutorial);

        // The new ingredient's introduction; its Continue goes on with the tutorial.
        UnityAction[] continuations = { tutorial.ContinueAfterChickenIntroduction, tutorial.PresentConstraintAfterArtichoke, tutorial.PresentRecipeAfterFig };
        // Kind picks Chicken, Artichoke or Fig, the first starting ingredients Content gives
        // levels 0, 1 and 2; Continue first runs that tutorial step, then hides the introduction.
        GameObject introduction = Kit.UI(new[] { "Chicken", "Artichoke", "Fig" }[kind - 1] + "Introduction", canvas);
        Kit.Click(Kit.UI("Continue", introduction.transform), continuations[kind - 1], () => introduction.SetActive(false));
    }
}
