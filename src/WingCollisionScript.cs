/*
 * Lets a ship wing break off and come back. Start records the wing's slot name, local pose,
 * colliders, own particles and matching damage particles; while attached, Update pins it to that
 * pose. A collision in the game scene stores lastCollision and reports to the player through
 * LosePart. DetachPart frees the wing as a physics body and ObstacleBounce pushes the struck
 * object, both using lastCollision; AttachWing finds the slot again by name and tweens the wing
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class WingCollisionScript : MonoBehaviour
{
    PlayerScript player;

    [HideInInspector]
    public Rigidbody rBody;
    [HideInInspector]
    public Collision lastCollision;

    /// <summary>
    /// Slot name kept so AttachWing can find the slot with GameObject.Find after unparenting; the
    /// first object found with that name is used.
    /// </summary>
    string parentName;
    Vector3 localPos;
    Vector3 localRot;

    [HideInInspector]
    public bool attached;
    
    List<Collider> colliders = new List<Collider>();
    List<ParticleSystem> wingParticles = new List<ParticleSystem>();
    [HideInInspector]
    public List<ParticleSystem> damageParticles = new List<ParticleSystem>();

    void Start ()
    {
        rBody = GetComponent<Rigidbody>();

        // assign damage effects if the wing has a slot as a parent
        if (transform.parent.name.Contains("Slot"))
        {
            // Names are checked for "L" before "R", so a name containing both gets the left damage
            // particles.
            if (name.Contains("L"))
                damageParticles = transform.parent.parent.Find("WingDamageLeft").GetComponentsInChildren<ParticleSystem>().ToList();
            else if (name.Contains("R"))
                damageParticles = transform.parent.parent.Find("WingDamageRight").GetComponentsInChildren<ParticleSystem>().ToList();

            for (int d = 0; d < damageParticles.Count; d++)
            {
                damageParticles[d].Stop();
            }
        }

        // Wings only have a player in the game scene
        if (ApplicationManager.GetSceneName() != "MenuScene")
            player = ApplicationManager.player;

        parentName = transform.parent.name; // Name of the (wing) slot

        localPos = transform.localPosition;
        localRot = transform.localEulerAngles;

        wingParticles = GetComponentsInChildren<ParticleSystem>().ToList();

        colliders = GetComponentsInChildren<Collider>().ToList();
        colliders.AddRange(GetComponents<Collider>().ToList());

        attached = true;
    }

    void Update ()
    {
        if (attached)
        {
            // Reapplied every frame so collisions cannot shift the wing off its slot while
            // attached.
            transform.localEulerAngles = localRot;
            transform.localPosition = localPos;
        }
    }

    public void DetachPart()
    {
        transform.SetParent(null);

        // Enables physics by removing all constraints
        rBody.constraints = RigidbodyConstraints.None;
        attached = false;

        // Turns of wing particles as they don't deattach with the wing
        for(int w = 0; w < wingParticles.Count; w++)
        {
            wingParticles[w].gameObject.SetActive(false);
        }

        // Impulse of 20 along the direction from the wing to the first contact point; skipped when
        // no collision was stored.
        if (lastCollision != null)
            rBody.AddForce((lastCollision.contacts[0].point - transform.position).normalized * 20, ForceMode.Impulse);
    }

    public void ObstacleBounce()
    {
        if (lastCollision != null && lastCollision.gameObject.GetComponent<Rigidbody>() != null)
        {
            Rigidbody hitObject = lastCollision.gameObject.GetComponent<Rigidbody>();
            // The struck body gets the player's launch drag as both linear and angular drag before
            // the push.
            hitObject.drag = player.obstacleHitLaunchDrag;
            hitObject.angularDrag = player.obstacleHitLaunchDrag;

            hitObject.AddForce((lastCollision.contacts[0].point - transform.position).normalized * 20, ForceMode.Impulse);
        }
    }

    public void AttachWing()
    {
        // Only a wing with no parent, that is a detached one, is reattached.
        if (transform.parent == null)
        {
            transform.SetParent(GameObject.Find(parentName).transform);

            rBody.constraints = RigidbodyConstraints.FreezeAll;
            transform.localEulerAngles = localRot;
            transform.localPosition = localPos;

            // Colliders stay off during the return tween so the wing cannot collide and detach
            // again on the way.
            for (int col = 0; col < colliders.Count; col++)
            {
                colliders[col].enabled = false;
            }

            // From() starts the wing 30 units up in local space and moves it back to the stored
            // position over one second. The player's damage modifiers, attached and the colliders
            // are restored only when it lands.
            transform.DOLocalMove(new Vector3(0, 30, 0), 1.0f).From().OnComplete(() =>
            {
                player.damageSpeedModifier = 1;
                player.damageTurningModifier = 0;
                attached = true;

                for (int col = 0; col < colliders.Count; col++)
                {
                    colliders[col].enabled = true;
                }

                for (int d = 0; d < damageParticles.Count; d++)
                {
                    damageParticles[d].Stop();
                }

                for (int w = 0; w < wingParticles.Count; w++)
                {
                    wingParticles[w].gameObject.SetActive(true);
                    // Particles named EngineRingBoost are reactivated but not started.
                    if (!wingParticles[w].name.Contains("EngineRingBoost"))
                        wingParticles[w].Play();
                }
            });
        }
    }


    void OnCollisionEnter(Collision col)
    {
        // lastCollision is stored before LosePart, so anything that call runs on this wing sees
        // this collision.
        if (ApplicationManager.GetSceneName() != "MenuScene" && attached && col.gameObject.tag != "EndGoal" && player.playerWon == false)
        {
            lastCollision = col;

            player.LosePart(this);
        }
    }
}
