/*
 * Adds its own AudioSource in Awake and plays the assigned clip in Start. Volume then comes from
 * one of two sources: DOTween fades requested through ChangeVolume, or, when adaptsToFloat is set,
 * volumeFloat rescaled every frame in Update. The two modes are exclusive, because Update would
 * overwrite any fade.
 */
using DG.Tweening;
using UnityEngine;

public class DynamicAudioSource : MonoBehaviour
{
    AudioSource source;
    public AudioClip clip;
    public float baseVolume;
    public bool startsMuted;
    public float volumeFloat;
    public bool adaptsToFloat;
    public bool loops;

    float volumeMultiplier;

    private void Awake()
    {
        source = gameObject.AddComponent<AudioSource>();
    }

    private void Start()
    {
        source.playOnAwake = false;
        if(clip != null)
            Begin(clip, baseVolume);
    }

    public void Begin(AudioClip clip, float volume)
    {
        source.clip = clip;
        source.loop = loops;
        if (startsMuted)
        {
            source.volume = 0;
        }
        else
            source.volume = volume;
        // Rescales volumeFloat so that a value equal to baseVolume plays at full volume: with
        // baseVolume 0.5 the multiplier is 2, so a volumeFloat of 0.3 plays at 0.6.
        volumeMultiplier = 1 / baseVolume;
        source.Play();
    }

    public void ChangeVolume(float _volume, float _speed)
    {
        // Restarts playback if it stopped, so a fade up from silence can be heard.
        if (!source.isPlaying)
            source.Play();
        if(!adaptsToFloat)
            source.DOFade(_volume, _speed);
    }

    void Update()
    {
        if (adaptsToFloat)
            source.volume = volumeFloat * volumeMultiplier;
    }
}
