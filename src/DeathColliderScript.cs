using UnityEngine;

public class DeathColliderScript : MonoBehaviour
{
    /// <summary>
    /// Any trigger entered by the candy kills it; other objects are ignored.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        CandyScript cs = collider.gameObject.GetComponent<CandyScript>();
        if(cs != null)
        {
            cs.Death();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
