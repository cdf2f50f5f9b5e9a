using System.Collections;
using UnityEngine;

/// <summary>
/// CameraMovement is used to handle scrolling of the camera whether it be using the scroll wheel, or mouse hitting a boundary edge of the screen. It is used within the CameraRig Game object
/// </summary>
public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Used to toggle whether the camera can move or not
    /// </summary>
    public bool CameraMovementEnabled;
    /// <summary>
    /// The distance from the screen boundary to trigger movement
    /// </summary>
    public int EdgeBoundary;
    /// <summary>
    /// Speed of the camera when scrolling
    /// </summary>
    public float Speed;

    /// <summary>
    /// The current screen width
    /// </summary>
    private int screenWidth;
    /// <summary>
    /// The current screen height
    /// </summary>
    private int screenHeight;
    /// <summary>
    /// The map width in tiles (x axis)
    /// </summary>
    private int mapWidth;
    /// <summary>
    /// The map height in tiles (y axis)
    /// </summary>
    private int mapHeight;
    /// <summary>
    /// The minimum x position of the camera to stay within the map boundary
    /// </summary>
    private float minX;
    /// <summary>
    /// The maximum x position of the camera to stay within the map boundary
    /// </summary>
    private float maxX;
    /// <summary>
    /// The minimum y position of the camera to stay within the map boundary
    /// </summary>
    private float minY;
    /// <summary>
    /// The maximum y position of the camera to stay within the map boundary
    /// </summary>
    private float maxY;
    /// <summary>
    /// The speed of a recenter movement
    /// </summary>
    public int SmoothSpeed;
    /// <summary>
    /// The smooth time of the recenter movement in seconds
    /// </summary>
    public float SmoothTime;
    /// <summary>
    /// The current velocity of the recenter movement
    /// </summary>
    private Vector3 SmoothVelocity;
    /// <summary>
    /// The recenter movement in progress
    /// </summary>
    private Coroutine smoothMove;
    /// <summary>
    /// The main camera
    /// </summary>
    private Camera mainCamera;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    private void Awake()
    {
        SmoothVelocity = Vector3.zero;
    }

    /// <summary>
    /// Called every frame
    /// </summary>
    private void Update()
    {
        if(CameraMovementEnabled) {
            MoveCameraOnMouseEdge();
        }
    }

    /// <summary>
    /// Moves the camera when the mouse is near an edge of the screen
    /// </summary>
    public void MoveCameraOnMouseEdge() {
        // The screen size is read on every call, so edge detection follows window resizes.
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // Each axis is tested and applied separately, so a move blocked on one axis still lets the
        // other move. Z is forced to -1.
        if (Input.mousePosition.x > screenWidth - EdgeBoundary) {
            Vector3 destination = new Vector3(mainCamera.transform.position.x + Speed * Time.deltaTime, mainCamera.transform.position.y, -1);
            if(IsWithinCameraMapBoundaries(destination)) {
                mainCamera.transform.position = destination;
            }
        }
        if (Input.mousePosition.x < EdgeBoundary) {
            Vector3 destination = new Vector3(mainCamera.transform.position.x - Speed * Time.deltaTime, mainCamera.transform.position.y, -1);
            if (IsWithinCameraMapBoundaries(destination)) {
                mainCamera.transform.position = destination;
            }
        }
        if (Input.mousePosition.y > screenHeight - EdgeBoundary) {
            Vector3 destination = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y + Speed * Time.deltaTime, -1);
            if (IsWithinCameraMapBoundaries(destination)) {
                mainCamera.transform.position = destination;
            }
        }
        if (Input.mousePosition.y < EdgeBoundary) {
            Vector3 destination = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y - Speed * Time.deltaTime, -1);
            if (IsWithinCameraMapBoundaries(destination)) {
                mainCamera.transform.position = destination;
            }
        }
    }

    /// <summary>
    /// Recenters the camera to the target position
    /// </summary>
    /// <param name="targetPosition">The position of the destination (target)</param>
    public void SmoothMoveTowards(Vector3 targetPosition) {
        if (smoothMove != null) {
            StopCoroutine(smoothMove);
        }
        smoothMove = StartCoroutine(SmoothMoveTowardsCoroutine(targetPosition));
    }

    public void MoveTowards(float axisValue, string axis) {
        float speed = 3.5f;
        Vector3 movement = axis == "Horizontal" ? transform.right : transform.up;
        // The step is 3.5 * 3 = 10.5 units per second per unit of axisValue. The direction comes
        // from this object's axes, but the main camera is what moves.
        Vector3 destination = mainCamera.transform.position + (movement * Time.deltaTime * speed * (axisValue * 3));
        if(IsWithinCameraMapBoundaries(destination)) {
            mainCamera.transform.position = destination;
        }
    }

    public IEnumerator SmoothMoveTowardsCoroutine(Vector3 targetPosition) {
        Vector3 target = new Vector3(targetPosition.x, targetPosition.y, -1);
        // The move only runs while the camera starts inside bounds, and goes on until the camera
        // reaches the target.
        while(mainCamera.transform.position != target && IsWithinCameraMapBoundaries(mainCamera.transform.position)) {
            Vector3 destination = Vector3.SmoothDamp(mainCamera.transform.position, target, ref SmoothVelocity, SmoothTime);

            if (IsWithinCameraMapBoundaries(destination)) {
                mainCamera.transform.position = destination;
                yield return null;
            }else {
                // Velocity is reset so the next smooth move does not carry momentum from this
                // aborted one.
                SmoothVelocity = Vector3.zero;
                yield break;
            }
        }
        SmoothVelocity = Vector3.zero;
    }

    /// <summary>
    /// Determines the corners of the map so the camera does not scroll past the edge
    /// </summary>
    public void CalculateCameraMapBoundaries() {
        // Half the visible extent keeps the view edges inside the map. For example,
        // orthographicSize 5 with aspect 1.6 gives a half width of 8, so a 30-tile-wide map allows
        // x from 8 to 22.
        float cameraHeightPan = mainCamera.orthographicSize;
        float cameraWidthPan = cameraHeightPan * mainCamera.aspect;

        minX = cameraWidthPan;
        // If the map is smaller than the view, min exceeds max and every boundary check fails, so
        // the camera cannot move.
        maxX = mapWidth - cameraWidthPan;
        minY = cameraHeightPan;
        maxY = mapHeight - cameraHeightPan;
    }

    /// <summary>
    /// Returns whether a destination is within the map boundaries
    /// </summary>
    /// <param name="destination">The destination</param>
    /// <returns>Boolean whether within map boundaries</returns>
    public bool IsWithinMapBoundaries(Vector3 destination) {
        // Strict comparisons exclude positions exactly on the map edge, unlike the camera check
        // below.
        return destination.x > 0 && destination.x < mapWidth && destination.y > 0 && destination.y < mapHeight; 

    }

    /// <summary>
    /// Returns whether a destination is within the camera map boundaries
    /// </summary>
    /// <param name="destination">The destination</param>
    /// <returns>Boolean whether within map boundaries</returns>
    public bool IsWithinCameraMapBoundaries(Vector3 destination) {
        return destination.x >= minX && destination.x <= maxX && destination.y >= minY && destination.y <= maxY;
    }

    private void Start() {
        // Boundaries depend on the camera's size and aspect, so they must be recalculated if
        // either changes.
        mainCamera = Camera.main;
        GameObject map = GameObject.FindGameObjectWithTag("Level");
        // Map size is in tiles, so the bounds assume one world unit per tile.
        mapWidth = map.GetComponent<Tiled2Unity.TiledMap>().NumTilesWide;
        mapHeight = map.GetComponent<Tiled2Unity.TiledMap>().NumTilesHigh;
        CalculateCameraMapBoundaries();
    }
}
