using UnityEngine;
[RequireComponent(typeof(Camera))]
public class FloatingOrigin : MonoBehaviour
{

    ParticleSystem.Particle[] parts;
    public float threshold = 100.0f;  // meters
    public float physicsThreshold = 1000.0f;
    public float defaultSleepThreshold = 0.14f;

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 currentOffset = gameObject.transform.position;
        // Y is zeroed so only horizontal drift triggers and shifts the scene.
        currentOffset.y = 0;
        // Optional: partially reset Y (don't adjust it in a big space game)
        float currentMagnitude = currentOffset.magnitude;
        if (currentMagnitude > threshold)
        {
            // Rebase all root Transforms
            Object[] sceneObjects =
            FindObjectsOfType(typeof(Transform));
            for (int i = 0; i < sceneObjects.Length; i++)
            {
                Transform trans = (Transform)sceneObjects[i];
                // Only root transforms, identified by
                // not having a parent
                if (trans.parent == null)
                {
                    // UI canvases are left in place
                    if (trans.tag != "UICanvas")
                        trans.position -= currentOffset;
                }
            }
            // Update all systems
            sceneObjects = FindObjectsOfType(typeof(
            ParticleSystem));
            for (int i = 0; i < sceneObjects.Length; i++) {
                ParticleSystem particleSystem =(ParticleSystem)sceneObjects[i];

                // Local-space particles move with their transforms, so only world-space ones need
                // their positions shifted.
                if (particleSystem.main.simulationSpace != ParticleSystemSimulationSpace.World)
                    continue;
                int length =particleSystem.main.maxParticles;
                if (length <= 0)
                    continue;

                // Note: The code here is non-optimal in that
                // each particle
                // system is paused while it is rebased.
                // This means that the working set is
                // particleCount *
                // particleSystems per frame instead of
                // particleCount in total.
                // For intensive scenes with lots of particles,
                // a better
                // implementation is to defer that.
                bool paused =particleSystem.isPaused;
                bool playing =particleSystem.isPlaying;
                if (!paused)
                    particleSystem.Pause();
                // The buffer is reused and only grows, sized to the largest maxParticles seen.
                if (parts == null || parts.Length < length)
                {
                    parts = new ParticleSystem.Particle[length];
                }
                int particleCount = particleSystem.GetParticles(parts);
                for (int j = 0; j < particleCount; ++j)
                {
                    parts[j].position -= currentOffset;
                }
                particleSystem.SetParticles(parts, particleCount);
                // A system is restarted only if it was playing, so systems that were already
                // paused stay paused.
                if (playing)
                    particleSystem.Play();
            }

            // Update all physics
            if (physicsThreshold > 0.0f) {
                float sqrThreshold = physicsThreshold * physicsThreshold;
                sceneObjects =
                FindObjectsOfType(typeof(Rigidbody));
                for (int j = 0; j < sceneObjects.Length; ++j)
                {
                    Rigidbody rb = (Rigidbody)sceneObjects[j];
                    // Bodies farther than physicsThreshold are kept from sleeping, and closer ones
                    // use the default threshold again.
                    if (rb.gameObject.transform.position.sqrMagnitude >
                    sqrThreshold)
                        rb.sleepThreshold = float.MaxValue;
                    else
                        rb.sleepThreshold = defaultSleepThreshold;
                }
            }
        }
    }
}
