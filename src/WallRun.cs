/*
 * Each Update casts a ray to each side along orientation's right. In the air next to a wall, it
 * turns off the body's gravity, zeroes its vertical speed and marks the movement state "wallRun".
 * Otherwise it turns gravity back on. tilt eases toward the lean the camera should have.
 */
using UnityEngine;

public class WallRun : MonoBehaviour
{
    [Header("Wall Detection")]
    [SerializeField] private Transform orientation;
    [SerializeField] private LayerMask wallLayerMask;
    [SerializeField] private float wallDistance = 1f;
    [Header("Camera Parameter")]
    [SerializeField] private float camTilt = 15f;
    [SerializeField] private float camTiltTime = 0.25f;
    public float tilt {get; private set;}
    private Rigidbody rb;
    private PlayerMovement playerMovement;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerMovement = GetComponent<PlayerMovement>();
    }

    void Update()
    {
        // Both rays start at the body's centre, so a wall counts only within wallDistance of it.
        bool wallLeft = Physics.Raycast(transform.position, -orientation.right, wallDistance, wallLayerMask);
        bool wallRight = Physics.Raycast(transform.position, orientation.right, wallDistance, wallLayerMask);
        float targetTilt = 0f;

        if (!playerMovement.isGrounded && (wallLeft || wallRight))
        {
            // Without gravity and vertical velocity the player keeps its height along the wall.
            rb.useGravity = false;
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            playerMovement.state = "wallRun";
            // The camera leans away from the wall's side.
            targetTilt = wallRight ? camTilt : -camTilt;
        }
        else
        {
            rb.useGravity = true;
        }
        // The rate is camTilt per camTiltTime. The defaults 15 and 0.25 give 60 a second, or 1.2
        // per 0.02 s frame, and tilt returns to 0 at the same rate.
        tilt = Mathf.MoveTowards(tilt, targetTilt, camTilt / camTiltTime * Time.deltaTime);
    }
}
