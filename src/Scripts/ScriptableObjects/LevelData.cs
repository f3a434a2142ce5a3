/*
 * Holds one level's settings and deals ingredients. Init refills a private pool, GetIngredient
 * draws without repeats, and SpawnAmount reads spawnCurve.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Level Data", menuName = "SkewIt/Level Data")]
public class LevelData : ScriptableObject
{
    public float spawnInterval;
    public IngredientList allIngredients;
    public List<Ingredient> initialIngredients = new List<Ingredient>();
    /// <summary>
    /// Not saved with the asset, so Init must run before the first GetIngredient, and
    /// allIngredients must be non-empty.
    /// </summary>
    List<Ingredient> ingredientsToPickFrom = new List<Ingredient>();

	public AudioClip music;
	public float musicVolume;

	public int skewerAmount;

	public int oneStarScore;
	public int twoStarScore;
	public int threeStarScore;

	public int levelIndex;
	Ingredient pickedIngredient;

	public float levelTime;
    public int maxIngredients;
    public int afterSkewerBurstAmount;
    public AnimationCurve spawnCurve;

    public void Init()
    {
        ingredientsToPickFrom.Clear();
        for(int i = 0; i < allIngredients.list.Count; i++)
        {
            ingredientsToPickFrom.Add(allIngredients.list[i]);
        }
    }

    public Ingredient GetIngredient()
    {
        pickedIngredient = null;
        // With three ingredients, three calls return each once in random order. The third empties
        // the pool, and Init refills it.
        pickedIngredient = ingredientsToPickFrom[Random.Range(0, ingredientsToPickFrom.Count)];
        ingredientsToPickFrom.Remove(pickedIngredient);
        if (ingredientsToPickFrom.Count <= 0)
        {
            Init();
        }
        return pickedIngredient;
    }

    public int SpawnAmount()
    {
        if(spawnCurve == null)
        {
            Debug.LogWarning("You have to specify a spawn curve");
            return 1;
        }

        // Sampled at GameManager's ingredient count and rounded; a value of 2.4 spawns 2.
        return Mathf.RoundToInt(spawnCurve.Evaluate(GameManager.Instance.ingredients.Count));
    }
}
