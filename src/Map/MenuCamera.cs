/*
 * Tweens the menu camera between anchor transforms. The move's duration grows with the distance,
 * so long trips take longer. One overload starts the move at once, and the other stores the target
 * and starts it after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MenuCamera : MonoBehaviour {

    public static MenuCamera Instance;

    public Transform mainMenuT;
    public Transform mapT;
    public Transform recipeBookT;
    public Transform pantryT;

    /// <summary>
    /// Despite its name this holds the tween duration: the planar distance times standardSpeed, so
    /// 10 units at 0.05 take 0.5 s.
    /// </summary>
    float speed;
    Vector3 nextPos;
    public float standardSpeed;

    void Awake() {
        Instance = this;
    }

    public void MoveToPosition(Vector3 pos, float delay) {
        // Vector2.Distance ignores z, so only the x and y gap sets the duration.
        speed = Vector2.Distance(transform.position, pos);
        speed *= standardSpeed;
        nextPos = pos;
        StartCoroutine(WaitThenGo(delay));
    }

    public void MoveToPosition(Vector3 pos) {
        SoundManager.Instance.PlaySound(SoundManager.Instance.pageTurn);
        speed = Vector2.Distance(transform.position, pos);
        speed *= standardSpeed;
        transform.DOMove(pos, speed).SetEase(Ease.OutBack, 1.01f);
    }

    /// <summary>
    /// Uses nextPos and speed stored by the delayed overload; the page-turn sound plays only when
    /// the move actually starts.
    /// </summary>
    public IEnumerator WaitThenGo(float delay) {
        yield return new WaitForSeconds(delay);
        SoundManager.Instance.PlaySound(SoundManager.Instance.pageTurn);
        transform.DOMove(nextPos, speed).SetEase(Ease.OutBack, 1.01f);
    }
}
