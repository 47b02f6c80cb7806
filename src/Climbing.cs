/*
 * Moves the player onto a surface in front of the camera when jump is pressed, and drives a camera
 * roll value during that move. Update casts a ray and starts the position coroutine. Because
 * elapsedTimeMove is a shared field, cameraMove can see the progress and start the tilt-in halfway
 * through. The position coroutine starts the tilt-out when it finishes. PlayerLook reads
 * camIsMoving and tilt to roll the camera.
 */
using System.Collections;
using UnityEngine;

public class Climbing : MonoBehaviour
{
    [Header("Climbing Parameter")][SerializeField] private LayerMask vaultLayerMask;
    [SerializeField] private Color raycastColor = Color.red;
    [SerializeField] private float raycastDistance = 3f;
    [SerializeField] public bool isClimbing;
    [SerializeField] private float lerpDuration = 1f;
    /// <summary>
    /// Hit point stored by Update and used by MoveToTarget as the end of the lerp.
    /// </summary>
    private Vector3 targetPosition;
    /// <summary>
    /// Progress of the current climb in seconds. It is a field so cameraMove can read it, and it is
    /// reset to 0 when a climb ends.
    /// </summary>
    private float elapsedTimeMove = 0f;
    [Header("Camera Parameter")][SerializeField] private Camera mainCamera;
    [SerializeField] private float camTilt;
    [SerializeField] private float camTiltTime;
    public float tilt {get; private set;}
    [Header("camera Debugging")][SerializeField] public bool camIsMoving = false;
    [SerializeField] private bool cameraStepOne = false;
    [SerializeField] private bool cameraStepTwo = false;
    private InputManager inputManager;

    void Start()
    {
        inputManager = InputManager.Instance;
        mainCamera = Camera.main;
    }

    void Update()
    {
        // The isClimbing check stops a second move coroutine from starting while one is running.
        // The ray starts at the camera and follows its forward direction.
        if (inputManager.GetPlayerJumped() && !isClimbing && Physics.Raycast(mainCamera.transform.position, mainCamera.transform.forward, out RaycastHit hit, raycastDistance, vaultLayerMask))
        {
            targetPosition = hit.point;
            StartCoroutine(MoveToTarget());
        }
        cameraMove();
        Debug.DrawRay(mainCamera.transform.position, mainCamera.transform.forward * raycastDistance, raycastColor);
    }
    private IEnumerator MoveToTarget()
    {
        isClimbing = true;

        Vector3 startPosition = transform.position;

        // The loop exits before t reaches 1, so the exact target is assigned after it.
        while (elapsedTimeMove < lerpDuration)
        {
            float t = elapsedTimeMove / lerpDuration;
            transform.position = Vector3.Lerp(startPosition, targetPosition, t);

            elapsedTimeMove += Time.deltaTime;
            yield return null;
        }

        elapsedTimeMove = 0f;
        transform.position = targetPosition;
        // Nudges the player 0.2 units along the camera's view so they end past the hit point
        // instead of exactly on it.
        transform.position += mainCamera.transform.forward * 0.2f;
        

        isClimbing = false;
        StartCoroutine(MoveCameraEnd());
    }
    private IEnumerator MoveCameraStart()
    {
        cameraStepOne = true;

        float elapsedTime = 0f;

        while (elapsedTime < camTiltTime)
        {
            float t = elapsedTime / camTiltTime;
            this.tilt = Mathf.Lerp(0f, camTilt, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        cameraStepOne = false;
    }
    private IEnumerator MoveCameraEnd()
    {
        cameraStepTwo = true;

        float elapsedTime = 0f;

        while (elapsedTime < camTiltTime * 2)
        {
            // The loop runs for twice camTiltTime, but t reaches 1 after one camTiltTime.
            // Mathf.Lerp clamps t, so tilt holds at 0 for the rest of the loop. Example:
            // camTiltTime 0.5 gives 0.5 s of tilt-out, then 0.5 s at 0 before camIsMoving clears.
            float t = elapsedTime / camTiltTime;
            this.tilt = Mathf.Lerp(camTilt, 0f, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        cameraStepTwo = false;
        camIsMoving = false;
    }
    private void cameraMove()
    {
        // With lerpDuration 1, the tilt-in starts once elapsedTimeMove reaches 0.5. camIsMoving
        // stays true until MoveCameraEnd finishes, so the tilt-in starts only once per climb.
        if (elapsedTimeMove >= lerpDuration / 2)
        {
            if (camIsMoving == false)
            {
                StartCoroutine(MoveCameraStart());
                camIsMoving = true;
            }    
        }
        
    }
}
