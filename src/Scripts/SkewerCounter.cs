/*
 * Shows the current skewer's countdown and how many skewers remain, reading both from
 * SkewerUIManager and the level data each frame. Show pops the display in and Hide turns it off.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class SkewerCounter : MonoBehaviour
{
    public static SkewerCounter Instance;

    public GameObject display;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI skewersLeftText;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // Rounded up, so 0.2 seconds left still reads 1.
        timeText.text = Mathf.CeilToInt(SkewerUIManager.Instance.timeLeft).ToString();
        // With skewerAmount 5 and currentSkewer 2, this reads 3.
        skewersLeftText.text = (SpawnManager.Instance.levelData.skewerAmount - SkewerUIManager.Instance.currentSkewer).ToString();
    }

    public void Show()
    {
        display.SetActive(true);
        display.transform.localScale = Vector3.zero;
        display.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack, 1.01f);
    }

    public void Hide()
    {
        display.SetActive(false);
    }

    // Runs the current countdown out, speed times faster, so the skewer comes now
    public void SkipToNextSkewer(int speed)
    {
        // StartSkewer sets the speed back to 1 for the next skewer.
        SkewerUIManager.Instance.countdownSpeed = speed;
    }
}
