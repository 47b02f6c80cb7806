/*
 * Turns mouse or gamepad look input into camera pitch and yaw, plus a yaw-only rotation of the
 * orientation transform. Sensitivity comes from the controller fields or the mouse fields,
 * depending on whether a gamepad is connected. Camera roll comes from WallRun during a wall run,
 * or from Climbing while its camera tilt is active.
 */
using UnityEngine;

public class PlayerLook : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private WallRun wallRun;
    [SerializeField] private Transform cam;
    [SerializeField] private Transform orientation;
    [SerializeField] public float sensMouseX = 100f;
    [SerializeField] public float sensMouseY = 100f;
    [SerializeField] public float sensControllerX = 10f;
    [SerializeField] public float sensControllerY = 10f;
    

    private InputManager inputManager;
    private PlayerMovement playerMovement;
    private Climbing climbing;
    private UnityEngine.InputSystem.Gamepad gamepad;
    private float mouseX, mouseY;
    private float xRotation;
    private float yRotation;
    private float sensX;
    private float sensY;
    /// <summary>
    /// Scales input so that a sensitivity of 100 and a delta of 5 turn the view by 5 degrees.
    /// </summary>
    private float multiplier = 0.01f;

    private void Start()
    {
        // Cursor Locking
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        inputManager = InputManager.Instance;
        playerMovement = GetComponent<PlayerMovement>();
		climbing = GetComponent<Climbing>();

        checkController();
    }

    private void Update()
    {
        //get Mouse Input
        Vector2 mouseDelta = inputManager.GetMouseDelta();
        this.mouseX = mouseDelta.x;
        this.mouseY = mouseDelta.y;

        // Rechecked every frame, so connecting or removing a gamepad switches sensitivity on the
        // next frame.
        checkController();

        yRotation += mouseX * sensX * multiplier;
        // Subtracted so upward input lowers the X angle, which in Unity pitches the camera up. The
        // result is clamped between straight up and straight down.
        xRotation -= mouseY * sensY * multiplier;
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);

        //Camera Rotation
        if (playerMovement.state == "wallRun")
        {
            // The wall run check comes first, so its tilt wins when a wall run and a climb tilt
            // are both active.
            cam.transform.rotation = Quaternion.Euler(xRotation, yRotation, wallRun.tilt);
        }
        else if (climbing.camIsMoving == true)
        {
            cam.transform.rotation = Quaternion.Euler(xRotation, yRotation, climbing.tilt);
        }
        else
        {
            cam.transform.rotation = Quaternion.Euler(xRotation, yRotation, 0);
        }

        // Orientation receives only yaw, so it stays level whatever the camera's pitch.
        orientation.transform.rotation = Quaternion.Euler(0, yRotation, 0);
    }

    private void checkController()
    {
        // Gamepad.current is null when no gamepad is present, and that selects the mouse
        // sensitivities.
        gamepad = UnityEngine.InputSystem.Gamepad.current;
        if (gamepad != null)
        {
            Debug.Log("Gamepad detected: " + gamepad.displayName);
            this.sensX = this.sensControllerX;
            this.sensY = this.sensControllerY;
        }
        else
        {
            this.sensX = this.sensMouseX;
            this.sensY = this.sensMouseY;
        }
    }
}
