/*
 * Opens a trapdoor when any linked button is newly pressed, drops the ingredients lying over it,
 * and sends them back out through a portal at a random spawn-zone point. Update collects
 * ingredients inside the hole box while the doors are open. It moves each one that sinks below
 * portalDepth from ingredientsFalling to ingredientsToCut. Once nothing has arrived for 0.2
 * seconds, the OpenPortal coroutine respawns queued uncut ingredients one at a time, plays a
 * coloured burst for cut ones, and destroys the dropped originals. The openedPortal flag stops a
 * second coroutine from starting while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CuttingHoleScript : MonoBehaviour {
	public GameObject destroyedIngredientFX;
	public Vector3 holeSize;
	public float portalDepth, portalSpawnDelay, doorMoveSpeed;
	public Transform topDoor, bottomDoor, portalTransform;
	public SpawnZoneScript spawnZone;
	public GameObject inPortalFX, outPortalFX;
	CuttingHoleState state;
	public LayerMask ingredientsMask;
	Transform cTransform;
	float lastCutIngredientTimestamp;
	bool openedPortal;
	Collider[] ingredientsHit;
	IngredientScript ingredientCache;
	Vector3 portalPosition;
	public List<ButtonScript> buttons = new List<ButtonScript>();
	/// <summary>
	/// Holds each button's state from the previous frame, index-aligned with buttons; Start fills
	/// it so both lists have the same length.
	/// </summary>
	List<ButtonState> lastFrameStates = new List<ButtonState>();
	List<IngredientScript> ingredientsFalling = new List<IngredientScript>();
	List<IngredientScript> ingredientsToCut = new List<IngredientScript>();
	List<IngredientScript> ingredientsToCutCopy = new List<IngredientScript>();

	void Start() {
		cTransform = transform;
		GameManager.Instance.transformationPosition.Add(cTransform);

		//reset last frame states
		for (int i = 0; i < buttons.Count; i++) {
			lastFrameStates.Add(ButtonState.Off);
		}


		//set portal transform to 0 scale
		portalTransform.DOScale(0, 0);
	}

	void Update() {
		//if some button actives for the first time / button triggered
		for (int i = 0; i < buttons.Count; i++) {
			// Only an Off-to-On change counts, and only while the doors are closed, so holding a
			// button or pressing during the door animation does nothing.
			if (buttons[i].state == ButtonState.On && lastFrameStates[i] == ButtonState.Off && state == CuttingHoleState.Closed) {
				OpenAnim();
			}
			lastFrameStates[i] = buttons[i].state;
		}

		if (state == CuttingHoleState.Open) {
			//get ingredient beneath
			ingredientsHit = Physics.OverlapBox(transform.position, holeSize / 2, Quaternion.identity, ingredientsMask.value);

			for (int i = 0; i < ingredientsHit.Length; i++) {
				ingredientCache = ingredientsHit[i].GetComponent<IngredientScript>();
				Debug.Log(ingredientCache.ingredient.name);

				//disable ingredient's collider and wake it up
				ingredientCache.cCollider.enabled = false;
				ingredientCache.rb.WakeUp();
				if (!ingredientsFalling.Contains(ingredientCache)) {
					ingredientsFalling.Add(ingredientCache);
				}
			}
		}

		//if an ingredient is falling and has passed the cutting hole's edge
		for (int i = 0; i < ingredientsFalling.Count; i++) {
			if (ingredientsFalling[i].cTransform.position.y < portalDepth) {
				Instantiate(inPortalFX, new Vector3(ingredientsFalling[i].cTransform.position.x, portalDepth, ingredientsFalling[i].cTransform.position.z), inPortalFX.transform.rotation);
				lastCutIngredientTimestamp = Time.time;
				ingredientsToCut.Add(ingredientsFalling[i]);
				GameManager.Instance.ingredients.Remove(ingredientsFalling[i]);
				// Removing an item shifts the later items down one slot, so i is stepped back to
				// check the item now at this index.
				ingredientsFalling.Remove(ingredientsFalling[i]);
				i--;
				
			}
		}

		//open portal if nothing comes for 0.2 sec
		if (Time.time > lastCutIngredientTimestamp + 0.2f && ingredientsToCut.Count > 0 && !openedPortal) {
			StartCoroutine(OpenPortal());
		}
	}

	IEnumerator OpenPortal() {
		SoundManager.Instance.PlaySound(SoundManager.Instance.portalOpening);
		openedPortal = true;

		//make copies
		for (int i = 0; i < ingredientsToCut.Count; i++) {
			ingredientsToCutCopy.Add(ingredientsToCut[i]);
		}

		//create portal animation
		portalPosition = spawnZone.GetRandomPointOnMesh();
		portalTransform.position = portalPosition;
		portalTransform.DOScale(1, 0.2f).SetEase(Ease.OutBack, 1.01f);


		//spawn delay
		while (ingredientsToCutCopy.Count > 0) {
			for (int i = 0; i < 1; i++) {
				SoundManager.Instance.PlaySound(SoundManager.Instance.portalExit);
				Instantiate(outPortalFX, portalPosition, outPortalFX.transform.rotation);

				// An uncut ingredient is respawned with the same ingredient and cooked flag, then
				// launched upward with a small random sideways push.
				if (!ingredientsToCutCopy[0].cut) {
					ingredientCache = SpawnManager.Instance.SpawnIngredient(ingredientsToCutCopy[0].ingredient, true, ingredientsToCutCopy[0].cooked);
					IngredientScript spawnedIngredient = ingredientCache;
					ingredientCache.cTransform.position = portalPosition;
					ingredientCache.cCollider.enabled = false;
					ingredientCache.rb.velocity = new Vector3(Random.Range(-2f, 2f), 25, Random.Range(-2f, 2f));
					// A tween to the hole's current position moves nothing and serves as a 0.5
					// second timer, so the spawned ingredient's collider comes back only after its
					// launch.
					this.transform.DOMove(this.transform.position, 0.5f).OnComplete(() => spawnedIngredient.cCollider.enabled = true);
				}
				//destroyed ingredient
				else {
					GameObject _go = Instantiate(destroyedIngredientFX, portalPosition, destroyedIngredientFX.transform.rotation);

					//change particles colour
					CustomParticleColor[] _parts = _go.transform.GetComponentsInChildren<CustomParticleColor>();
					for (int j = 0; j < _parts.Length; j++) {
						_parts[j].ChangeColor(ingredientsToCutCopy[0].ingredient.bloodColor);
					}

					yield return new WaitForSeconds(portalSpawnDelay);
					break;
				}

				yield return new WaitForSeconds(portalSpawnDelay);
			}

			//clean
			Destroy(ingredientsToCut[0].gameObject);
			ingredientsToCut.RemoveAt(0);
			ingredientsToCutCopy.RemoveAt(0);
		}

		//shut down portal animation
		portalTransform.DOScale(0, 0.2f).SetEase(Ease.InBack, 1.01f);

		openedPortal = false;
	}

	void OpenAnim() {
		SoundManager.Instance.PlaySound(SoundManager.Instance.cuttingHoleOpening);
		state = CuttingHoleState.Open;

		topDoor.DOLocalMoveX(2, doorMoveSpeed).SetEase(Ease.OutExpo);
		// The doors slide apart to ±2, and only after the bottom door finishes do both slide back
		// to ±0.67; the state returns to Closed when that second tween completes.
		bottomDoor.DOLocalMoveX(-2, doorMoveSpeed).SetEase(Ease.OutExpo).OnComplete(() => {
			SoundManager.Instance.PlaySound(SoundManager.Instance.cuttingHoleClose);
			topDoor.DOLocalMoveX(0.67f, doorMoveSpeed).SetEase(Ease.InExpo);
			bottomDoor.DOLocalMoveX(-0.67f, doorMoveSpeed).SetEase(Ease.InExpo).OnComplete(() => state = CuttingHoleState.Closed);
		});
	}

	void OnDrawGizmosSelected() {
		Gizmos.DrawWireCube(this.transform.position, holeSize);
	}

}
