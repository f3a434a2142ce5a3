/*
 * Spawns the level's ingredients. Start spawns LevelData's initial ingredients. After that, Update
 * spawns a batch every spawnInterval seconds while canSpawn is true, stopping at maxIngredients
 * alive. Each spawn puts the "Ingredient" prefab at a random spot in the spawn zone with a random
 * yaw. It then sets the ingredient and its cut and cooked flags, calls Init and plays the pop
 * sound. ResumeSpawning turns spawning back on with a burst.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public static SpawnManager Instance;

    public LevelData levelData;
    public SpawnZoneScript spawnZone;

    public bool canSpawn = true;

    float spawnTimer;
    IngredientScript newIngredient;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Init runs before initialIngredients, spawnInterval and the other level values are read.
        levelData.Init();

        for (int i = 0; i < levelData.initialIngredients.Count; i++)
        {
            SpawnIngredient(levelData.initialIngredients[i], false, false);
        }
    }

    void Update()
    {
        if (!canSpawn)
            return;

        spawnTimer += Time.deltaTime;
        if (spawnTimer < levelData.spawnInterval)
            return;

        // The timer resets to zero, so time past the interval is dropped. With an interval of 2
        // and frames of 0.3 s, a spawn comes at 2.1 s and the next 2.1 s later.
        spawnTimer = 0;
        SpawnIngredients(levelData.SpawnAmount());
    }

    // Spawns ingredients of the level, never more than the level's max alive
    void SpawnIngredients(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            // The cap is checked before each spawn, so a batch stops once the list reaches it.
            // Initial and centered spawns do not check it.
            if (GameManager.Instance.ingredients.Count >= levelData.maxIngredients)
                return;

            SpawnIngredient(levelData.GetIngredient(), false, false);
        }
    }

    // Called with each new skewer
    public void ResumeSpawning()
    {
        canSpawn = true;
        spawnTimer = 0;
        SpawnIngredients(levelData.afterSkewerBurstAmount);
    }

    public IngredientScript SpawnIngredient(Ingredient ingredient, bool cut, bool cooked)
    {
        // cut and cooked are set before Init, which runs once they are in place.
        newIngredient = Instantiate(Resources.Load("Ingredient") as GameObject, spawnZone.GetRandomPointOnMesh(), Quaternion.Euler(0, Random.Range(0, 360), 0)).GetComponent<IngredientScript>();
        newIngredient.ingredient = ingredient;
        newIngredient.cut = cut;
        newIngredient.cooked = cooked;

        newIngredient.Init();

        SoundManager.Instance.PlaySound(SoundManager.Instance.spawnPop);
        return newIngredient;
    }

    public void SpawnIngredientOnCenter(Ingredient ingredient, int amount)
    {
        // For amount 3 the offsets are -1, 0 and 1; for 2 they are -0.5 and 0.5. The position is
        // set after Init and replaces the random point.
        for (int i = 0; i < amount; i++)
        {
            // Side by side, one ingredient wide apart
            SpawnIngredient(ingredient, false, false).cTransform.position = spawnZone.transform.position + Vector3.right * (i - (amount - 1) * 0.5f);
        }
    }
}
