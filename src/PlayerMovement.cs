/*
 * Drives a Rigidbody-based first-person body. Each frame Update reads ground contact and input,
 * then sets speed, drag, camera bob and a state string, and FixedUpdate applies the movement
 * force. Crouching runs as a coroutine that blends collider height and the camera anchor over
 * timeToCrouch, and a flag keeps a second one from starting. State writes the string that
 * ControlSpeed and HeadBob compare against, so the values must match across all three. OnSlope's
 * raycast fills slopeHit, which Update reuses to tilt movement onto the surface.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [SerializeField]
    Transform orientation;
    [Header("Movement")]
    [SerializeField]
    public string state;
    float playerHeight = 2;
    [SerializeField]
    private float moveSpeed = 6;

    [SerializeField]
    private float airMultiplier = .4f;
    /// <summary>
    /// Scales speed into force; for example a moveSpeed of 4 gives an acceleration of 40 along the
    /// normalized direction.
    /// </summary>
    float movementMultiplier = 10;

    float horizontalMovement;
    float verticalMovement;

    [Header("Sprinting")]
    [SerializeField]
    private float walkSpeed = 4f;
    [SerializeField]
    private float sprintSpeed = 6f;
    [SerializeField]
    private float crouchSpeed = 2f;
    [SerializeField]
    private float acceleration = 10f;

    [Header("Jumping")]
    public float jumpForce = 5f;

    [Header("Ground Detection")]
    [SerializeField]
    private Transform groundCheck;
    [SerializeField]
    private LayerMask groundMask;
    public bool isGrounded { get; private set; }

    [Header("Drag")]
    [SerializeField]
    private float groundDrag = 6f;
    [SerializeField]
    private float airDrag = 2f;

    [SerializeField]
    float groundDistance = 0.2f;


    [Header("Crouch parameter")]
    [SerializeField]
    float crouchHeight = .5f;
    [SerializeField]
    float standinghHeight = 2f;
    [SerializeField]
    float timeToCrouch = 0.25f;
    float groundCheckCrouching;
    float groundCheckStanding = 0.5f;
    /// <summary>
    /// These are the two ends of the camera anchor's crouch movement and are read once in Start.
    /// </summary>
    Vector3 cameraStartPos;
    Vector3 cameraTargetPos;
    /// <summary>
    /// This is true while CrouchStand runs, and Crouch starts no new coroutine until it clears.
    /// </summary>
    bool duringCrouchAnimation;
    bool isCrouching;

    Vector3 moveDirection;

    [Header("headbolb Parameter")]
    [SerializeField]
    float walkBobSpeed = 14f;
    [SerializeField]
    float walkBobAmout = 0.05f;
    [SerializeField]
    float sprintBobSpeed = 18f;
    [SerializeField]
    float sprintBobAmout = 0.11f;
    [SerializeField]
    float crouchBobSpeed = 8f;
    [SerializeField]
    float crouchBobAmout = 0.025f;
    /// <summary>
    /// Holds the phase of the sine bob and only advances while the player moves on the ground.
    /// </summary>
    float timer;

    #region on Slope parameters
     Vector3 slopeMoveDirection;
    #endregion

    Rigidbody rb;
    CapsuleCollider capsuleCollider;

    RaycastHit slopeHit;

    InputManager inputManager;
    Transform cameraTransform;
    Transform cameraPosition;
    Climbing climbing;

    /// <summary>
    /// Casts down from the body center for half the height plus 0.5 (1.5 units when the height is
    /// 2). A hit whose normal is not exactly up counts as a slope, and a miss counts as flat.
    /// </summary>
    bool OnSlope()
    {
        if (Physics.Raycast(transform.position, Vector3.down, out slopeHit, playerHeight / 2 + .5f))
        {
            if (slopeHit.normal != Vector3.up)
            {
                return true;
            }
            return false;
        }

        return false;
    }

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Keeps physics from tipping the capsule over.
        rb.freezeRotation = true;

        inputManager = InputManager.Instance;
        cameraTransform = Camera.main.transform;
        // Children with these exact names must exist, or Find returns null and these lines throw.
        cameraStartPos = transform.Find("CameraStartPosition").localPosition;
        cameraTargetPos = transform.Find("CameraTargetPosition").localPosition;
        cameraPosition = transform.Find("CameraPosition");

        capsuleCollider = GetComponentInChildren<CapsuleCollider>();
        climbing=GetComponent<Climbing>();
    }

    void Update()
    {
        // Every step below relies on this sphere test against groundMask for the current frame.
        isGrounded = Physics.CheckSphere(groundCheck.position, groundDistance, groundMask);
        MyInput();
        Crouch();
        HeadBob();
        ControlDrag();
        ControlSpeed();
        // This runs after ControlSpeed, so speed follows the state set on the previous frame.
        State();

        if (inputManager.GetPlayerJumped() && isGrounded)
        {
            Jump();
        }
        // Flattens the input onto the surface using slopeHit from the latest OnSlope raycast.
        slopeMoveDirection = Vector3.ProjectOnPlane(moveDirection, slopeHit.normal);
    }

    private void MyInput()
    {
        Vector2 movement = inputManager.GetPlayerMovement();
        horizontalMovement = movement.x;
        verticalMovement = movement.y;

        // This stays unnormalized here; MovePlayer normalizes it, so diagonal input is not faster.
        moveDirection = orientation.forward * verticalMovement + orientation.right * horizontalMovement;
    }

    void Jump()
    {
        
        if (isGrounded)
        {
            // Clearing vertical velocity makes each jump the same height whether the body was
            // rising or falling.
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            rb.AddForce(transform.up * jumpForce, ForceMode.Impulse);
        }
    }

    void ControlSpeed()
    {
        if (state == "sprint")
        {
            // The blend factor is acceleration times frame time, about 0.167 at 60 fps. So 4
            // moving toward 6 becomes about 4.33 in one frame.
            moveSpeed = Mathf.Lerp(moveSpeed, sprintSpeed, acceleration * Time.deltaTime);
        }
        else if (isCrouching)
        {
            moveSpeed = Mathf.Lerp(moveSpeed, crouchSpeed, acceleration * Time.deltaTime);
        }
        else
        {
            moveSpeed = Mathf.Lerp(moveSpeed, walkSpeed, acceleration * Time.deltaTime);
        }


    }

    void State()
    {
        // The branches are tested in order. If none match, for example when airborne, not
        // crouching and not climbing, the state keeps its old value.
        if (inputManager.GetPlayerMovement().magnitude == 0 && isCrouching == false && isGrounded && !OnSlope())
        {
            state = "idle";
        }
        else if (!inputManager.GetPlayerSprinted() && isCrouching == false && isGrounded && !OnSlope())
        {
            state = "walk";
        }
        else if (inputManager.GetPlayerSprinted() && isCrouching == false && isGrounded && !OnSlope())
        {
            state = "sprint";
        }
        else if (isCrouching && !OnSlope())
        {
            state = "crouch";
        }
        else if (climbing.isClimbing)
        {
            state="climbing";
        }
        else if (OnSlope())
        {
            state = "OnSlope";
        }
    }

    void ControlDrag()
    {
        if (isGrounded)
        {
            rb.drag = groundDrag;
        }
        else
        {
            rb.drag = airDrag;
        }
    }

    void Crouch()
    {
        Debug.Log(FootCrouch());
        // Toggling needs ground under the camera ray, no running animation, no slope and no sprint
        // input.
        if (inputManager.GetPlayerCrouched() && !duringCrouchAnimation && FootCrouch() && !OnSlope() && !inputManager.GetPlayerSprinted())
        {
            StartCoroutine(CrouchStand());
        }
    }

    IEnumerator CrouchStand()
    {
        // When standing up, anything within 1 unit above the camera cancels the toggle, so the
        // player stays crouched under low ceilings.
        if (isCrouching && Physics.Raycast(cameraTransform.transform.position, Vector3.up, 1f))
        {
            yield break;
        }

        duringCrouchAnimation = true;

        float timeElapsed = 0;
        // The direction is chosen from isCrouching at the start, because the flag only flips once
        // the animation ends.
        float targetHeight = isCrouching ? standinghHeight : crouchHeight;
        float currentHeight = capsuleCollider.height;
        Vector3 ending = isCrouching ? cameraStartPos : cameraTargetPos;

        // This takes about timeToCrouch divided by frame time frames, roughly 15 for 0.25 s at 60
        // fps. The last blend stays below 1, so the values are snapped afterward.
        while (timeElapsed < timeToCrouch)
        {
            float time = timeElapsed / timeToCrouch;
            capsuleCollider.height = Mathf.Lerp(currentHeight, targetHeight, time);

            if (isCrouching == false)
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraStartPos, cameraTargetPos, time);
            }
            else
            {
                cameraPosition.localPosition = Vector3.Lerp(cameraTargetPos, cameraStartPos, time);
            }
            timeElapsed += Time.deltaTime;
            yield return null;
        }
        capsuleCollider.height = targetHeight;
        cameraPosition.localPosition = ending;

        // Flipping last means ControlSpeed and State see the new posture only after the animation
        // finishes.
        isCrouching = !isCrouching;
        duringCrouchAnimation = false;
    }

    void HeadBob()
    {
        if(!isGrounded)
        {
            return;
        }

        if(Mathf.Abs(moveDirection.x) > 0.1f || Mathf.Abs(moveDirection.z) > 0.1f)
        {
            // Any state other than walk, sprint or crouch adds zero, which freezes the bob phase.
            timer += Time.deltaTime * (state == "crouch" ? crouchBobSpeed : state == "sprint" ? sprintBobSpeed : state == "walk" ? walkBobSpeed : 0);

            // Only the vertical offset changes; when walking it is sin(timer) times 0.05.
            cameraTransform.transform.localPosition = new Vector3(cameraTransform.transform.localPosition.x, Mathf.Sin(timer) * (state == "crouch" ? crouchBobAmout : state == "sprint" ? sprintBobAmout : state == "walk" ? walkBobAmout: 0), cameraTransform.transform.localPosition.z);
        }
        else
        {
            // Without movement the camera returns to a vertical offset of zero.
            cameraTransform.transform.localPosition = new Vector3(cameraTransform.transform.localPosition.x, 0, cameraTransform.transform.localPosition.z);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(groundCheck.position, groundDistance);
    }

    bool FootCrouch()
    {
        
            // The ray length is the collider height plus 1, so a standing height of 2 gives 3
            // units below the camera.
            float dis = capsuleCollider.height + 1;
            if (Physics.Raycast(cameraTransform.transform.position, Vector3.down, out RaycastHit hit, dis, groundMask))
            {
                Debug.DrawRay(cameraTransform.transform.position, Vector3.down * dis, Color.green);
                return true;
            }
            else
            {
                Debug.DrawRay(cameraTransform.transform.position, Vector3.down * dis, Color.green);
                return false;
            }

    }


        void FixedUpdate()
    {
        MovePlayer();
    }

    void MovePlayer()
    {
        // Ground force follows either the flat or the slope direction, while air force is cut by
        // airMultiplier. ForceMode.Acceleration ignores the body's mass.
        if (isGrounded && !OnSlope())
        {
            rb.AddForce(moveDirection.normalized * moveSpeed * movementMultiplier, ForceMode.Acceleration);
        }
        else if (isGrounded && OnSlope())
        {
            rb.AddForce(slopeMoveDirection.normalized * moveSpeed * movementMultiplier, ForceMode.Acceleration);
        }
        else if (!isGrounded)
        {
            rb.AddForce(moveDirection.normalized * moveSpeed * movementMultiplier * airMultiplier, ForceMode.Acceleration);
        }
    }
}
