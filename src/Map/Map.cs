/*
 * Builds and scrolls the horizontal strip of level buttons. InitializeMap runs once after
 * MenuManager loads its data. It lays the levels out in one flat order, sets each level's unlock
 * state from the previous level's completion, and places a world case centered above each world's
 * group. Update turns a horizontal drag inside a band of the screen into movement of the strip,
 * and the movement keeps gliding with decaying speed after release. CenterOnLevel slides the strip
 * under the camera, shrinks every other enlarged button, and enlarges the chosen one.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Map : MonoBehaviour {

    public static Map Instance;

    public GameObject levelButton;
    public List<Sprite> levelButtonsSprites;

    public List<Sprite> worldButtonsSprites;

    public float levelButtonDistance;
    public float minX;
    public float maxX;
    public float scrollMinY;
    public float scrollMaxY;

    Vector3 lastTouchPos;

    public float scrollSpeed;
    public float smoothSpeed;

    public bool scrolling;
    public bool decaying;
    public float decayingMultiplier;

    public Animator levelInfoAnim;
    public float levelInfoYPos;

    public GameObject leftMoveArrow;
    public GameObject rightMoveArrow;

    Vector3 newPos;

    Vector3 move;
    Vector3 lastMove;
    /// <summary>
    /// SmoothDamp velocity shared by both the drag phase and the decay phase, so the motion carries
    /// over smoothly on release.
    /// </summary>
    Vector3 reference;

    Vector3 worldPoint;

    [Header("Level Buttons")]
    GameObject newButton;
    LevelButton levelButtonScript;
    public GameObject skewerEnd;
    public List<LevelButton> levelButtons;
    bool putsDistance;

    // Size distance curves
    public AnimationCurve buttonSizeBonusCurve;

    [Header("World Cases")]
    public Transform worldCasesParent;
    GameObject newWorldCase;
    public WorldButton worldButton;

    public float worldDistance;

    float targetX;
    float dist;

    void Awake() {
        Instance = this;
    }

    void Update() {

        // Only presses whose world-space y lies strictly between scrollMinY and scrollMaxY start a
        // drag, and the previous glide speed is cleared when one does.
        if (InputUtility.Pressed(0)) {
            worldPoint = Camera.main.ScreenToWorldPoint(InputUtility.Position(0));
            if (worldPoint.y < scrollMaxY && worldPoint.y > scrollMinY) {
                RaycastHit hit;
                Physics.Raycast(Camera.main.ScreenPointToRay(InputUtility.Position(0)), out hit);
                lastTouchPos = InputUtility.Position(0);
                scrolling = true;
                lastMove = Vector3.zero;
                move = new Vector3((InputUtility.Position(0).x - lastTouchPos.x) * (scrollSpeed * Time.deltaTime), 0, 0);
            }

        }

        if (InputUtility.Released(0)) {
            scrolling = false;
            decaying = true;

        }

        if (scrolling) {

            newPos = transform.position;
            // The step is the finger's pixel delta scaled by scrollSpeed and the frame time; a 20
            // px move with scrollSpeed 0.5 at deltaTime 0.02 shifts the target by 0.2 units.
            move = new Vector3((InputUtility.Position(0).x - lastTouchPos.x) * (scrollSpeed * Time.deltaTime), 0, 0);
            newPos += move;
            lastMove = move;
            // The strip's x is clamped to the range minX to maxX.
            if (newPos.x > maxX) {
                newPos.x = maxX;
            }
            if (newPos.x < minX) {
                newPos.x = minX;
            }

            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref reference, smoothSpeed);

            lastTouchPos = InputUtility.Position(0);

        }

        if (decaying) {

            // The last drag step keeps pushing the strip after release and shrinks by
            // decayingMultiplier each frame; with 0.1 and 0.9 the steps are 0.1, 0.09, 0.081 and
            // so on, until they reach 0.001 or less. This only ends if the multiplier is below 1.
            newPos = transform.position + lastMove;
            if (newPos.x > maxX) {
                newPos.x = maxX;
            }
            if (newPos.x < minX) {
                newPos.x = minX;
            }

            transform.position = Vector3.SmoothDamp(transform.position, newPos, ref reference, smoothSpeed);

            lastMove *= decayingMultiplier;

            if (Mathf.Abs(lastMove.x) <= 0.001f) {
                decaying = false;
            }



        }

    }

    public void InitializeMap() {

        int currentIndex = 0;
        int worldIndex = 0;
        int levelIndex = 0;

        // The loop walks levelCompletions in flat order while worldIndex and levelIndex track the
        // matching world and the level within it.
        foreach (int c in  MenuManager.Instance.levelCompletions) {

            World world = MenuManager.Instance.worlds[worldIndex]; 

            newButton = Instantiate(levelButton, transform);
            // Each button's x is the flat index times levelButtonDistance plus the world index
            // times worldDistance. With values of 2 and 3, the first level of world 1 after five
            // levels in world 0 sits at 5*2 + 1*3 = 13.
            newButton.transform.position = transform.position + new Vector3(levelButtonDistance * currentIndex,0,0);

            // World Offset
            newButton.transform.position += new Vector3(worldIndex*worldDistance, 0, 0);

            levelButtonScript = newButton.GetComponent<LevelButton>();
            levelButtons.Add(levelButtonScript);
            levelButtonScript.level = MenuManager.Instance.worlds[worldIndex].levels[levelIndex];
            levelButtonScript.level.bestScore = MenuManager.Instance.bestScores[currentIndex];

            levelButtonScript.level.worldIndex = worldIndex;
            levelButtonScript.level.index = levelIndex;

            levelButtonScript.index = currentIndex;
            levelButtonScript.level.completion = MenuManager.Instance.levelCompletions[currentIndex];
            // Unless every level is unlocked by setting, the first level is always open and every
            // other level opens once the level before it in flat order has a completion above 0,
            // across world boundaries too.
            if (MenuManager.Instance.allLevelsUnlocked) {
                levelButtonScript.level.unlocked = true;
            } else {
                if (currentIndex > 0) {
                    if (MenuManager.Instance.levelCompletions[currentIndex - 1] > 0) {
                        levelButtonScript.level.unlocked = true;
                    }
                    else {
                        levelButtonScript.level.unlocked = false;
                    }
                }
                else {
                    levelButtonScript.level.unlocked = true;
                }
            }

            levelButtonScript.WriteText();

            // World stage up
            levelIndex += 1;
            // After a world's last level the walk moves to level 0 of the next world.
            if (levelIndex >= MenuManager.Instance.worlds[worldIndex].levels.Count) {
                levelIndex = 0;
                worldIndex += 1;
            }
            // The loop breaks before currentIndex is incremented, so after the loop currentIndex
            // holds the last level's flat index.
            if (worldIndex >= MenuManager.Instance.worlds.Count) {
                break;
            }

            currentIndex += 1;

        }

        // With 10 levels in 2 worlds currentIndex ends at 9, so the skewer end sits one spacing
        // past the last button: 10*levelButtonDistance + 2*worldDistance, slightly lowered.
        skewerEnd.transform.position = transform.position + new Vector3(levelButtonDistance*(currentIndex+1) + MenuManager.Instance.worlds.Count*worldDistance, -0.007f, 0);

        currentIndex = 0;
        int nextIndex = 0;

        foreach (World world in MenuManager.Instance.worlds) {
            newWorldCase = Instantiate(worldButton.transform.parent.gameObject, worldCasesParent);
            // Each world case is placed halfway between the x of its world's first and last
            // button, then raised 4 units. This relies on levelButtons being in flat order and on
            // each world having at least one level.
            newWorldCase.transform.position = levelButtons[nextIndex].transform.position + new Vector3((levelButtons[nextIndex + world.levels.Count-1].transform.position.x - levelButtons[nextIndex].transform.position.x) / 2, 0, 0);
            nextIndex += world.levels.Count;
            newWorldCase.transform.position += new Vector3(0, 4, 0);

            newWorldCase.GetComponentInChildren<WorldButton>().Initialize(currentIndex);

            currentIndex++;
        }

        // The template world case has been cloned for every world and is hidden.
        worldButton.transform.parent.gameObject.SetActive(false);

    }

    /// <summary>
    /// Only unlocked levels are refreshed, through Unlock, which rewrites their text; locked
    /// buttons are left as they are.
    /// </summary>
    public void RefreshLevelButtonState() {
        foreach (LevelButton lvl in levelButtons) { 
            if (lvl.level.unlocked) {
                lvl.Unlock();
            }
        }
    }

    public void CenterOnLevel(LevelButton levelButton) {
        // Shifts the strip by the camera-to-button x gap; with the camera at 0, the button at 5
        // and the strip at 2, the strip tweens to -3 and the button ends up under the camera.
        dist = MenuCamera.Instance.transform.position.x - levelButton.transform.position.x;
        targetX = transform.position.x + dist;
        transform.DOMoveX(targetX, 0.7f);
        SmallenAll(levelButton);
        levelButton.Enlarge();
    }

    public void DeactivateAll() {
        foreach (LevelButton lvl in levelButtons) {
            lvl.canActivate = false;
        }
    }

    public void ActivateAll() {
        foreach (LevelButton lvl in levelButtons) {
            lvl.canActivate = true;
        }
    }

    public void SmallenAll() {
        foreach (LevelButton lvl in levelButtons) {
            if (lvl.larger) {
                lvl.Smallen();
            }
        }
    }

    public void SmallenAll(LevelButton exception) {
        foreach (LevelButton lvl in levelButtons) {
            // Buttons are matched by their flat index rather than by reference.
            if (exception.index != lvl.index) {
                if (lvl.larger) {
                    lvl.Smallen();
                }
            }
        }
    }
}
