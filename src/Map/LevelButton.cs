/*
 * Drives one level button on the map through a compact and an enlarged state. WriteText paints the
 * number, the stars, the name, the best score and the world sprite from the assigned Level.
 * Enlarge and Smallen run parallel DOTween animations on the body, the info panel, the stars and
 * the index and play icons. Coroutines gate the state flags: larger drops to false only 0.2 s into
 * shrinking, and mayClose turns on 0.8 s after enlarging. Update closes an enlarged button once it
 * is far from the camera, and it scales the body up as the camera comes near.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class LevelButton : MenuButton {

    public Transform bodyTransform;
    public TextMeshPro indexText;
    public TextMeshPro nameText;
    public TextMeshPro bestScoreText;
    public GameObject lockedSprite;
    public GameObject body;
    public Level level;

    public SpriteRenderer starSR1;
    public SpriteRenderer starSR2;
    public SpriteRenderer starSR3;
    public SpriteRenderer starShadowSR1;
    public SpriteRenderer starShadowSR2;
    public SpriteRenderer starShadowSR3;

    public Transform star1;
    public Transform star2;
    public Transform star3;
    public Transform starPos1;
    public Transform starPos2;
    public Transform starPos3;

    public Transform levelCompletion;
    public Transform indexTransform;
    public Transform playTransform;

    public SpriteRenderer buttonSR;

    /// <summary>
    /// Resting local positions of the three stars, captured in Start so that SmallenCoroutine can
    /// tween the stars back after Enlarge moved them onto the starPos targets.
    /// </summary>
    Vector3 baseStarPos1;
    Vector3 baseStarPos2;
    Vector3 baseStarPos3;

    public GameObject levelInfo;

    public int index;

    public bool larger;
    public Vector3 openingPos;

    /// <summary>
    /// Turned on only at the end of EnlargeCoroutine and cleared by Smallen; Update closes an
    /// enlarged button automatically only while this is true.
    /// </summary>
    bool mayClose;

    public float distFromMap;
    public float distFromCam;
    float bonusSize;
    public float minSizeDistance;
    

    void Start() {
        // These positions must be captured before Smallen runs below, because SmallenCoroutine
        // immediately tweens the stars back to them.
        baseStarPos1 = star1.transform.localPosition;
        baseStarPos2 = star2.transform.localPosition;
        baseStarPos3 = star3.transform.localPosition;

        Smallen();
    }

    public void Unlock() {
        lockedSprite.SetActive(false);
        WriteText();
    }

    public void WriteText() {
        // A locked level shows the lock sprite and an empty number; an unlocked one shows its
        // one-based number, so index 0 displays "1".
        if (level.unlocked == false) {
            lockedSprite.SetActive(true);
            indexText.text = "";
        }
        else {
            lockedSprite.SetActive(false);
            indexText.text = (level.index + 1).ToString();
        }

        // Completion is a star count: 0 or below lights none, 1 lights the first star, 2 lights
        // two, and any value of 3 or more lights all three.
        if (level.completion <= 0) {
            LockStar(1);
            LockStar(2);
            LockStar(3);
        }
        else if (level.completion == 1) {
            UnlockStar(1);
            LockStar(2);
            LockStar(3);
        }
        else if (level.completion == 2) {
            UnlockStar(1);
            UnlockStar(2);
            LockStar(3);
        }
        else {
            UnlockStar(1);
            UnlockStar(2);
            UnlockStar(3);
        }

        // The world index is printed as stored while the level number is shifted by one, so world
        // 0, level index 2 reads "Level 0-3".
        nameText.text = "Level " + level.worldIndex.ToString() + "-" + (level.index+1).ToString();
        bestScoreText.text = "Best : " + level.bestScore.ToString();

        // levelButtonsSprites needs an entry for every world index in use.
        buttonSR.sprite = Map.Instance.levelButtonsSprites[level.worldIndex];
    }

    public void Enlarge() {

        SoundManager.Instance.PlaySound(SoundManager.Instance.menuClick);
        SoundManager.Instance.PlaySound(SoundManager.Instance.inflating);

        // Moving levelCompletion from bodyTransform to the root keeps the distance-based body
        // scaling in Update from acting on it while enlarged; the local scale is then reset
        // because reparenting keeps the world scale.
        levelCompletion.SetParent(transform);
        levelCompletion.localScale = Vector3.one;

        openingPos = transform.position;

        larger = true;

        // Stops a pending SmallenCoroutine, which would otherwise set larger back to false after
        // this call, and restarts any earlier EnlargeCoroutine.
        StopAllCoroutines();
        body.transform.DOScale(ButtonManager.Instance.buttonLargerScale, 0.5f);

        levelInfo.transform.DOScale(Vector3.one, 0.5f);

        star1.DOLocalMove(starPos1.localPosition, 0.5f);
        star2.DOLocalMove(starPos2.localPosition, 0.5f);
        star3.DOLocalMove(starPos3.localPosition, 0.5f);

        star1.DOScale(1.3f, 0.5f);
        star2.DOScale(1.3f, 0.5f);
        star3.DOScale(1.3f, 0.5f);

        starShadowSR1.DOFade(0f, 0.5f);
        starShadowSR2.DOFade(0f, 0.5f);
        starShadowSR3.DOFade(0f, 0.5f);

        indexTransform.DOScale(0f, 0.5f);
        playTransform.DOScale(1f, 0.5f);

        StartCoroutine("EnlargeCoroutine");
    }
    IEnumerator EnlargeCoroutine() {
        // The 0.8 s wait outlasts the 0.5 s tweens and the 0.7 s map move in Map.CenterOnLevel, so
        // the distance check cannot close the button while it is still being centered.
        yield return new WaitForSeconds(0.8f);
        openingPos = transform.position;
        mayClose = true;
    }

    public void Smallen() {

        levelCompletion.SetParent(bodyTransform);
        levelCompletion.localScale = Vector3.one;

        // Auto-closing stops at once, but larger stays true until the coroutine's 0.2 s wait has
        // passed.
        mayClose = false;

        StartCoroutine("SmallenCoroutine");
    }

    IEnumerator SmallenCoroutine() {
        body.transform.DOScale(new Vector3(0.9f,0.9f,0.9f), 0.5f);

        levelInfo.transform.DOScale(Vector3.zero, 0.5f);

        star1.DOLocalMove(baseStarPos1, 0.3f);
        star2.DOLocalMove(baseStarPos2, 0.3f);
        star3.DOLocalMove(baseStarPos3, 0.3f);

        star1.DOScale(1f, 0.3f);
        star2.DOScale(1f, 0.3f);
        star3.DOScale(1f, 0.3f);

        indexTransform.DOScale(1f, 0.3f);
        playTransform.DOScale(0f, 0.3f);

        yield return new WaitForSeconds(0.2f);

        larger = false;

        // Restores the star shadows that Enlarge faded to zero alpha.
        starShadowSR1.DOColor(Color.white, 0.2f);
        starShadowSR2.DOColor(Color.white, 0.2f);
        starShadowSR3.DOColor(Color.white, 0.2f);

    }

    void Update() {

        distFromCam = Mathf.Abs(Vector3.Distance(transform.position, Camera.main.transform.position));

        // An enlarged, settled button closes itself once it is more than 15 units from the camera,
        // for example after the map has been dragged away.
        if (larger && distFromCam > 15 && mayClose) {
            print("close too far");
            Smallen();
        }

        #region Size Bonus
        if (distFromCam > minSizeDistance) {
            bodyTransform.localScale = Vector3.one;
        }
        else {
            // Near the camera the body grows by the curve's value on all axes; a curve result of
            // 0.2 gives a scale of 1.2, and beyond minSizeDistance the scale is exactly 1.
            bonusSize = Map.Instance.buttonSizeBonusCurve.Evaluate(distFromCam);
            bodyTransform.localScale = Vector3.one + new Vector3(bonusSize, bonusSize, bonusSize);
        }
        #endregion
    }

    public override void Activate() {
        // Base.Activate is not called, so the button never shrinks on a tap. The first tap centers
        // and enlarges the level, and a second tap while enlarged loads its scene; an empty
        // levelName loads nothing.
        if (canActivate && level.unlocked) {
            if (larger == false) {
                Map.Instance.CenterOnLevel(this);
            } else {
                if (level.levelName != "") {
                    SoundManager.Instance.PlaySound(SoundManager.Instance.menuClick);
                    MenuManager.Instance.LoadLevel(level.levelName);
                }
            }
        }
    }

    public void UnlockStar(int index) {
        // Any index of 1 or less selects star 1, 2 selects star 2, and anything above selects star
        // 3; LockStar maps the same way.
        if (index <= 1) {
            starSR1.color = ButtonManager.Instance.unlockedStarColor;
        }
        else if (index == 2) {
            starSR2.color = ButtonManager.Instance.unlockedStarColor;
        }
        else {
            starSR3.color = ButtonManager.Instance.unlockedStarColor;
        }
    }

    public void LockStar(int index) {
        if (index <= 1) {
            starSR1.color = ButtonManager.Instance.lockedStarColor;
        }
        else if (index == 2) {
            starSR2.color = ButtonManager.Instance.lockedStarColor;
        }
        else {
            starSR3.color = ButtonManager.Instance.lockedStarColor;
        }
    }

}
