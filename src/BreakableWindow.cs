/*
 * Swaps an intact window for a prebuilt shattered copy when the player walks into it, then blasts
 * the copy's pieces outward. Start picks the medium or large shattered prefab, spawns it hidden at
 * the window's pose, and caches its particle system and shard bodies. The trigger then calls
 * BreakWindow, which hides the intact mesh, shows the copy and pushes each cached shard.
 */
using UnityEngine;
using UnityEngine.Events;

public class BreakableWindow : MonoBehaviour
{
    public WINDOW_SIZE windowSize;
    
    [HideInInspector]
    public GameObject BrokenMedium;
    [HideInInspector]
    public GameObject BrokenLarge;

    public float Force = 3;
    public float Radius = 3;
    public float ExplosionDistance = 0.3f;

    private Vector3 explosionPosition;
    
    private Rigidbody[] shards;

    private GameObject thisWindowSize;
    private GameObject brokenWindow;
    private MeshRenderer meshRenderer;

    private ParticleSystem bugParticles;

    public void Start()
    {
        meshRenderer = gameObject.GetComponent<MeshRenderer>();

        // assign our medium or large window
        if(windowSize == WINDOW_SIZE.MEDIUM)
        {
            thisWindowSize = BrokenMedium;
        }
        else
        {
            thisWindowSize = BrokenLarge;
        }

        // instantiate our window pieces and set inactive
        brokenWindow = Instantiate(thisWindowSize, transform.position, transform.rotation);
        brokenWindow.SetActive(false);

        // The copy is inactive now, so its children are only found with includeInactive.
        bugParticles = brokenWindow.transform.GetComponentInChildren<ParticleSystem>(true);
        bugParticles.Stop();

        shards = brokenWindow.GetComponentsInChildren<Rigidbody>(true);
    }

    private void OnDrawGizmosSelected()
    {
        // This is the same point BreakWindow uses: 1.8 units up the window and ExplosionDistance
        // back along its forward axis. The sphere therefore previews the blast reach.
        explosionPosition = transform.position + transform.up * 1.8f + transform.forward * -ExplosionDistance;
        Gizmos.DrawWireSphere(explosionPosition, Radius);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            Debug.Log("triggering");
            BreakWindow();
            // Turning the box collider off keeps a later player contact from running BreakWindow
            // again.
            gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    public void BreakWindow()
    {
        bugParticles.Stop(false);

        explosionPosition = transform.position + transform.up * 1.8f + transform.forward * -ExplosionDistance;
        
        meshRenderer.enabled = false;
        brokenWindow.SetActive(true);

        // for every shard, add explosive force at the position we want the explosion to occur.
        foreach (Rigidbody shard in shards)
        {
            // An upward modifier of 0 and Impulse mode give each shard one instant kick. The kick
            // is stronger the nearer the shard is to the point, and none reaches past Radius.
            shard.AddExplosionForce(Force, explosionPosition, Radius, 0, ForceMode.Impulse);
        }
    }
}
