using UnityEngine;

public class ShadowCameraScript : MonoBehaviour
{

    Camera cam;
    // Start is called before the first frame update
    void Start()
    {
        cam = GetComponent<Camera>();
    }

    void OnPostRender()
    {
        // Marks the target texture's contents as not needing to be kept after each render.
        cam.activeTexture.DiscardContents();
    }
}
