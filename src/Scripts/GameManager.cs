/*
 * Scene-wide hub reached through the static Instance, which also exposes the camera cached in
 * Awake as MainCamera. Start loads saved data, begins the level's music at its volume and applies
 * the mute state. The restart, next-level and menu calls set timeScale to 1 first, because the
 * GameEndManager scene loads wait in scaled time and would stall while paused.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public GlobalSettings globalSettings;

    Camera mainCamera;
    public static Camera MainCamera { get { return Instance.mainCamera; } }


    [HideInInspector]
    public Tween cameraTween;

    public DynamicAudioSource gameMusic;

    public bool muted;
    public bool paused;

    [HideInInspector]
    public List<Transform> transformationPosition = new List<Transform>();
    [HideInInspector]
    public List<Transform> activablePositions = new List<Transform>();
    public GameObject pauseMenu;

    public List<IngredientScript> ingredients = new List<IngredientScript>();

    public void Mute()
    {
        muted = !muted;
        CheckMute();
    }

    /// <summary>
    /// Reaches only the AudioSources found at call time; sources created later keep their own mute
    /// setting.
    /// </summary>
    public void CheckMute()
    {
        if (muted)
        {
            foreach (AudioSource source in FindObjectsOfType<AudioSource>())
            {
                source.mute = true;
            }
        }
        else
            foreach (AudioSource source in FindObjectsOfType<AudioSource>())
            {
                source.mute = false;
            }
    }

    private void Start()
    {
        DataManager.Instance.Load(true, true);
        gameMusic.Begin(SpawnManager.Instance.levelData.music, SpawnManager.Instance.levelData.musicVolume);
        CheckMute();

    }

    private void Awake()
    {
        Instance = this;
        mainCamera = Camera.main;
    }

    private void Update()
    {
    }

    public void EndGame()
    {
        GameEndManager.Instance.EndGame();
    }

    public void RestartLevelNoSave()
    {
        Time.timeScale = 1;
        GameEndManager.Instance.RestartLevel(false);
    }

    public void RestartLevelSave()
    {
        Time.timeScale = 1;
        GameEndManager.Instance.RestartLevel(true);
    }

    public void NextLevel()
    {
        Time.timeScale = 1;
        GameEndManager.Instance.NextLevel(true);
    }

    /// <summary>
    /// Does nothing while a tutorial panel is open. The menu is shown if time was running and
    /// hidden if it was stopped, then timeScale flips between 0 and 1.
    /// </summary>
    public void PauseGame()
    {
        if (TutorialManager.Instance != null && TutorialManager.Instance.panelOpen)
            return;
        paused = !paused;
        pauseMenu.SetActive(Time.timeScale > 0 ? true : false);
        Time.timeScale = Time.timeScale > 0 ? 0 : 1;
    }

    public void ReturnToMenu()
    {
        Time.timeScale = 1;
        GameEndManager.Instance.BackToMenu(false);
    }
}
