using DG.Tweening;
using UnityEngine;

public class OpeningScreen : MonoBehaviour
{
    public static OpeningScreen Instance;

    // The screen covers the scene at the center, and is out of sight at openPosition
    public RectTransform screen;
    public Vector2 openPosition;
    public float transitionDuration;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Each scene starts covered, and the screen then slides away to openPosition.
        screen.anchoredPosition = Vector2.zero;
        screen.DOAnchorPos(openPosition, transitionDuration).SetEase(Ease.InOutExpo);
    }

    // Covers the scene before a scene change
    public void Close()
    {
        // This is checked because a scene may have no SoundManager.
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlaySound(SoundManager.Instance.transitionWoosh);
        }
        // This only starts the tween. It does not wait for the tween or load a scene.
        screen.DOAnchorPos(Vector2.zero, transitionDuration).SetEase(Ease.InOutExpo);
    }
}
