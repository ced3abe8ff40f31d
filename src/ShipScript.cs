/*
 * Flies a ship forward at a set speed while turning it by eased curves and performing timed barrel
 * rolls. Each unpaused frame, Update runs three steps in order. HandleInput copies inputDirection
 * into turnDirection and resets the curve timers when input stops. UpdateTimers then advances the
 * normalized curve and dodge timers. MoveShip shapes turnDirection by the curves into a capped
 * turnVelocity, rotates and translates the body, and hands off to RollShip, which spins only the
 * child ship model so the heading taken from rotObj is never rolled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class ShipScript : MonoBehaviour {
    // Publics
    [Header("Basic Movement Controls")]
    [Tooltip("How fast the ship moves")]
    public float moveSpeed; //how fast the player moves
    [Tooltip("How long the turn curve takes in seconds")]
    public float turnCurveLength; //seconds
    [Tooltip("How long the exit curve takes in seconds")]
    public float exitCurveLength; //seconds
    [Tooltip("Curve that determines the rate at which the ship turns")]
    public AnimationCurve turnCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [Tooltip("Curve that determines the rate at which the ship returns to idle")]
    public AnimationCurve exitCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [Tooltip("How far the ship turns")]
    public float turnSpeed; //how fast the player turns
    [Tooltip("How far the ship rolls")]
    public float rollSpeed; //how far the player rolls
    [Tooltip("How quickly the ship gets to the full turn amount")]
    public float turnAcceleration; //how quickly the player reaches the maximum turn amount
    [Tooltip("How slowly the ship can be turning before turnVelocity snaps to 0")]
    public float minTurnVelocity;
    [Header("Ship Prefabs")]
    [Tooltip("The object that is used to determine the direction of movement, moves like the ship but without rolling")]
    public GameObject rotObj;
    [HideInInspector]
    public float boostAmountCurrent;
    [HideInInspector]
    public float currentMoveSpeed; //is set to moveSpeed in awake
    //privates
    protected Vector3 inputDirection; //from input
    [HideInInspector]
    public Vector3 turnDirection; //calculated many times from input
    /// <summary>
    /// Rotation rate in degrees per second applied in MoveShip; HandleInput reads the previous
    /// frame's value to decide when to clear the reverse-curve flags.
    /// </summary>
    protected Vector3 turnVelocity; //calculated once
    protected float moveAmount;
    protected bool isTurning;
    /// <summary>
    /// Per-axis multipliers used only while an axis plays its exit curve; turnAmountX scales the y
    /// axis and turnAmountY scales the x axis.
    /// </summary>
    protected float turnAmountX;
    protected float turnAmountY;
    protected float turnAmountZ;
    /// <summary>
    /// When true, an axis follows exitCurve and exitCurveLength instead of turnCurve; reverseCurveX
    /// governs the y axis with curveTimerY, and reverseCurveY governs the x axis with curveTimerX.
    /// </summary>
    protected bool reverseCurveX;
    protected bool reverseCurveY;
    protected bool reverseCurveZ;
    /// <summary>
    /// Normalized curve progress, advanced by deltaTime over the active curve length, so 1 means
    /// the full duration has passed; 0.25 s into a 0.5 s curve reads 0.5.
    /// </summary>
    protected float curveTimerX;
    protected float curveTimerY;
    protected float curveTimerZ;
    protected GameObject shipModel;
    public GameObject shipModelParent;
    [HideInInspector]
    public float damageSpeedModifier;
    [HideInInspector]
    public float damageTurningModifier;

    //barrelrolls
    [Tooltip("How long the barrel roll takes in seconds")]
    public float dodgeCurveLength; //how long a dodge takes in seconds
    [Header("Barrel Roll Controls")]
    [Tooltip("Curve that determines how the ship moves during barrel rolls")]
    public AnimationCurve dodgeMoveCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [Tooltip("Curve that determines how the ship rolls during barrel rolls")]
    public AnimationCurve dodgeRollCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    [Tooltip("How far you move while barrel rolling, reduced by dodgeMoveCurve")]
    public float dodgeSpeedMove; //how far the ship moves during a barrel roll
    [Tooltip("How many spins are performed during a barrel roll")]
    public float dodgeRollAmount; //how many barrel rolls can be performed in a dodgeCurveLength

    [Tooltip("How long after barrel rolling you have to wait to barrel roll or flip again in seconds")]
    public float dodgeCooldownTime; //how long after a dodge you can dodge again
    [Tooltip("The speed at which the ship rotates back to normal after a barrel roll, in degrees per second")]
    public float dodgeRecoverSpeed; //how quickly you recover from a barrel roll
    private List<GameObject> turretPoints = new List<GameObject>();
    /// <summary>
    /// Uses the same normalized scale as the turn timers but keeps running past 1 while isDodging,
    /// which is how the cooldown is measured.
    /// </summary>
    protected float curveTimerDodge;
    protected Vector3 dodgeDirection; // X and Y normalized to -1 -> 0 -> 1, tracks the direction of the dodge
    [HideInInspector]
    public bool isDodging; // if a dodge is running

    // Protected/Private
    protected virtual void Awake() {
          turnDirection = Vector3.zero;
          isTurning = false;
          isDodging = false;
          reverseCurveX = false;
          reverseCurveY = false;
          reverseCurveZ = false;
          damageSpeedModifier = 1;
          damageTurningModifier = 0;

          // GetComponentsInChildren also returns this object's own transform, so the ship root is
          // collected too if its name matches.
          List<Transform> childTransforms = new List<Transform>(GetComponentsInChildren<Transform>());
          for (int i = 0; i < childTransforms.Count; i++) {
             if (childTransforms[i].name.Contains("TurretPoint")) {
                turretPoints.Add(childTransforms[i].gameObject);
             }
          }
          currentMoveSpeed = moveSpeed;
          // shipModel must already be assigned when Awake runs, since it is used here without a
          // check.
          shipModel.transform.SetParent(shipModelParent.transform); //doing this because the ship doesnt rotate around the camera the way it should otherwise
     }
     protected virtual void Update() {
        // Runs only when timeScale is exactly 1, so pausing or any slow-motion value freezes
        // input, timers and movement together.
        if (Time.timeScale == 1) {
             HandleInput();
             UpdateTimers();
             MoveShip();
        }
     }
     private void UpdateTimers() {
          // Each timer advances at the exit rate while its axis is reversing and at the turn rate
          // otherwise; deltaTime 0.02 with turnCurveLength 0.5 adds 0.04.
          if (reverseCurveY) {
               curveTimerX += Time.deltaTime/exitCurveLength;
          } else {
               curveTimerX += Time.deltaTime/turnCurveLength;
          }
          if (reverseCurveX) {
               curveTimerY += Time.deltaTime/exitCurveLength;
          } else {
               curveTimerY += Time.deltaTime/turnCurveLength;
          }
          if (reverseCurveZ) {
               curveTimerZ += Time.deltaTime/exitCurveLength;
          } else {
               curveTimerZ += Time.deltaTime/turnCurveLength;
          }
          if (isDodging) {
               curveTimerDodge += Time.deltaTime/dodgeCurveLength;
          }
     }

     protected virtual void HandleInput() {
          //turn
          if (inputDirection != Vector3.zero) {
               turnDirection = inputDirection;
               isTurning = true;
          } else {
               // The timers are zeroed only on the frame input stops, so exit shaping starts from
               // the beginning of its curve.
               if (isTurning) {
                    curveTimerX = 0f;
                    curveTimerY = 0f;
                    curveTimerZ = 0f;
               }
               turnDirection = Vector3.zero;
               isTurning = false;
          }
          // Once the previous frame's turn has fully stopped, every axis goes back to the turn
          // curve.
          if (turnVelocity == Vector3.zero) {
               reverseCurveX = false;
               reverseCurveY = false;
               reverseCurveZ = false;
          }
     }
     private void MoveShip() {
          float step = Time.deltaTime; //delta time accounts for every second's worth of "frame"
          // For example, moveSpeed 20, boost 1, damage modifier 1 and deltaTime 0.02 give 0.4
          // units this frame.
          float moveStep = (currentMoveSpeed*boostAmountCurrent*damageSpeedModifier)*Time.deltaTime;

          //forward movement and velocity calcs
          moveAmount = moveStep;
          //calculate the movement direction and speed
          if (!reverseCurveX) {
               // Eases each axis in by turnCurve at its timer; a reversing axis instead uses
               // exitCurve scaled by its stored turn amount.
               turnDirection.y *= turnCurve.Evaluate(curveTimerY);
          } else {
               turnDirection.y *= exitCurve.Evaluate(curveTimerY) * Mathf.Abs(turnAmountX);
          }
          if (!reverseCurveY) {
               turnDirection.x *= turnCurve.Evaluate(curveTimerX);
          } else {
               turnDirection.x *= exitCurve.Evaluate(curveTimerX) * Mathf.Abs(turnAmountY);
          }
          if (!reverseCurveZ) {
               turnDirection.z *= turnCurve.Evaluate(curveTimerZ);
          } else {
               turnDirection.z *= exitCurve.Evaluate(curveTimerZ) * Mathf.Abs(turnAmountZ);
          }
          // Caps the combined direction at length 1, so a diagonal turn is no faster than a
          // single-axis one.
          if (turnDirection.magnitude > 1) {
               turnDirection.Normalize();
          }
          turnVelocity = (turnDirection*turnSpeed);
          turnVelocity = new Vector3(
               Mathf.Clamp(turnVelocity.x,-turnSpeed*turnDirection.magnitude,turnSpeed*turnDirection.magnitude),
               Mathf.Clamp(turnVelocity.y,-turnSpeed*turnDirection.magnitude,turnSpeed*turnDirection.magnitude),
               Mathf.Clamp(turnVelocity.z,-turnSpeed*turnDirection.magnitude,turnSpeed*turnDirection.magnitude)
          );
          // Axes that are reversing or have no input are scaled by exitCurve times their stored
          // turn amount.
          if (reverseCurveX || turnDirection.y == 0) {
               turnVelocity.y *= exitCurve.Evaluate(curveTimerY) * Mathf.Abs(turnAmountX);
          }
          if (reverseCurveY || turnDirection.x == 0) {
               turnVelocity.x *= exitCurve.Evaluate(curveTimerX) * Mathf.Abs(turnAmountY);
          }
          if (reverseCurveZ || turnDirection.z == 0) {
               turnVelocity.z *= exitCurve.Evaluate(curveTimerZ) * Mathf.Abs(turnAmountZ);
          }
          // Below minTurnVelocity the turn snaps to zero, which lets HandleInput clear the reverse
          // flags next frame; above turnSpeed the rate is capped at turnSpeed.
          if (turnVelocity.magnitude <= minTurnVelocity) {
               turnVelocity = Vector3.zero;
          } else if (turnVelocity.magnitude >= turnSpeed) {
               turnVelocity = turnVelocity.normalized*turnSpeed;
          }
          // The damage drift is applied after the caps, so it can push the yaw rate past
          // turnSpeed.
          turnVelocity.y -= damageTurningModifier*turnSpeed;
          transform.Rotate(turnVelocity * step, Space.Self); //turn
          // Movement follows rotObj's forward in world space rather than this transform's.
          transform.Translate(rotObj.transform.forward*moveStep, Space.World); //move
          RollShip(step);
     } //MoveShip
     /// <summary>
     /// Must be run with StartCoroutine; after 0.02 s it starts the dodge and restarts its timer,
     /// while dodgeDirection is left for the caller to set.
     /// </summary>
     protected IEnumerator StartRoll() {
          yield return new WaitForSeconds(0.02f);
          isDodging = true;
          curveTimerDodge = 0;
     }
     private void RollShip(float step) {
          // There are three phases. While the timer is between 0 and 1 the roll plays. Once it
          // reaches 1 plus dodgeCooldownTime the dodge ends. In between, and whenever no dodge is
          // running, the model eases back upright.
          if (isDodging && curveTimerDodge <= 1) {
               // Sideways speed is dodgeSpeedMove divided by dodgeCurveLength per second, shaped
               // by dodgeMoveCurve, in local space.
               transform.Translate(dodgeDirection*dodgeMoveCurve.Evaluate(curveTimerDodge)*(dodgeSpeedMove/dodgeCurveLength)*Time.deltaTime,Space.Self);
               int dodgeDir = 0;
               // A rightward dodge spins negative and a leftward one positive; with no x part, y
               // is truncated to int, so 0.7 gives no spin.
               if (dodgeDirection.x > 0) {
                    dodgeDir = -1;
               } else if (dodgeDirection.x < 0) {
                    dodgeDir = 1;
               } else {
                    dodgeDir = (int)dodgeDirection.y;
               }
               // A roll curve value of 1 with dodgeDir -1 and dodgeRollAmount 2 gives -720, two
               // full spins; the angle is set outright each frame, not added.
               float zAmount = (dodgeRollCurve.Evaluate(curveTimerDodge)*dodgeDir)*(360*dodgeRollAmount);
               shipModel.transform.localEulerAngles = new Vector3(shipModel.transform.localEulerAngles.x,shipModel.transform.localEulerAngles.y,zAmount);
          } else if (isDodging && curveTimerDodge >= 1+dodgeCooldownTime) {
               EndRoll();
          } else {
              // Turns the model toward its upright local rotation at dodgeRecoverSpeed degrees per
              // second.
              shipModel.transform.localRotation = Quaternion.RotateTowards(shipModel.transform.localRotation,Quaternion.Euler(new Vector3(0,0,0)),step*dodgeRecoverSpeed);
          }
     }
     private void EndRoll() { //ends roll
          // Because dodgeDirection is cleared here, each new roll needs its direction set again.
          isDodging = false;
          dodgeDirection = Vector3.zero;
     }
     /// <summary>
     /// Rotates the offset from the pivot and adds the pivot back; point (1,0,0) about the origin
     /// by 90 degrees around y gives (0,0,-1).
     /// </summary>
     public static Vector3 RotateAroundPoint(Vector3 point, Vector3 pivot, Quaternion angle) { //rotate around any arbitrary point
          return angle * (point - pivot) + pivot;
     }
     /// <summary>
     /// Wraps each Euler angle into -180 to 180 in steps of 360, so 370 becomes 10 and -190 becomes
     /// 170; 180 and -180 stay as they are.
     /// </summary>
     public static Vector3 AdjustRotation(Vector3 rotation) { //adjusts rotation for the ship so that it fits the desired orientation
          float tempRotx= rotation.x;
          while(tempRotx> 180) { tempRotx-= 360; }
          while(tempRotx< -180) { tempRotx+= 360; }
          float tempRoty= rotation.y;
          while(tempRoty> 180) { tempRoty-= 360; }
          while(tempRoty< -180){ tempRoty+= 360; }
          float tempRotz= rotation.z;
          while(tempRotz> 180){ tempRotz-= 360; }
          while(tempRotz< -180){ tempRotz+= 360; }
          return new Vector3(tempRotx,tempRoty,tempRotz);
     }
}
