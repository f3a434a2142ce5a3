/*
 * Shows the mute or muted sprite to match MenuManager's muted flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuMuteButton : MonoBehaviour {

    Image image;

    public Sprite muteSprite;
    public Sprite mutedSprite;

    void Start() {
        image = GetComponent<Image>();
    }

    /// <summary>
    /// The flag is polled every frame, so the icon follows any change to muted.
    /// </summary>
    void Update() {
        if (MenuManager.Instance.muted) {
            image.sprite = mutedSprite;
        }
        else {
            image.sprite = muteSprite;
        }
    }
}
