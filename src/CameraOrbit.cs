/*
 * Drives the main camera and world streaming. Update builds a target pose: Q and E orbit the yaw
 * and the scroll wheel sets distance between 4 and 12. The pose trails Target from behind, or
 * flies on the movement axes when FreeCam is on or there is no target. LateUpdate asks
 * TerrainManager to load terrain when the watched position changes chunk and scenery when it
 * changes whole unit. It then eases the real transform toward TruePosition and TrueRotation, which
 * other scripts read as the camera's intended pose.
 */
using UnityEngine;

public class CameraOrbit : MonoSingleton<CameraOrbit>
{
    public Transform Target;
    [SerializeField]
    private Transform mouseCollider;
    [SerializeField]
    public Camera camera;
    private Vector3 lastSmoothedPosition;
    public Vector3 TruePosition;
    public Quaternion TrueRotation;
    private Vector2Int lastWorldPosition;
    private Vector2Int lastIntPosition;

    public int EntityRenderDistance = 16;
    public int TerrainRenderDistance = 2;
    public int SceneryRenderDistance = 16;
	private float zoomMin = 4f;
	private float zoomMax = 12f;
	private float zoomSpeed = 4f;
	private float x = 0.0f;
	private float y = 0.0f;
    private float orbitSpeed = 100f;
    private float distance = 8f;
    private bool initialized = false;

    public bool FreeCam = false;
    public float FreeCamSpeed = 20f;

    private void Start()
    {
        // Seeded so the first LateUpdate sees a change and calls LoadWorldChunks, unless the
        // watched position's chunk is itself (-1, -1).
        lastWorldPosition = new Vector2Int(-1, -1);
        this.TruePosition = this.transform.position;
        this.TrueRotation = this.transform.rotation;

        x = TrueRotation.eulerAngles.y;
        y = TrueRotation.eulerAngles.x;
    }

    /// <summary>
    /// Runs once, from the first LateUpdate, and initialises chunks only when there is no Target to
    /// follow.
    /// </summary>
    private void Initialize(Vector3 position, bool initChunks = false) {
        this.initialized = true;
        if(initChunks)
            TerrainManager.Instance.InitializeChunks(position);
    }

    private void Update()
    {
        lastSmoothedPosition = transform.position;

        if(Input.GetKeyDown(KeyCode.Space))
            ToggleFreeCamera();

        // Orbit Camera
        if(Input.GetMouseButton(1)) {
            float hVelocity = Input.GetAxis("Mouse X");
            if(hVelocity != 0) {
            }
        } else {
            if(Input.GetKey(KeyCode.Q)) {
                x -= orbitSpeed * Time.deltaTime;
            }
            if(Input.GetKey(KeyCode.E)) {
                x += orbitSpeed * Time.deltaTime;
            }
        }
        TrueRotation = Quaternion.Euler(y, x, 0);

        // Zoom Camera
        distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * zoomSpeed, zoomMin, zoomMax);
        mouseCollider.localPosition = new Vector3(0, 0, distance);
        Vector3 orbitOffset = new Vector3(0.0f, 0.0f, -distance);

        // Final Positioning
        if(FreeCam || Target == null) {
            TruePosition += new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * FreeCamSpeed * Time.deltaTime;
        } else {
            TruePosition = TrueRotation * orbitOffset + Target.position;
        }
    }

    private void LateUpdate()
    {
        Vector3 position = TruePosition + new Vector3(0, 0, distance * Mathf.Sin(0f));

        // While following, streaming tracks the target rather than the camera, which sits several
        // units behind it.
        if(Target != null && !FreeCam)
            position = Target.position;

        if(!initialized)
            Initialize(position, Target == null);
 
        // Integer division gives the chunk index: with a TerrainSize of 16, x = 37.9 becomes 37 /
        // 16 = 2.
        Vector2Int worldPosition = new Vector2Int((int)position.x / WorldChunk.TerrainSize, (int)position.z / WorldChunk.TerrainSize);

        if(lastWorldPosition != worldPosition) {
            TerrainManager.Instance.LoadWorldChunks(lastWorldPosition, worldPosition);
        }

        lastWorldPosition = worldPosition;

        Vector2Int intPosition = new Vector2Int((int)position.x, (int)position.z);

        if(lastIntPosition != intPosition) {
            TerrainManager.Instance.LoadSceneryChunks(lastIntPosition, intPosition);
        }

        lastIntPosition = intPosition;

        SmoothCamera();
    }

    private void SmoothCamera() {
        // Each frame closes deltaTime * 5 of the remaining gap, about 8% at 60 fps, so the camera
        // lags and eases toward the target pose.
        transform.position = Vector3.Lerp(transform.position, TruePosition, Time.deltaTime * 5);
        transform.rotation = Quaternion.Slerp(transform.rotation, TrueRotation, Time.deltaTime * 5);
    }

    private void ToggleFreeCamera() {
        FreeCam = !FreeCam;
        if(FreeCam) {
            if(Target) {
                // Free flight starts 45 degrees above and behind the target: with distance 8 that
                // is (0, 5.66, -5.66) from it.
                TruePosition = Target.position + new Vector3(0, distance * Mathf.Cos(45 * Mathf.Deg2Rad), -distance * Mathf.Sin(45 * Mathf.Deg2Rad));
            } else {
                TrueRotation.eulerAngles = new Vector3(45, 0, 0);
                x = TrueRotation.eulerAngles.y;
                y = TrueRotation.eulerAngles.x;
            }
        }
    }
}
