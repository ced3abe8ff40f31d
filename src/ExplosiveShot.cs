/*
 * Projectile that steers each frame toward a marker object placed at target. It detonates within 2
 * units of the marker or on its first collision, and the detonated flag keeps it from detonating
 * twice. Detonation shakes the camera based on the distance to the player, plays a random
 * explosion clip and pushes every rigidbody within 100 units. It then grows its sphere, keeps it
 * for explosionTime, shrinks it and destroys itself.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Linq;

public class ExplosiveShot : MonoBehaviour
{
    GameObject explosion;
    GameObject shot;
    [Tooltip("The position the shot moves to")]
    public Vector3 target;
    [Tooltip("How fast the shot moves")]
    public float speed;
    bool detonated;
    [Tooltip("How long the explosion stays active")]
    public float explosionTime;
    [Tooltip("Prefab of an empty GameObject, used to keep position consistant with the floating point script")]
    public GameObject posPrefab;
    GameObject targetObj;
    Collider explosionCollider;
    PlayerScript player;
    [Tooltip("The AudioProfile that holds the sound that plays when the shot detonates")]
    public ExplosiveShotAudioProfile audioProfile;
    AudioSource audioSource;
    // Use this for initialization
    void Start()
    {
        detonated = false;
        player = ApplicationManager.player;
        audioSource = GetComponent<AudioSource>();
        shot = transform.Find("Shot").gameObject;
        explosion = transform.Find("Sphere").gameObject;
        // The marker is created as a root object, so a rebase that shifts root transforms, like
        // the one in FloatingOrigin, moves it along with the shot.
        targetObj = Instantiate(posPrefab, target, Quaternion.identity);
        explosionCollider = explosion.GetComponent<Collider>();
       
    }

    // Update is called once per frame
    void Update()
    {
        if (!detonated)
        {
            this.gameObject.transform.LookAt(targetObj.transform);
            this.gameObject.transform.Translate(Vector3.forward * speed * Time.deltaTime);
            // The shot moves speed * deltaTime per frame. A 2-unit trigger distance keeps a fast
            // shot from stepping past the point and missing it.
            if (Vector3.Distance(this.transform.position, targetObj.transform.position) < 2f)
            {
                Detonate();
            }
        }
            
    }

    public void Detonate()
    {

        // The shake falls off with distance and is clamped to between 0.5 and 1. At 0 units it is
        // 1, at 100 units 0.6, and from 125 units on it stays at 0.5.
        float shakeAmount = Mathf.Clamp(1 - (Vector3.Distance(this.transform.position, player.transform.position) / 250), 0.5f, 1);
        // This calls a method by name on the main camera's parent, so the main camera must have a
        // parent.
        Camera.main.transform.parent.SendMessage("StartShakeModified", shakeAmount);
        // The volume is the effect volume times the master volume from the options file.
        audioSource.PlayOneShot(audioProfile.GetRandomSound(audioProfile.explosionSounds),
            (SaveLoadManager.optionsFile.EffectVolume * SaveLoadManager.optionsFile.MasterVolume));
        explosion.transform.DOScale(10, 0.5f).OnComplete(new TweenCallback(() =>
        {
            Destroy(targetObj);
            shot.SetActive(false);
            StartCoroutine(EndExplosion());
        }));

        // AddExplosionForce scales the impulse of 10 down with distance across the 100-unit
        // radius, and adds no upward lift.
        Collider[] overlaps = Physics.OverlapSphere(this.transform.position, 100f);
        for (int i = 0; i < overlaps.Count(); i++)
        {
            Rigidbody rb = overlaps[i].GetComponent<Rigidbody>();

            if (rb != null)
                rb.AddExplosionForce(10, this.transform.position, 100f, 0, ForceMode.Impulse);
        }
        // Set last, but Detonate runs to the end in one go, so Update and OnCollisionEnter see it
        // set from the next call on.
        detonated = true;
    }

    IEnumerator EndExplosion()
    {
        // The enlarged sphere's collider stays active for explosionTime. It is turned off before
        // the 1-second shrink that ends with the object being destroyed.
        yield return new WaitForSeconds(explosionTime);
        explosionCollider.enabled = false;
        explosion.transform.DOScale(0, 1).OnComplete(new TweenCallback(() =>
        {
            Destroy(this.gameObject);
        }));
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!detonated)
        {
            Detonate();
        }
    }
}
