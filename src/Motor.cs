/*
 * Moves and animates an actor. Each frame, Update maps the externally set Drive* flags to Run,
 * Strafe or Rotate with plus or minus BaseSpeed, and writes the matching Animator parameters.
 * Animation is switched off while the actor is dead, but the Drive* movement still applies.
 * Sprinting spends stamina each frame and stops at zero. Mounting a Station snaps the actor to its
 * anchor and blocks Run, Strafe and RotateToDirection until StopUsingStation; the equipment
 * methods pass straight to EquipmentManager.
 */
using UnityEngine;

namespace BrireLor
{
    public class Motor : MonoBehaviour
    {
        public Animator Animator;
        public EquipmentManager EquipmentManager;
        public StatisticsManager Actor;
        /// <summary>
        /// Scales every move, serves as the per-frame turn step in degrees, and is written as the
        /// Animator's input magnitude.
        /// </summary>
        public float BaseSpeed = 1.0f;
        public float NonAnimatedSpeedMult = 0.1f;
        public bool Swimming = false;
        public bool Animated = true;
        /// <summary>
        /// While true, Run, Strafe and RotateToDirection leave the transform and Animator alone.
        /// </summary>
        public bool UsingStation = false;
        public Station TargetStation;
        public bool Sprinting = false;
        public bool Moving = false;

        /// <summary>
        /// These are held flags read every frame. Opposite flags set together cancel: forward and
        /// backward translate by +BaseSpeed² and -BaseSpeed² in the same frame.
        /// </summary>
        public bool DriveForward;
        public bool DriveBackward;
        public bool DriveLeft;
        public bool DriveRight;
        public bool DriveRotateLeft;
        public bool DriveRotateRight;

        /// <summary>
        /// These parameter names must match those in the Animator controller.
        /// </summary>
        string AnimationStaggerField = "Stagger";
        string AnimationVerticalField = "InputVertical";
        string AnimationHorizontalField = "InputHorizontal";
        string AnimationMagnitudeField = "InputMagnitude";

        string MountingAnimationIdVariableName = "MountType";
        string MountingStartVariableName = "MountingStart";
        string MountingEndVariableName = "MountingEnd";
        string MountingActiveVariableName = "Mounted";

        float sprintMagnitude = 1.5f;
        float currentMoveSpeed;

        void Start()
        {
        }

        void Update()
        {
            // The Animator runs only while the actor is alive.
            Animator.enabled = Actor.Stats.Alive;
            Animated = Actor.Stats.Alive;
            if (Actor.Stats.Alive)
            {
                if (Actor.Stats.Staggered)
                {
                    // The trigger fires once and the flag is cleared, so each stagger plays one
                    // time.
                    Animator.SetTrigger(AnimationStaggerField);
                    Actor.Stats.Staggered = false;
                }

                if (Sprinting)
                {
                    Animator.SetFloat(AnimationMagnitudeField, sprintMagnitude);
                    if (Actor.Stats.Stamina <= 0)
                    {
                        Sprinting = false;
                    }
                    else
                    {
                        // Spends StaminaRecoveryRate plus SprintCost each frame; rate 2 and cost 5
                        // give ExpendStamina(7, false).
                        Actor.ExpendStamina(Actor.Stats.StaminaRecoveryRate + Actor.Stats.SprintCost, false);
                    }
                }
            }

            // This movement sits outside the Alive check, so it applies to a dead actor too.
            if (DriveForward)
            {
                // Run multiplies by BaseSpeed again, so forward and backward speed are BaseSpeed
                // squared.
                Run(BaseSpeed);
            }

            if (DriveBackward)
            {
                Run(-BaseSpeed);
            }

            if (DriveLeft)
            {
                Strafe(-BaseSpeed);
            }

            if (DriveRight)
            {
                Strafe(BaseSpeed);
            }

            // Rotation steps BaseSpeed degrees per frame, not scaled by deltaTime; BaseSpeed 1
            // turns 1 degree each frame.
            if (DriveRotateLeft)
            {
                Rotate(-BaseSpeed);
            }

            if (DriveRotateRight)
            {
                Rotate(BaseSpeed);
            }
        }

        /// <summary>
        /// Clears speed and the magnitude parameter but leaves the Drive* flags set.
        /// </summary>
        public void Stop()
        {
            currentMoveSpeed = 0;
            Animator.SetFloat(AnimationMagnitudeField, 0);
            Moving = false;
        }

        public void Run(float value)
        {
            if (!UsingStation)
            {
                Moving = true;
                // Translate uses local space by default, so the actor moves along its own facing.
                transform.Translate(Vector3.forward * value * BaseSpeed * Time.deltaTime);
                if (Animated)
                {
                    Animator.SetFloat(AnimationVerticalField, value);
                    Animator.SetFloat(AnimationMagnitudeField, BaseSpeed);
                }
            }
        }

        /// <summary>
        /// Sprinting only starts while stamina is above 0.
        /// </summary>
        public void StartSprint()
        {
            if (Actor.Stats.Stamina > 0)
            {
                Sprinting = true;
            }
        }

        /// <summary>
        /// -Vector3.left equals Vector3.right, so a positive value moves right. With rotateInPlace,
        /// the translation is skipped and 1 is sent as horizontal input.
        /// </summary>
        public void Strafe(float value, bool rotateInPlace = false)
        {
            if (!UsingStation)
            {
                Moving = true;
                if (!rotateInPlace)
                {
                    transform.Translate((-Vector3.left * value) * BaseSpeed * Time.deltaTime);
                }
                if (Animated)
                {
                    Animator.SetFloat(AnimationHorizontalField, rotateInPlace ? 1 : value);
                    Animator.SetFloat(AnimationMagnitudeField, BaseSpeed);
                }
            }
        }

        public void Jump()
        {

        }

        public void Crouch()
        {

        }

        public void Rotate(float value)
        {
            // Targets the current yaw plus value, keeping x and z unchanged.
            RotateToDirection(new Vector3(transform.eulerAngles.x, transform.eulerAngles.y + value, transform.eulerAngles.z));
        }

        public void RotateToDirection(Vector3 direction, bool onlyHead = true)
        {
            if (!UsingStation)
            {
                // Only yaw is replaced. Going from 90 to 91 gives turn 1, so horizontal input
                // becomes 1.
                float turn = direction.y - transform.eulerAngles.y;
                transform.rotation = Quaternion.Euler(new Vector3(transform.eulerAngles.x, direction.y, transform.eulerAngles.z));
                if (Animated)
                {
                    // The turn amount picks the sign of the turn animation.
                    Animator.SetFloat(AnimationHorizontalField, turn > 0 ? 1 : -1);
                    Animator.SetFloat(AnimationMagnitudeField, BaseSpeed);
                }
            }
        }

        /// <summary>
        /// Snaps position and rotation to the anchor, sets the mount type, start trigger and
        /// Mounted flag, then invokes StartMounting.
        /// </summary>
        public void StartUsingStation(Station target)
        {
            TargetStation = target;
            UsingStation = true;
            transform.position = target.MountingAnchor.position;
            transform.rotation = target.MountingAnchor.rotation;
            Animator.SetInteger(MountingAnimationIdVariableName, target.MountingAnimationID);
            Animator.SetTrigger(MountingStartVariableName);
            Animator.SetBool(MountingActiveVariableName, true);
            if (target.StartMounting != null) { target.StartMounting.Invoke(); }
        }

        /// <summary>
        /// Uses the stored TargetStation rather than the argument, so StartUsingStation must have
        /// run first. It resets rotation to zero Euler angles.
        /// </summary>
        public void StopUsingStation(Station target)
        {
            UsingStation = false;
            Animator.SetInteger(MountingAnimationIdVariableName, 0);
            Animator.SetTrigger(MountingEndVariableName);
            Animator.SetBool(MountingActiveVariableName, false);
            transform.eulerAngles = new Vector3(0, 0, 0);
            if (TargetStation.EndMounting != null) { TargetStation.EndMounting.Invoke(); }
            TargetStation = null;
        }

        /// <summary>
        /// This method and the ones after it only pass the call on to EquipmentManager.
        /// </summary>
        public void NextLeftEquip()
        {
            EquipmentManager.NextLeftEquip();
        }

        public void NextLeftTechnique()
        {
            EquipmentManager.NextLeftTechnique();
        }

        public void NextRightEquip()
        {
            EquipmentManager.NextRightEquip();
        }

        public void NextRightTechnique()
        {
            EquipmentManager.NextRightTechnique();
        }

        public void NextAbilityEquip()
        {
            EquipmentManager.NextAbilityEquip();
        }

        public void NextAbilityTechnique()
        {
            EquipmentManager.NextAbilityTechnique();
        }

        public void UseLeft()
        {
            EquipmentManager.UseLeft();
        }

        public void UseAbility()
        {
            EquipmentManager.UseAbility();
        }

        public void UseRight()
        {
            EquipmentManager.UseRight();
        }
    }
}
