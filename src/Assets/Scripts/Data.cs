/*
 * Serializable record of saved progress that DataManager fills from the scene's managers and
 * writes to and reads from JSON.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Data {
	public bool saved;
	public int tickets;
	public int worldFragments;
	public int[] levelCompletions;
	public int[] worldPossesions;
	public int[] bestScores;
	public int[] ingredientsIntroduced;
	public List<Recipe> recipes;
	public Recipe dailyRecipe;
	public bool firstDailyRecipeAccomplished;
	public bool muted;
}
