/*
 * Coordinates the main menu scene. Start loads saved data through DataManager, then fits the
 * completion, score and world ownership arrays to the configured worlds. After that it builds the
 * recipes, unlocks owned worlds and initializes the map, in that order. Update forwards taps to
 * any MenuButton they hit. FixedUpdate steps the displayed counters toward their real values.
 * LoadLevel saves and then loads a level scene asynchronously, activating it after loadingDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

public class MenuManager : MonoBehaviour {

    public static MenuManager Instance;

    public TextMeshProUGUI ticketText;
    public TextMeshProUGUI worldFragmentText;

    public int tickets;
    public int worldFragments;

    public int[] levelCompletions;

    public int[] worldPossession;

    public int[] bestScores;

    public List<World> worlds;
    
    public float worldButtonBoughtZPosition;

    public bool allLevelsUnlocked;
    public bool allWorldsUnlocked;

    /// <summary>
    /// Toggles the flag and applies it to every AudioSource present at that moment; sources created
    /// later are not affected.
    /// </summary>
    public void Mute() {
        muted = !muted;
        CheckMute();
    }

    public bool muted;

    public void CheckMute() {
        if (muted) {
            foreach (AudioSource a in FindObjectsOfType<AudioSource>()) {
                a.mute = true;
            }
        }else {
            foreach (AudioSource a in FindObjectsOfType<AudioSource>()) {
                a.mute = false;
            }
        }
    }

    RaycastHit rhit;

    MenuButton menuButton;

    float shownTickets;
    float shownWorldFragments;

    float ref1;
    float ref2;

    public float ticketsAddedNumber;
    public float worldFragmentsAddedNumber;

    /// <summary>
    /// Raises DOTween's tween capacity to 1000 and resets time scale in case a previous scene left
    /// it changed.
    /// </summary>
    void Awake() {
        Application.targetFrameRate = 60;
        Instance = this;
        DOTween.SetTweensCapacity(1000, 1000);
        Time.timeScale = 1;
    }

    void Start() {

        Time.timeScale = 1;
        InputUtility.blockInput = false;

        // Get Data
        DataManager.Instance.Load(true, false);

        // Initialize ticket texts
        shownTickets = tickets;
        shownWorldFragments = worldFragments;

        // The total level count across all worlds sets the length of the per-level arrays.
        int nbrLevels = 0;

        foreach (World w in worlds) {
            foreach (Level l in w.levels) {
                if (bestScores != null && bestScores.Length > 0) {
                    l.bestScore = bestScores[l.index];
                }
                nbrLevels += 1;
                if (allWorldsUnlocked) {
                    l.unlocked = true;
                }
            }
        }

        // Array.Resize keeps existing entries and pads with zeros or truncates, so saved
        // completions survive a change in the level count.
        if (bestScores.Length != nbrLevels) {
            System.Array.Resize(ref bestScores, nbrLevels);
        }

        if (levelCompletions.Length != nbrLevels) {
            System.Array.Resize(ref levelCompletions, nbrLevels);
        }
        // A possession array of the wrong length is rebuilt from scratch with only world 0 owned,
        // unless all worlds are unlocked by setting.
        if (worldPossession.Length != worlds.Count) {
            print("creating world possession");
            worldPossession = new int[worlds.Count];
            worldPossession[0] = 1;
            if (allWorldsUnlocked) {
                for (int i = 0; i < worldPossession.Length; i++) {
                    worldPossession[i] = 1;
                }
            }
        }
        if (bestScores.Length != nbrLevels) {
            bestScores = new int[nbrLevels];
        }

        RecipeManager.Instance.InitializeRecipes();

        int index = 0;

        // Worlds marked 1 in worldPossession are unlocked before the map is built, since
        // InitializeMap reads the unlock state.
        foreach (World w in worlds) {
            if (worldPossession[index] == 1) {
                w.Unlock();
            }
            index++;
        }


        // Initialize Map
        Map.Instance.InitializeMap();

        // Applied last so that it reaches the audio sources of the objects created above.
        CheckMute();

    }

    void Update() {

        // MenuCase Clicking
        if (InputUtility.Pressed(0)) {
            // A tap that hits no collider is ignored; a hit on an object with a MenuButton
            // activates that button.
            RaycastHit hit;
            Physics.Raycast(Camera.main.ScreenPointToRay(InputUtility.Position(0)), out hit);
            if (hit.collider == null) {
                return;
            }
            menuButton = hit.collider.GetComponent<MenuButton>();
            if (menuButton != null) {
                menuButton.Activate();
            }
                
        }

        // Debug Stuff
        if (Input.GetKeyDown(KeyCode.W)) {
            print("Adding 100 World Fragments !");
            worldFragments += 100;
        }
    }

    private void FixedUpdate() {

        #region Addition Tickets
        // Each fixed step moves the shown value by ticketsAddedNumber toward the real count and
        // snaps onto it: shown 0, target 10, step 3 gives 3, 6, 9, 10.
        if (shownTickets < tickets) {
            shownTickets += ticketsAddedNumber;
            if (shownTickets >= tickets) {
                shownTickets = tickets;
            }
        }
        else if (shownTickets > tickets) {
            shownTickets -= ticketsAddedNumber;
            if (shownTickets <= tickets) {
                shownTickets = tickets;
            }
        }

        if (shownWorldFragments < worldFragments) {
            shownWorldFragments += worldFragmentsAddedNumber;
            if (shownWorldFragments >= worldFragments) {
                shownWorldFragments = worldFragments;
            }
        }
        else if (shownWorldFragments > worldFragments) {
            shownWorldFragments -= worldFragmentsAddedNumber;
            if (shownWorldFragments <= worldFragments) {
                shownWorldFragments = worldFragments;
            }
        }
        // The counters may hold fractional steps, so they are rounded for display.
        ticketText.text = Mathf.RoundToInt(shownTickets).ToString();
        worldFragmentText.text = Mathf.RoundToInt(shownWorldFragments).ToString();
        #endregion

    }

    /// <summary>
    /// Map buttons shrink and level buttons stop accepting taps before progress is saved and the
    /// scene load starts.
    /// </summary>
    public void LoadLevel(string levelName) {
        ButtonManager.Instance.ShrinkAllButtons(MenuType.map,0);
        Map.Instance.DeactivateAll();
        DataManager.Instance.Save(false);
        StartCoroutine(LoadLevelCoroutine(levelName));
    }

    AsyncOperation ao;

    public float loadingDelay;

    public IEnumerator LoadLevelCoroutine(string levelName) {
        ao = SceneManager.LoadSceneAsync(levelName);
        // The scene loads in the background but is held inactive until loadingDelay has passed,
        // giving the opening screen time to close.
        ao.allowSceneActivation = false;
        OpeningScreen.Instance.Close();
        yield return new WaitForSeconds(loadingDelay);
        ao.allowSceneActivation = true;
    }

    public void BuyWorld(int index) {

        // A purchase needs at least the world's price in fragments; 120 fragments for a 100 price
        // leaves 20, marks the world owned, unlocks it and refreshes the map buttons.
        if (worldFragments >= worlds[index].price) {
            worldFragments -= worlds[index].price;

            worldPossession[index] = 1;
            worlds[index].Unlock();
            Map.Instance.RefreshLevelButtonState();
        }else {
            print("Not enough fragments for World " + index.ToString());
        }

    }
}
