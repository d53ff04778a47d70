/*
 * Renders the deco layer through an offscreen camera into a render texture shown on a quad, while
 * that layer is removed from the main in-game camera's culling mask. OnEnable sizes the camera and
 * quad from the main camera's orthographic size, creates the texture and does a first render.
 * Update swaps the layer between the main camera and the quad whenever activateCam changes, then
 * re-renders on a timer or once the main camera drifts too far. Refresh recentres on the main
 * camera, rescales if its zoom changed, and renders once.
 */
using UnityEngine;
using dorvino.code.game.utils;

public class DecoBakeCam : MonoBehaviour
{
    public Transform quad;
    public Material bakeMaterial;

    public bool activateCam = true;

    [Header("Refresh every X Seconds")]
    public bool useTimeRefresh = true;
    public int refreshRate = 5;

    [Header("Refresh when distance is larger than Y")]
    public bool useDistanceRefresh = true;
    public float refreshDistance = 5f;

    [Header("Technical Values")]
    public float quadXMultiplier = 4.7957f;
    public float quadYMultiplier = 1.5971f;

    public string decoLayerName = "Floor";
    public string defaultLayerName = "Default";

    public float ortoSizeMultiplier = 2;
    /// <summary>
    /// Only the field's starting value; while it differs from the main camera's size, Refresh
    /// recomputes scale and then stores the new size here.
    /// </summary>
    private float previousOrtoSize = 5;

    private float lastRefresh;
    private Camera cam;
    private Transform target;

    bool toolIsActive = false;
    RenderTexture rndrTexture;

    private void OnEnable()
    {
        cam = GetComponent<Camera>();
        // Kept disabled so it draws only on the explicit Render call in Refresh, not every frame.
        cam.enabled = false;

        cam.orthographicSize = Globals.Instance.InGameCamera.orthographicSize * ortoSizeMultiplier;
        quad.localScale = new Vector3(cam.orthographicSize * quadXMultiplier, cam.orthographicSize * quadYMultiplier, 1);

        // Resolution scales with the multiplier, so a 1920x1080 screen with multiplier 2 gives a
        // 3840x2160 texture with a 16-bit depth buffer.
        rndrTexture = new RenderTexture((int)(Screen.width * ortoSizeMultiplier), (int)(Screen.height * ortoSizeMultiplier), 16, RenderTextureFormat.ARGB32);
        rndrTexture.Create();
        cam.targetTexture = rndrTexture;
        bakeMaterial.mainTexture = rndrTexture;

        target = Globals.Instance.InGameCamera.transform;
        Refresh();
    }

    private void Update()
    {
        if (!activateCam)
        {
            if (toolIsActive)
            {
                // Switching off puts the deco layer back on the main camera and hides the quad,
                // once per change thanks to the flag.
                Globals.Instance.InGameCamera.cullingMask |= 1 << LayerMask.NameToLayer(decoLayerName);
                quad.gameObject.SetActive(false);
                toolIsActive = false;
            }
            return;
        }

        if (!toolIsActive)
        {
            // Drops the deco layer from the main camera so only the baked quad shows it.
            Globals.Instance.InGameCamera.cullingMask &= ~(1 << LayerMask.NameToLayer(decoLayerName));
            quad.gameObject.SetActive(true);
            toolIsActive = true;
        }

        if (target == null)
        {
            target = Globals.Instance.InGameCamera.transform;
        }

        bool shouldRefresh = false;

        if(useTimeRefresh)
        {
            // With refreshRate 5 and a last refresh at 10 seconds, a refresh fires once Time.time
            // passes 15.
            if (Time.time > (lastRefresh + refreshRate))
            {
                shouldRefresh = true;
            }
        }
        

        if(useDistanceRefresh)
        {
            // This object stays where the last refresh put it, so this measures how far the main
            // camera has moved since then.
            if (Vector3.Distance(transform.position, target.position) > refreshDistance)
            {
                shouldRefresh = true;
            }
        }

        if(shouldRefresh)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        
        if (target != null)
        {
            transform.position = target.position;
            
        }
        else
        {
            Debug.Log("Target Cam to use in Deco Bake is null!");
        }

        // Exact float comparison, so any zoom change rescales both camera and quad.
        if (previousOrtoSize != Globals.Instance.InGameCamera.orthographicSize)
        {
            cam.orthographicSize = Globals.Instance.InGameCamera.orthographicSize * ortoSizeMultiplier;
            quad.localScale = new Vector3(cam.orthographicSize * quadXMultiplier, cam.orthographicSize * quadYMultiplier, 1);
            previousOrtoSize = Globals.Instance.InGameCamera.orthographicSize;
        }

        lastRefresh = Time.time;

        // Manual render is needed because the camera component stays disabled.
        cam.Render();
    }
}
