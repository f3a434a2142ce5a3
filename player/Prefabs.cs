/*
 * Builds the shared prefab objects once per process inside Engine.BuildAssets. Later Boot calls
 * reuse them. The ingredient gets a rigidbody, a silent-on-awake audio source, a physics material,
 * the blank fx as both destruction effects, and a model with an animator and arms. It is then
 * registered under "Ingredient", the name SpawnManager passes to Resources.Load. The level button
 * gets a box collider, and the score message is an animated UI text.
 */
using UnityEngine;

// The prefabs Unity would keep as assets: the "Ingredient" prefab that Resources.Load hands out, a blank particle
// effect used wherever an effect prefab is asked for, and the menu's level button.
public static class Prefabs
{
    public static GameObject fx;
    public static GameObject ingredient;
    public static GameObject levelButton;
    public static GameObject scoreMessage;
    static bool built;

    public static void Build()
    {
        // Host.Boot calls Build on every boot; only the first call creates the objects.
        if (built) return;
        built = true;
        Engine.BuildAssets(() =>
        {
            fx = new GameObject("FX");
            fx.AddComponent<ParticleSystem>();
            fx.AddComponent<CustomParticleColor>();

            ingredient = new GameObject("Ingredient");
            ingredient.layer = Content.IngredientsLayer;
            IngredientScript script = ingredient.AddComponent<IngredientScript>();
            ingredient.AddComponent<Rigidbody>();
            ingredient.AddComponent<AudioSource>().playOnAwake = false;
            script.pMat = new PhysicMaterial { name = "Ingredient" };
            script.destructionCutPrefab = fx;
            script.destructionCookedPrefab = fx;
            GameObject model = Kit.Make("Model", ingredient.transform, Vector3.zero, Content.IngredientsLayer);
            model.AddComponent<MeshFilter>();
            model.AddComponent<MeshRenderer>();
            model.AddComponent<Animator>();
            ArmsRenderer arms = model.AddComponent<ArmsRenderer>();
            arms.lineMaterial = new Material { name = "Arms" };
            arms.handMesh = new Mesh { name = "Hand" };
            arms.handScale = Vector3.one * 0.1f;
            arms.lineWidth = 0.05f;
            arms.gravity = 0.1f;
            arms.pointCount = 6;
            arms.armLength = 0.3f;
            // Filled after the explicit fields, so only references still empty get blanks.
            Kit.Fill(script);
            Resources.Register("Ingredient", ingredient);

            levelButton = new GameObject("LevelButton");
            Kit.Box(levelButton, new Vector3(1.5f, 1.5f, 0.2f));
            LevelButton button = levelButton.AddComponent<LevelButton>();
            button.minSizeDistance = 11f;
            Kit.Fill(button);
            // Relies on Fill having made both levelInfo and body. The info is then moved under the
            // body while keeping its local offset.
            button.levelInfo.transform.SetParent(button.body.transform, false);

            scoreMessage = new GameObject("ScoreMessage", typeof(RectTransform));
            scoreMessage.AddComponent<Animator>();
            Kit.UI<TMPro.TextMeshProUGUI>("Text", scoreMessage.transform);
        });
    }
}
