using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class FrigateScript : MonoBehaviour {
    [Tooltip("How far away from the player the frigate is placed")]
    public float spawnDistance;
    [Tooltip("How far away from the player the frigate can be before being moved")]
    public float maxDistance;
    float lastSpawnDistance;

    Vector3 position;
    bool moved;

    [Tooltip("How close the player can get before the frigate starts shooting at them")]
    public float shotDistance;
    float sphereRadius;

    PlayerScript player;

    [Tooltip("The layers that are checked when finding a place to put the frigate")]
    public LayerMask mask;

    [Tooltip("The ExplosiveShot prefab")]
    public GameObject shotPrefab;
    bool canShoot;
    [Tooltip("How many seconds between volleys")]
    public float shotDelay;
    [Tooltip("How accurate the ship is, 50 would make the shots land within a sphere surrounding the player with a radius of 50")]
    public float shotRandomness;

    [Tooltip("Should the frigate move around automatically or get moved by the stage")]
    public bool moveAutomatically;

    List<TurretScript> turrets = new List<TurretScript>();

    [Tooltip("The particle system that is created the the top turrets fire")]
    public ParticleSystem shotParticleTop;
    [Tooltip("The particle system that is created the the side turrets fire")]
    public ParticleSystem shotParticleSide;

    List<ParticleSystem> jetParticles;
    [Tooltip("The AudioProfile that holds the sound that plays when the frigate shoots")]
    public FrigateAudioProfile audioProfile;

    public List<GameObject> shotPoints = new List<GameObject>();

    public int positionCheckCount;

    AudioSource audioSource;
    BoxCollider boxCollider;

    void Awake () {
        jetParticles = GetComponentsInChildren<ParticleSystem>().ToList();
        boxCollider = GetComponent<BoxCollider>();
        canShoot = true;

        player = ApplicationManager.player;
        sphereRadius = GetComponent<SphereCollider>().radius;
        audioSource = GetComponent<AudioSource>();

        turrets.AddRange(GetComponentsInChildren<TurretScript>());

        //gives each turret a reference to the player
        for (int i = 0; i < turrets.Count; i++) {
            turrets[i].player = player;
        }

        if (moveAutomatically) {
            MoveFrigate();
        }
    }
    
    void Update () {
        float distance = Vector3.Distance(transform.position, player.transform.position);

        // The move threshold is never below the last spawn distance plus 100, so a frigate that
        // had to be placed further out is not moved again at once. For example, maxDistance 400
        // with a last spawn at 380 gives 480.
        float moveDistance = Mathf.Max(maxDistance, lastSpawnDistance + 100.0f);

        if (moveAutomatically && distance > moveDistance) {
            MoveFrigate();
        }else if  (canShoot && distance < shotDistance && !player.isDead && player.canMove) {
            Shoot();
        }

        // The position chosen by MoveFrigate is pressed once more on the next frame while moved is
        // set, and after that other movers may shift the frigate freely.
        if (transform.position != position) {
            if (moved) {
                transform.position = position;
                moved = false;
            }
        }else {
            moved = false;
        }
    }

    //A loop to move the frigate to the given distance from the player
    void MoveFrigate(){
        float currentSpawnDistance = spawnDistance;
        // The box collider stays off while the frigate is moved, and the jets are stopped and
        // restarted, so the jump causes no contact and leaves no trail.
        boxCollider.enabled = false;

        for (int i = 0; i < jetParticles.Count; i++) {
            jetParticles[i].Stop();
        }

        int positionCheckCounter = 0;
        int reduction = 0;

        //position found for frigate
        bool positionFound = false;

        //Check the position is within parameters
        bool overlappingStage = true;
        
        //If no position is found within the count, keep trying 20 world units further from the player
        do{
            if(positionCheckCounter >= positionCheckCount){
                currentSpawnDistance += 20.0f;
                positionCheckCounter = 0;
                reduction += 1;
            }

            position = player.transform.position + (Random.onUnitSphere * currentSpawnDistance);
            positionCheckCounter += 1;

            //make sure the frigate won't overlpa with the stage
            overlappingStage = Physics.CheckSphere(position, sphereRadius, mask, QueryTriggerInteraction.Collide);

            if(!overlappingStage){
                //make sure the frigate is placed in front of the camera
                if(Camera.main.WorldToScreenPoint(position).z >= 0){
                    positionFound = true;
                }
            }

        } while (!positionFound);

        transform.position = position;
        transform.eulerAngles = new Vector3(0.0f, Random.value * 360.0f, 0.0f);
        // Update uses this value to raise its own move threshold.
        lastSpawnDistance = currentSpawnDistance;

        moved = true;

        for (int i = 0; i < jetParticles.Count; i++) {
            jetParticles[i].Play();
        }

        boxCollider.enabled = true;
    }

    void Shoot(){
        // canShoot is cleared before the turrets are checked, so the delay always runs, even when
        // no turret could fire.
        canShoot = false;

        shotPoints.Clear();

        for (int i = 0; i < turrets.Count; i++) {
            if (turrets[i].canShoot) {
                shotPoints.AddRange(turrets[i].turretPoints);
            }
        }

        //if there are shots in the list, the frigate is in range of the player and shots are added to the list
        if (shotPoints.Count > 0) {
            //the new shot that will be fired, and the point at which it will be instantiated
            ExplosiveShot shot = Instantiate(shotPrefab).GetComponent<ExplosiveShot>();
            GameObject turretPoint = shotPoints[Random.Range(0, shotPoints.Count)];
            shot.transform.position = turretPoint.transform.position;

            //the target the shot will fly too, predicting the players position when the shot is expected to reach it
            Vector3 targetOffset = player.transform.forward * 1.8f * player.currentMoveSpeed * player.damageSpeedModifier;
            float distance = Vector3.Distance(shot.transform.position, player.transform.position + targetOffset);
            float time = distance / shot.speed;
            Vector3 randomOffset = Random.insideUnitSphere * shotRandomness;
            shot.target = player.transform.position + (targetOffset * time) + randomOffset;

            //How the particle system effect will instantiate, depending on where the shot is located
            GameObject shotParticle;
            // Turret points whose parent name contains "Mini" use the side muzzle effect, and all
            // others use the top one.
            if (turretPoint.transform.parent.name.Contains("Mini")) {
                shotParticle = Instantiate(shotParticleSide.gameObject, turretPoint.transform.position, shotParticleSide.transform.rotation * turretPoint.transform.rotation);
                // The effect is destroyed after its duration plus its constant start lifetime, so
                // the last particles can finish.
                Destroy(shotParticle, shotParticleSide.main.duration + shotParticleSide.main.startLifetime.constant);
            }else {
                shotParticle = Instantiate(shotParticleTop.gameObject, turretPoint.transform.position, shotParticleTop.transform.rotation * turretPoint.transform.rotation);
                Destroy(shotParticle, shotParticleTop.main.duration + shotParticleTop.main.startLifetime.constant);
            }


            //the sound effect playing as the turret fires
            audioSource.PlayOneShot(
                audioProfile.GetRandomSound(audioProfile.turretSounds), 
                SaveLoadManager.optionsFile.EffectVolume * SaveLoadManager.optionsFile.MasterVolume
                );
        }

        if (!canShoot) {
            StartCoroutine(ShootDelay());
        }
    }

    IEnumerator ShootDelay() {
        yield return new WaitForSeconds(shotDelay);
        canShoot = true;
    }
}
