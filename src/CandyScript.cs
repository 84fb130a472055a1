/*
 * Runs a physics body that switches between gravity and a constant-force float when a bubble
 * catches or releases it, and that ends either by being eaten or by shattering. Death is reached
 * from a collision with the Death layer, from outside callers, or from Update once the body is
 * more than 15 units above or below the camera after its first 3 seconds; isAlife guards it so the
 * broken pieces spawn only once. Awake caches the Rigidbody and ConstantForce that ChangePhysics
 * toggles, and Start records the spawn time and camera that Update reads.
 */
using UnityEngine;


public class CandyScript : MonoBehaviour
{
    Rigidbody rigidBody;
    ConstantForce force;

    public bool inBubble;
    bool isAlife = true;

    float startTime;
    Camera mainCamera;

    private void Awake()
    {
        rigidBody = GetComponent<Rigidbody>();
        force = GetComponent<ConstantForce>();

        
    }

   
    public void BubbleCathed()
    {
        inBubble = true;
        ChangePhysics();
    }

    public void BubbleReleased()
    {
        inBubble = false;
        ChangePhysics();
    }

    public void ChangePhysics()
    {
        if(inBubble)
        {
            rigidBody.useGravity = false;
            force.enabled = true;
            // Drag of 0.98 inside the bubble against 0.5 outside damps velocity more while the
            // constant force replaces gravity.
            rigidBody.drag = 0.98f;

        }
        else
        {
            rigidBody.useGravity = true;
            force.enabled = false;
            rigidBody.drag = 0.5f;
        }
    }

    public void Death()
    {
        if(!isAlife)
        {
            return;
        }
        isAlife = false;
        print("Destroy candy");
        if(GameControllerScript.instance != null)
        {
            Instantiate(GameControllerScript.instance.candyCracked, Vector3.zero, Quaternion.identity);
        }
        CandyCatcherScript.instance.SadAnimation();

        GameObject bc;
        if(LevelEditorHelper.instance != null)
        {
            bc = Instantiate(LevelEditorHelper.instance.brokenCandy, transform.position, transform.rotation);
        }
        else
        {
            bc = Instantiate(GameControllerScript.instance.brokenCandy, transform.position, transform.rotation);
        }
        Rigidbody[] bcRigs = bc.GetComponentsInChildren<Rigidbody>();
        for(int i = 0; i < bcRigs.Length; i++)
        {
            // Each shard gets a 2-unit velocity kick in a random direction, ignoring its mass, so
            // the pieces scatter.
            bcRigs[i].AddForce(Random.onUnitSphere * 2.0f, ForceMode.VelocityChange);
        }
        Destroy(this.gameObject);

    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.gameObject.layer == LayerMask.NameToLayer("Death"))
        {
            Death();
        }
    }

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!isAlife)
        {
            return;
        }
        if(Time.time - startTime > 3.0f)
        {
            if(Mathf.Abs(transform.position.y - mainCamera.transform.position.y) > 15.0f)
            {
                Death();
            }
        }
    }

    public void Ate()
    {
        print("Ate candy");
        // Clearing isAlife stops Update and makes any later Death call return early before the
        // object is gone.
        isAlife = false;
        Destroy(this.gameObject);
    }
}
