/*
 * Plays sound effects through a pool of reusable AudioSource objects. Awake keeps a single
 * instance across scene loads and fills the pool with 50 clones of a template object holding an
 * AudioSource. Each PlaySound starts a coroutine that takes a pooled object, or clones a new one
 * when the pool is empty, picks a random clip, volume and pitch, waits out the clip and then
 * returns the object to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// One sound effect: a random clip from clips, with volume and pitch drawn between the min and max;
/// equal bounds give a fixed value.
/// </summary>
[System.Serializable]
public class Sound
{
    public List<AudioClip> clips;

    [Range(0f, 1f)] public float minVolume = 1f;
    [Range(0f, 1f)] public float maxVolume = 1f;

    [Range(0f, 2f)] public float minPitch = 1f;
    [Range(0f, 2f)] public float maxPitch = 1f;
}

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public Sound bearLeavingBush;
    public Sound bearRustle;
    public Sound bearScraping;
    public Sound bearStrike;
    public Sound beefCharge;
    public Sound buttonPress;
    public Sound buttonRelease;
    public Sound cameraThud;
    public Sound cameraWoosh;
    public Sound ingredientCatch;
    public Sound ingredientCooked;
    public Sound correctStreak;
    public Sound ingredientCut;
    public Sound cuttingHoleOpening;
    public Sound cuttingHoleClose;
    public Sound dailyPanelClose;
    public Sound dailyPanelOpen;
    public Sound error;
    public Sound figKiss;
    public Sound freezing;
    public Sound inflating;
    public Sound ingredientDestruction;
    public Sound ingredientExplosion;
    public Sound introductionGlory;
    public Sound introductionZoom;
    public Sound knifeStrike;
    public Sound laserBlast;
    public Sound laserWorking;
    public Sound meatSlap;
    public Sound menuClick;
    public Sound pageTurn;
    public Sound pineappleCharge;
    public Sound pineappleHit;
    public Sound pineappleThrow;
    public Sound portalExit;
    public Sound portalOpening;
    public Sound salmonBubbles;
    public Sound scoreIncrementing;
    public Sound sizzling;
    public Sound skewerComing;
    public Sound skewerEnter;
    public Sound skewerTick;
    public Sound ingredientSkewing;
    public Sound spawnPop;
    public Sound stamp;
    public Sound star;
    public Sound toggleOn;
    public Sound toggleOff;
    public Sound transitionWoosh;
    public Sound tutoWoosh;
    public Sound partyCannon;

    /// <summary>
    /// Objects cloned when the pool runs dry are enqueued afterwards too, so the pool grows to the
    /// highest number of sounds playing at once.
    /// </summary>
    public Queue<GameObject> receptaclePool;
    GameObject templateReceptacle;
    GameObject newReceptacle;

    private void Awake()
    {
        // A later copy destroys itself, so the first instance keeps serving across scenes.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        receptaclePool = new Queue<GameObject>();
        templateReceptacle = new GameObject();
        templateReceptacle.transform.parent = transform;
        templateReceptacle.AddComponent<AudioSource>();
        FillReceptaclePool();
    }

    private void Start()
    {

    }

    public void FillReceptaclePool()
    {
        for (int i = 0; i < 50; i++)
        {
            newReceptacle = Instantiate(templateReceptacle, transform);

            receptaclePool.Enqueue(newReceptacle);
        }
    }

    public void PlaySound(Sound _sound)
    {
        StartCoroutine(PlaySoundCoroutine(_sound));
    }

    public void PlaySound(Sound _sound, float pitch)
    {
        StartCoroutine(PlaySoundCoroutine(_sound, pitch));
    }

    public IEnumerator PlaySoundCoroutine(Sound _sound)
    {
        // Falls back to a fresh clone when all pooled sources are still playing, so overlapping
        // sounds are never dropped.
        GameObject _receptacle = receptaclePool.Count > 0 ? receptaclePool.Dequeue() : Instantiate(templateReceptacle, transform);

        AudioSource source = _receptacle.GetComponent<AudioSource>();
        source.enabled = true;
        // clips needs at least one entry; the integer Random.Range excludes Count, so any clip can
        // be picked.
        source.clip = _sound.clips[Random.Range(0, _sound.clips.Count)];
        source.volume = Random.Range(_sound.minVolume, _sound.maxVolume);
        source.pitch = Random.Range(_sound.minPitch, _sound.maxPitch);

        source.Play();
        // Playback length scales inversely with pitch: a 3 s clip at pitch 1.5 ends after 2 s. The
        // wait runs in scaled game time.
        yield return new WaitForSeconds(source.clip.length / source.pitch);
        source.enabled = false;
        // Disabled before it is requeued, so an idle pooled source stays silent until it is
        // dequeued again.
        receptaclePool.Enqueue(_receptacle);
    }

    public IEnumerator PlaySoundCoroutine(Sound _sound, float pitch)
    {
        GameObject _receptacle = receptaclePool.Count > 0 ? receptaclePool.Dequeue() : Instantiate(templateReceptacle, transform);

        AudioSource source = _receptacle.GetComponent<AudioSource>();
        source.enabled = true;
        source.clip = _sound.clips[Random.Range(0, _sound.clips.Count)];
        source.volume = Random.Range(_sound.minVolume, _sound.maxVolume);
        // Uses the caller's pitch as given instead of the Sound's pitch range.
        source.pitch = pitch;

        source.Play();
        yield return new WaitForSeconds(source.clip.length / source.pitch);
        source.enabled = false;
        receptaclePool.Enqueue(_receptacle);
    }
}
