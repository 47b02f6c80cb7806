/*
 * Checks the player's jobs end to end by feeding input lines through Scene.Run and reading the
 * state back from the components, the rigidbody and the camera. One frame lasts 0.02 s, so 50
 * frames make one second. A line with only a number runs frames with every control released.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the start's scene and drives it with the start's own input lines.
public class JobTests
{
    /// <summary>
    /// Each test gets a new class instance and so a fresh scene. Engine, the devices, Camera.main
    /// and InputManager.Instance are static, which is why tests must not run in parallel.
    /// </summary>
    readonly GameObject player = Scene.Build();
    PlayerMovement Movement => player.GetComponent<PlayerMovement>();
    Vector3 Position => player.transform.position;
    Vector3 Velocity => player.GetComponent<Rigidbody>().velocity;
    float Height => player.GetComponent<CapsuleCollider>().height;
    Transform Cam => Camera.main.transform;

    static void Run(params string[] lines) => Array.ForEach(lines, line => Scene.Run(line));

    [Fact]
    public void StartSetsInputManagerAndLocksTheCursor()
    {
        // Instance is cleared first so the check cannot pass on one left by an earlier scene. The
        // one frame calls the Start methods.
        typeof(InputManager).GetProperty("Instance").SetValue(null, null);
        Scene.Build();
        Run("1");
        Assert.NotNull(InputManager.Instance);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void WalkForwardThenIdle()
    {
        Run("50 w");
        Assert.Equal("walk", Movement.state);
        Assert.True(Position.z > 1);
        // After one second of W the speed is expected between 5.5 and 6, and thirty frames with
        // nothing held bring the state back to idle.
        Assert.InRange(Velocity.magnitude, 5.5f, 6f);
        Run("30");
        Assert.Equal("idle", Movement.state);
    }

    [Fact]
    public void SprintIsFasterThanWalk()
    {
        Run("20 w");
        float walk = Velocity.magnitude;
        Run("20 w leftShift");
        Assert.Equal("sprint", Movement.state);
        Assert.True(Velocity.magnitude > walk + 1);
    }

    [Fact]
    public void JumpRisesOnceAndLands()
    {
        Run("1 space", "10");
        float rising = Velocity.y;
        // Pressing space again in the air must not lift the player, so the vertical speed can only
        // have fallen under gravity.
        Run("2 space");
        Assert.True(Velocity.y < rising);
        Run("80");
        Assert.True(Movement.isGrounded);
        // Resting on the floor top at y 0, the 2-high capsule's centre is at 1.
        Assert.Equal(1, Position.y, 1);
    }

    [Fact]
    public void CrouchMovesTheAnchorAndCapsuleAndBack()
    {
        Transform anchor = player.transform.Find("CameraPosition");
        Run("1 c", "20");
        Assert.Equal("crouch", Movement.state);
        Assert.Equal(0.5f, Height);
        // Vector3's == allows a tiny tolerance, so the anchor's lerp may stop just short of its
        // target.
        Assert.True(anchor.localPosition == player.transform.Find("CameraTargetPosition").localPosition);
        Run("1 c", "20");
        Assert.Equal(2f, Height);
        Assert.True(anchor.localPosition == player.transform.Find("CameraStartPosition").localPosition);
    }

    [Fact]
    public void CrouchIsRefusedWhileSprintingAndStandingUnderTheCeiling()
    {
        Run("1 leftShift c", "20");
        Assert.Equal(2f, Height);
        // This walks back under the ceiling, whose underside at 1.2 is below a standing head.
        // Pressing c there must leave the capsule crouched at 0.5.
        Run("1 c", "100 s", "1 c", "20");
        Assert.Equal(0.5f, Height);
    }

    [Fact]
    public void HeadBobWhileWalkingSettlesWhenStill()
    {
        Run("20 w");
        Assert.InRange(Math.Abs(Cam.localPosition.y), 0.001f, 0.05f);
        Run("1");
        Assert.Equal(0, Cam.localPosition.y);
    }

    [Fact]
    public void SlopeIsClimbedInStateOnSlope()
    {
        Run("60 a");
        Assert.Equal("OnSlope", Movement.state);
        Assert.True(Position.y > 1.3f);
    }

    [Fact]
    public void StateOnSlopeComesBeforeCrouch()
    {
        Run("1 c", "120 a");
        Assert.Equal(0.5f, Height);
        Assert.Equal("OnSlope", Movement.state);
    }

    [Fact]
    public void LookTurnsYawAndPitchWithinLimits()
    {
        // Three frames of mouse delta 10 give 30 degrees of yaw and three of 5 give -15 of pitch.
        // A large downward delta stops at 90.
        Run("3 delta=10,5");
        Assert.Equal(30, Scene.Yaw(Cam), 1);
        Assert.Equal(30, Scene.Yaw(player.transform.Find("Orientation")), 1);
        Assert.Equal(-15, Scene.Pitch(Cam), 1);
        Run("10 delta=0,-100");
        Assert.Equal(90, Scene.Pitch(Cam), 1);
    }

    [Fact]
    public void GamepadSwitchesSensitivityAndDrivesTheJobs()
    {
        Run("gamepad", "5 rightStick=10,0 leftStick=0,1");
        // The same 10 on the right stick for 5 frames turns only 5 degrees, a tenth of the mouse's
        // turn per unit.
        Assert.Equal(5, Scene.Yaw(Cam), 1);
        Assert.True(Position.z > 0.1f);
        Run("1 buttonSouth", "10");
        Assert.True(Position.y > 1.2f);
    }

    [Fact]
    public void CameraFollowsItsAnchor()
    {
        Run("30 w");
        Assert.Equal(player.transform.Find("CameraPosition").position.z, Cam.position.z, 3);
    }

    [Fact]
    public void ClimbCarriesThePlayerOntoTheLedge()
    {
        // The player walks up to the ledge, looks slightly down and jumps.
        Run("100 w", "1 delta=0,-5", "1 space", "40");
        Assert.Equal("climbing", Movement.state);
        Assert.True(Scene.Roll(Cam) > 1);
        Run("80");
        Assert.True(Movement.isGrounded);
        // The ledge top at 1.4 plus half the capsule's 2 puts the centre at 2.4.
        Assert.Equal(2.4f, Position.y, 1);
        Assert.Equal(8.84f, Position.z, 2);
        Assert.Equal(0, Scene.Roll(Cam), 1);
    }

    [Fact]
    public void NoClimbOutOfReachOrOffTheVaultLayer()
    {
        Climbing climbing = player.GetComponent<Climbing>();
        // From the spawn point the ledge is about 9 units away, out of reach. Turning 90 degrees
        // faces the wall, which is close but not on the vault layer.
        Run("1 delta=0,-2", "1 space");
        Assert.False(climbing.isClimbing);
        Run("1 delta=90,2", "1 space");
        Assert.False(climbing.isClimbing);
    }

    [Fact]
    public void WallRunHoldsTheHeightAndRollsTheCamera()
    {
        // D carries the player toward the wall at x 1.25 before the jump. The later W runs past
        // the wall's end at z 5, so the player lands and the tilt returns to 0.
        Run("15 d", "1 space", "20");
        Assert.Equal("wallRun", Movement.state);
        Assert.True(Scene.Roll(Cam) > 1);
        float height = Position.y;
        Run("20");
        Assert.Equal(height, Position.y, 2);
        Run("90 w");
        Assert.True(Movement.isGrounded);
        Assert.Equal(0, player.GetComponent<WallRun>().tilt);
    }

    [Fact]
    public void DebugLogsTheGroundCheckAndTheGamepad()
    {
        TextWriter error = Console.Error, log = new StringWriter();
        // Debug.Log writes to standard error, so the error stream is swapped for a buffer and then
        // put back.
        Console.SetError(log);
        Run("gamepad", "1");
        Console.SetError(error);
        Assert.Contains("True", log.ToString());
        Assert.Contains("Gamepad detected: Gamepad", log.ToString());
    }
}
