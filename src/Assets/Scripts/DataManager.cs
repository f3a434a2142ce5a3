/*
 * Keeps one persistent instance that saves and loads player progress as indented JSON in data.json
 * under the persistent data path. Save copies values from the game-scene or menu-scene managers
 * into data, then writes the file. Load reads the file, or starts a fresh Data when none exists,
 * and can push the values back into the same managers. The wipe flag clears progress fields on the
 * next Save or Load.
 */
using UnityEngine;
using System.IO;

public class DataManager : MonoBehaviour {
	public static DataManager Instance;
	public string path;
	public Data data = new Data();
	public bool saved;
	public bool wipe;

	void Awake() {
		// The first instance survives scene loads; any later copy destroys itself before setting
		// the path.
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else {
			Destroy(gameObject);
			return;
		}
		SetPath();
	}

	/// <summary>
	/// The wipe leaves muted and the daily recipe fields untouched.
	/// </summary>
	void Wipe() {
		print("wiping");
		data.bestScores = null;
		data.levelCompletions = null;
		data.recipes = null;
		data.tickets = 0;
		data.worldFragments = 0;
		data.worldPossesions = null;
		data.ingredientsIntroduced = null;
	}

	void SetPath() {
		path = Path.Combine(Application.persistentDataPath, "data.json");
	}

	public void Save(bool game) {
		// Wiping after SetData means the cleared values are written instead of the managers'
		// values, and the flag is reset so only one save is wiped.
		SetData(game);
		if (wipe) {
			wipe = false;
			Wipe();
		}
		SerializeData();
	}

	void SetData(bool game) {
		// The game path does not touch tickets, worldFragments or worldPossesions, so those keep
		// whatever data already held.
		if (game) {
			print("setting data game");
			data.recipes = GameRecipeManager.Instance.recipes;
			data.levelCompletions = GameEndManager.Instance.levelCompletions;
			data.ingredientsIntroduced = IngredientIntroductionManager.Instance.ingredientsIntroduced;
			if (data.bestScores == null) {
				// A missing array is sized to match levelCompletions; for example, 10 completions
				// give 10 best scores, and only the current level's slot is written.
				data.bestScores = new int[data.levelCompletions.Length];
			}
			data.bestScores[SpawnManager.Instance.levelData.levelIndex] = ScoreManager.Instance.bestScore;
			data.muted = GameManager.Instance.muted;
			if (DailyRecipePanel.Instance != null) {
				data.dailyRecipe = DailyRecipePanel.Instance.currentRecipe;
				data.firstDailyRecipeAccomplished = DailyRecipePanel.Instance.firstDailyRecipeAccomplished;
			}
		}
		else {
			print("setting data menu");
			data.tickets = MenuManager.Instance.tickets;
			data.worldFragments = MenuManager.Instance.worldFragments;
			data.levelCompletions = MenuManager.Instance.levelCompletions;
			data.worldPossesions = MenuManager.Instance.worldPossession;
			data.bestScores = MenuManager.Instance.bestScores;
			data.recipes = RecipeManager.Instance.recipes;
			data.muted = MenuManager.Instance.muted;
			if (DailyRecipePanel.Instance != null) {
				data.dailyRecipe = DailyRecipePanel.Instance.currentRecipe;
				data.firstDailyRecipeAccomplished = DailyRecipePanel.Instance.firstDailyRecipeAccomplished;
			}
		}
	}

	void SerializeData() {
		string json = JsonUtility.ToJson(data, true);
		File.WriteAllText(path, json);
	}

	public void Load(bool exploits, bool game) {
		if (File.Exists(path)) {
			DeserializeData();
		}
		else {
			data = new Data();
		}

		if (wipe) {
			Wipe();
			// Returning here leaves the managers with their own values; unlike Save, Load does not
			// reset the wipe flag.
			return;
		}
		if (exploits) {
			if (game) {
				ExploitDataGame();
			}
			else {
				ExploitDataMenu();
			}
		}
	}

	public void DeserializeData() {
		string json = File.ReadAllText(path);
		data = JsonUtility.FromJson<Data>(json);
	}

	public void ExploitDataGame() {
		if (data.recipes != null) {
			// Level completions and introductions are restored only when recipes were saved;
			// missing completions get a fresh 100-entry array.
			GameRecipeManager.Instance.recipes = data.recipes;
			if (data.levelCompletions == null) {
				GameEndManager.Instance.levelCompletions = new int[100];
			}
			else {
				GameEndManager.Instance.levelCompletions = data.levelCompletions;
			}
			if (data.ingredientsIntroduced != null) {
				IngredientIntroductionManager.Instance.ingredientsIntroduced = data.ingredientsIntroduced;
			}
		}

		if (data.bestScores != null) {
			if (data.bestScores != null && data.bestScores.Length != 0) {
				ScoreManager.Instance.bestScore = data.bestScores[SpawnManager.Instance.levelData.levelIndex];
			}
		}

		if (DailyRecipePanel.Instance != null) {
			if (data.dailyRecipe != null) {
				DailyRecipePanel.Instance.currentRecipe = data.dailyRecipe;
				DailyRecipePanel.Instance.firstDailyRecipeAccomplished = data.firstDailyRecipeAccomplished;
			}
		}

		GameManager.Instance.muted = data.muted;
	}

	public void ExploitDataMenu() {
		print("exploiting data menu");
		if (data.levelCompletions != null) {
			MenuManager.Instance.levelCompletions = data.levelCompletions;
		}

		if (data.worldPossesions != null) {
			MenuManager.Instance.worldPossession = data.worldPossesions;
		}
		if (data.bestScores != null) {
			MenuManager.Instance.bestScores = data.bestScores;
		}

		MenuManager.Instance.tickets = data.tickets;
		MenuManager.Instance.worldFragments = data.worldFragments;
		MenuManager.Instance.muted = data.muted;

		if (DailyRecipePanel.Instance != null) {
			if (data.dailyRecipe != null) {
				DailyRecipePanel.Instance.currentRecipe = data.dailyRecipe;
				DailyRecipePanel.Instance.firstDailyRecipeAccomplished = data.firstDailyRecipeAccomplished;
			}
		}
	}


}
