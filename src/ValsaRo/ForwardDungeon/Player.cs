/*
 * Drives tile-by-tile movement of the player. Update reads one axis at a time and raycasts one
 * unit ahead; it then either starts MovementCoco to slide until a collision or trigger stops it,
 * or interacts with a chest or key door in front. Ground triggers track the current tile and room,
 * Flag triggers set the checkpoint, and leaving a rift turns it into a hole. Entering a hole runs
 * DOFallInHole and then Respawn. While sliding, Fire1 starts a one-second sword attack whose
 * countdown feeds UIGameController.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace ValsaRo.ForwardDungeon
{
    public class Player : MonoBehaviour
    {
        public enum eSwordAttack { Storm, Front }

        [Header("Test")]
        public bool TEST_canWaitMovementCollisionEnemy;
        public eSwordAttack TEST_swordAttacks;

        [Header("")]
        public Rigidbody rb;
        public Collider col;
        public Transform bodyTransform;
        public GameObject playerSwordObject;
        public CameraOnRoom cameraOnRoom;

        public float speed;
        /// <summary>
        /// True means standing still and accepting input; false means a slide is in progress.
        /// </summary>
        public bool canMove = true;
        public bool onDeath;
        public Vector3 direction;

        /// <summary>
        /// The Ground trigger entered most recently; a stop snaps the player back to its position.
        /// </summary>
        Transform currentGroundTransform;
        Checkpoint checkpoint;
        IEnumerator movementCoroutine;
        /// <summary>
        /// Non-null while an attack's cooldown runs, which blocks a new attack.
        /// </summary>
        IEnumerator swordCoroutine;

        RaycastHit hit;

        public Room lastRoom;
        public Room currentRoom;

        void Awake()
        {
            playerSwordObject.SetActive(false);
        }

        void Update()
        {
            // Global pause, for example while the sword dialog shows after a sword chest is
            // opened.
            if (GameManager.instance.stopGameAction)
                return;

            if (canMove && !onDeath)
            {
                direction = new Vector3(Input.GetAxis("Horizontal") > 0 ? 1 : Input.GetAxis("Horizontal") < 0 ? -1 : 0, 0, Input.GetAxis("Vertical") > 0 ? 1 : Input.GetAxis("Vertical") < 0 ? -1 : 0);
                // Horizontal input wins, so diagonal input becomes a pure x move: (1,0,1) becomes
                // (1,0,0).
                if (direction.x != 0)
                    direction = new Vector3(direction.x, 0);

                if (direction != Vector3.zero)
                {
                    // Layer mask 256 selects only layer 8; a free unit ahead starts a slide.
                    if (!Physics.Raycast(bodyTransform.position, direction, out hit, 1, 256))
                    {
                        DOOrienteShapeToDirection();
                        canMove = false;

                        if (movementCoroutine == null)
                            movementCoroutine = MovementCoco();

                        StopCoroutine(movementCoroutine);
                        StartCoroutine(movementCoroutine);
                    }
                    else//true collid with something
                    {
                        // When the way ahead is blocked, only a chest or a key door reacts; other
                        // hits leave the player where it is.
                        if (hit.collider.CompareTag("Chest"))
                        {
                            DOOrienteShapeToDirection();
                            StopDeplacement();
                            transform.position = currentGroundTransform.position;

                            Chest chest = hit.collider.GetComponent<Chest>();
                            if (!chest.isOpen)
                                chest.OpenChest();
                        }
                        else if (hit.collider.CompareTag("DoorKey"))
                        {
                            DOOrienteShapeToDirection();
                            StopDeplacement();
                            transform.position = currentGroundTransform.position;

                            // Facing a door with no keys only turns the player.
                            if (GameManager.numberKey > 0)
                                hit.collider.GetComponent<Door>().OpenDoor();
                        }
                    }
                }
            }
            else
            {
                // This branch runs when canMove is false or onDeath is true, so attacks are made
                // mid-slide.
                if (Input.GetButtonDown("Fire1"))
                {
                    if (GameManager.swordAccess && swordCoroutine == null)
                    {
                        // TEST_swordAttacks picks the pattern; each coroutine clears
                        // swordCoroutine after its one-second cooldown.
                        if (TEST_swordAttacks == eSwordAttack.Storm)
                            swordCoroutine = SwordStormAttackCoco();
                        else if (TEST_swordAttacks == eSwordAttack.Front)
                            swordCoroutine = SwordFrontAttackCoco();

                        StartCoroutine(swordCoroutine);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the body toward direction over 0.3 s: +x to 270°, -x to 90°, +z to 180°, -z to 0°.
        /// DOKill first cancels any earlier turn.
        /// </summary>
        void DOOrienteShapeToDirection()
        {
            bodyTransform.DOKill();
            if (direction.x != 0)
            {
                bodyTransform.DOLocalRotate(new Vector3(0f, direction.x > 0 ? 270 : 90, 0f), 0.3f);
            }
            else if (direction.z != 0)
            {
                bodyTransform.DOLocalRotate(new Vector3(0f, direction.z > 0 ? 180 : 0, 0f), 0.3f);
            }


        }

        /// <summary>
        /// Ends a slide and returns to the idle state that Update expects: input accepted and
        /// direction zero.
        /// </summary>
        void StopDeplacement()
        {
            if (movementCoroutine != null)
                StopCoroutine(movementCoroutine);

            movementCoroutine = null;

            canMove = true;
            direction = Vector3.zero;
        }

        /// <summary>
        /// With no checkpoint, the scene is reloaded. Otherwise the player is placed on the
        /// checkpoint, the room's rifts are restored, and the changes made by DOFallInHole (scale,
        /// collider, onDeath) are undone.
        /// </summary>
        void Respawn()
        {
            if (checkpoint == null)
            {
                LLUtils.ReloadCurrentScene();
                return;
            }

            transform.position = checkpoint.transform.position;
            checkpoint.ReplaceRift();

            onDeath = false;
            canMove = true;
            transform.DOKill();
            transform.localScale = Vector3.one;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            col.enabled = true;
        }

        void OnCollisionEnter(Collision col)
        {
            OnCollision(col.gameObject);
        }

        void OnCollisionStay(Collision col)
        {
            OnCollision(col.gameObject);
        }

        void OnCollision(GameObject obj)
        {
            // Any collision hides the sword while an attack is running.
            if (swordCoroutine != null)
            {
                playerSwordObject.SetActive(false);
            }

            // Only a sliding player reacts to what it hits.
            if (!canMove)
            {
                if (obj.CompareTag("Wall"))
                {
                    StopDeplacement();
                    transform.position = currentGroundTransform.position;
                }
                else if (obj.CompareTag("Chest"))
                {
                    StopDeplacement();
                    transform.position = currentGroundTransform.position;

                    Chest chest = obj.GetComponent<Chest>();
                    if (!chest.isOpen)
                        chest.OpenChest();
                }
                else if (obj.CompareTag("DoorKey"))
                {
                    StopDeplacement();
                    transform.position = currentGroundTransform.position;

                    if (GameManager.numberKey > 0)
                        obj.GetComponent<Door>().OpenDoor();
                }
                else if (obj.CompareTag("Enemy"))
                {
                    // On an enemy bump, the player bounces back the opposite way; the direction is
                    // captured before StopDeplacement zeroes it.
                    Vector3 dir = -direction;

                    StopDeplacement();
                    transform.position = currentGroundTransform.position;

                    if (TEST_canWaitMovementCollisionEnemy)
                        StartCoroutine(WaitMovementCollEnemy(dir));
                    else
                    {
                        canMove = false;
                        direction = dir;
                        movementCoroutine = MovementCoco();
                        StartCoroutine(movementCoroutine);
                    }
                }
                UIGameController.instance.UpdateSwordAction();
            }
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.CompareTag("Ground"))
            {
                currentGroundTransform = col.transform;
                currentRoom = col.GetComponent<Ground>().room;

                // On a room change, the old room is exited, the new one is entered and the camera
                // moves. lastRoom is null on the first tile, hence the ?.
                if (lastRoom != currentRoom)
                {
                    lastRoom?.ExitRoom();
                    currentRoom.EnterRoom();
                    cameraOnRoom.EnterRoom(currentRoom, currentGroundTransform.position);
                }
                lastRoom = currentRoom;

            }

            if (col.CompareTag("Flag"))
            {
                // Re-entering the flag that is already active does nothing.
                if (checkpoint == col.GetComponent<Checkpoint>())
                    return;

                if (checkpoint != null)
                    checkpoint.DODisactivate();

                checkpoint = col.GetComponent<Checkpoint>();
                checkpoint.DOActivate();
            }
            // The onDeath check keeps a second hole trigger from restarting the fall.
            if (col.CompareTag("Hole") && !onDeath)
            {
                StopDeplacement();
                DOFallInHole(col.transform);
            }
        }

        void OnTriggerExit(Collider col)
        {
            // Leaving a rift collapses it, so stepping back onto it triggers a fall.
            if (col.CompareTag("Rift"))
            {
                col.GetComponent<GroundRift>().ToHole();
            }
        }

        //MOVEMENT
        IEnumerator MovementCoco()
        {
            UIGameController.instance.UpdateSwordAction();
            // Moves each frame until a collision, trigger or respawn changes canMove or onDeath.
            while (!canMove && !onDeath)
            {
                transform.Translate(direction * speed * Time.deltaTime);
                yield return null;
            }
        }

        /// <summary>
        /// Gives the player 0.1 s to steer. If Update starts a new slide in that time, canMove is
        /// false and the bounce-back is skipped.
        /// </summary>
        IEnumerator WaitMovementCollEnemy(Vector3 dir)
        {
            canMove = true;
            yield return new WaitForSeconds(0.1f);
            if (canMove)
            {
                canMove = false;
                direction = dir;
                movementCoroutine = MovementCoco();
                StartCoroutine(movementCoroutine);
            }
        }

        //SWORD ATTACK
        IEnumerator SwordStormAttackCoco()
        {
            playerSwordObject.SetActive(true);
            // The start angle follows the slide direction; for example, +x starts at 45° before
            // one full turn over 0.5 s.
            if (direction.x != 0)
            {
                playerSwordObject.transform.localEulerAngles = new Vector3(0f, direction.x > 0 ? 45 : 225, 0f);
            }
            else if (direction.z != 0)
            {
                playerSwordObject.transform.localEulerAngles = new Vector3(0f, direction.z > 0 ? 315 : 135, 0f);
            }

            playerSwordObject.transform.DORotate(Vector3.up * 360, 0.5f, RotateMode.FastBeyond360).SetRelative().OnComplete(() =>
            {
                playerSwordObject.SetActive(false);
            });

            // Counts down from 1 to 0 over one second for the UI; for example, at 0.25 s the value
            // is 0.75. Clearing swordCoroutine at the end allows the next attack.
            float start = Time.time;
            while (Time.time - start < 1f)
            {
                float step = (Time.time - start) * 1f;
                UIGameController.instance.swordActionCountdown = 1f - step;
                yield return null;
            }
            UIGameController.instance.swordActionCountdown = 0f;

            swordCoroutine = null;
        }

        IEnumerator SwordFrontAttackCoco()
        {
            playerSwordObject.SetActive(true);
            if (direction.x != 0)
            {
                playerSwordObject.transform.localEulerAngles = new Vector3(0f, direction.x > 0 ? 0 : 180, 0f);
            }
            else if (direction.z != 0)
            {
                playerSwordObject.transform.localEulerAngles = new Vector3(0f, direction.z > 0 ? 270 : 90, 0f);
            }
            // The sword is raised half a unit, then thrust 0.3 toward direction and back twice, as
            // 4 yoyo loops of 0.125 s (0.5 s in all).
            playerSwordObject.transform.localPosition = Vector3.up * 0.5f;

            playerSwordObject.transform.DOLocalMove(direction.x != 0 ? new Vector3(direction.x > 0 ? 0.3f : -0.3f, 0f, 0f) : new Vector3(0f, 0f, direction.z > 0 ? 0.3f : -0.3f), 0.125f).SetLoops(4, LoopType.Yoyo).SetRelative().OnComplete(() =>
               {
                   playerSwordObject.SetActive(false);
               });

            float start = Time.time;
            while (Time.time - start < 1f)
            {
                float step = (Time.time - start) * 1f;
                UIGameController.instance.swordActionCountdown = 1f - step;
                yield return null;
            }
            UIGameController.instance.swordActionCountdown = 0f;

            swordCoroutine = null;
        }

        /// <summary>
        /// Hides the sword, disables the collider and sets onDeath, which stops movement. It then
        /// pulls the player into the hole while shrinking it to zero over 0.5 s, and calls Respawn
        /// when done.
        /// </summary>
        public void DOFallInHole(Transform t)
        {
            //SWORD DESABLE
            playerSwordObject.SetActive(false);
            col.enabled = false;
            onDeath = true;
            transform.DOMove(t.position, 0.5f);
            transform.DOScale(0, 0.5f).OnComplete(() =>
            {
                Respawn();
            });
        }
    }
}
