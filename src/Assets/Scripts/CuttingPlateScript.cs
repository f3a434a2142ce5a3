/*
 * Swings a knife over the plate when any linked button is newly pressed, cutting the ingredients
 * under three strike points. CutAnim chains tweens that draw the knife out, strike at -offset, 0
 * and +offset along x, and return it to the pose saved in Start. Each strike calls Cut, which asks
 * every ingredient in the box to be cut. A cut can also advance the base tutorial at step 2, and
 * the advance is deferred through tutorialWillGoOn while a tutorial panel is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CuttingPlateScript : MonoBehaviour {
	public Transform knifeTransform;
	public GameObject cutVFX;
	public Vector3 plateSize;
	public float offset;
	public LayerMask ingredientsMask;
	Transform cTransform;
	KnifeState state;
	Vector3 knifeSheathedPosition, knifeSheathedRotation, knifeSheathedForward;
	Collider[] ingredientsHit;
	IngredientScript ingredientCache;
	public List<ButtonScript> buttons = new List<ButtonScript>();
	List<ButtonState> lastFrameStates = new List<ButtonState>();
	/// <summary>
	/// Set when a cut should advance the tutorial but a panel was open; Update advances the
	/// tutorial once the panel closes.
	/// </summary>
	bool tutorialWillGoOn;

	void Start() {
		cTransform = transform;
		GameManager.Instance.transformationPosition.Add(cTransform);
		knifeSheathedPosition = knifeTransform.position;
		knifeSheathedRotation = knifeTransform.eulerAngles;
		knifeSheathedForward = knifeTransform.forward;

		//reset last frame states
		for (int i = 0; i < buttons.Count; i++) {
			lastFrameStates.Add(ButtonState.Off);
		}
	}

	void Update() {

		//if some button actives for the first time / button triggered
		for (int i = 0; i < buttons.Count; i++) {
			// Only an Off-to-On button change starts a swing, and only while the knife is
			// sheathed.
			if (buttons[i].state == ButtonState.On && lastFrameStates[i] == ButtonState.Off && state == KnifeState.In) {
				CutAnim();
			}
			lastFrameStates[i] = buttons[i].state;
		}

		if (tutorialWillGoOn) {
			if (!TutorialManager.Instance.panelOpen) {
				tutorialWillGoOn = false;
				TutorialManager.Instance.BaseTutorialNextStep();
			}
		}
	}

	void Cut(Vector3 position) {
		SoundManager.Instance.PlaySound(SoundManager.Instance.knifeStrike);
		ingredientsHit = Physics.OverlapBox(position, plateSize / 2, Quaternion.identity, ingredientsMask.value);
		for (int i = 0; i < ingredientsHit.Length; i++) {
			ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();
			// The tutorial step and effects run only when OnCut returns true for this ingredient.
			if (ingredientCache.OnCut()) {
				if (TutorialManager.Instance != null) {
					if (TutorialManager.Instance.baseTutorialOngoing && TutorialManager.Instance.baseStepIndex == 2) {
						if (!TutorialManager.Instance.panelOpen) {
							if (ingredientCache.cooked == false) {
								TutorialManager.Instance.BaseTutorialNextStep();

								
							}
						}
						else {
							tutorialWillGoOn = true;
						}
					}
				}

				SoundManager.Instance.PlaySound(SoundManager.Instance.ingredientCut);

				Instantiate(cutVFX, ingredientCache.cTransform.position, Quaternion.Euler(new Vector3(0, 0, 0)));
			}
		}
	}

	void CutAnim() {
		if (TutorialManager.Instance != null) {
			if (TutorialManager.Instance.baseTutorialOngoing == true) {
				StartCoroutine("TutorialGet");
			}
		}

		// While scoring, no swing starts, though the tutorial coroutine above has already been
		// started.
		if (SkewerManager.Instance.state == SkewerState.Scoring) {
			return;
		}

		state = KnifeState.Out;
		SoundManager.Instance.PlaySound(SoundManager.Instance.tutoWoosh);

		knifeTransform.DORotate(new Vector3(-30, 180, -90), 0.2f).SetEase(Ease.InOutExpo);

		knifeTransform.DOMove(knifeSheathedPosition - knifeSheathedForward * 4, 0.1f).SetEase(Ease.OutBack).OnComplete(() => {
			knifeTransform.DOMove(this.transform.position + Vector3.up * 3 + Vector3.right * -1, 0.1f).OnComplete(() => {
				knifeTransform.DORotate(new Vector3(10, 180, -90), 0.1f);
				Sequence sequence = DOTween.Sequence();
				// The loop makes three passes, i = -1, 0 and 1; with offset 0.5 the strikes land
				// at x -0.5, 0 and 0.5 relative to the plate. tempI is copied on each pass so each
				// Cut callback keeps its own value.
				for (float i = -1; i <= 1; i++) {
					float tempI = i * offset;
					sequence.Append(knifeTransform.DOMove(this.transform.position + Vector3.up * 0.5f + Vector3.right * tempI, 0.1f).OnComplete(() => Cut(this.transform.position + Vector3.right * tempI)));
					sequence.Append(knifeTransform.DOMove(this.transform.position + Vector3.up * 3 + Vector3.right * tempI, 0.1f));
				}
				
				// The 0.6 s delay matches the six 0.1 s moves of the strike sequence, so the knife
				// returns after the last strike; state goes back to In only once the knife is
				// sheathed again.
				knifeTransform.DORotate(knifeSheathedRotation, 0.2f).SetEase(Ease.InExpo).SetDelay(0.6f);
				knifeTransform.DOMove(knifeSheathedPosition - knifeSheathedForward * 4, 0.1f).SetDelay(0.6f).OnComplete(() => knifeTransform.DOMove(knifeSheathedPosition, 0.1f).OnComplete(() => state = KnifeState.In));
				
			});
		});
	}

	void OnDrawGizmosSelected() {
		for (float i = -1; i <= 1; i++) {
			Gizmos.DrawWireCube(this.transform.position + Vector3.right * i * offset, plateSize);
		}
	}

	IEnumerator TutorialGet() {
		yield return new WaitForSeconds(1.5f);
		TutorialManager.Instance.GetActiveIngredient();
	}
}
