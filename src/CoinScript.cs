/*
 * Spins a child object by rotateSpeed degrees per second on each axis and, when a candy enters its
 * trigger while a level controller exists, reports a star and removes itself.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
    public GameObject coinToRotate;
    public Vector3 rotateSpeed;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        coinToRotate.transform.Rotate(rotateSpeed * Time.deltaTime);
    }

    void OnTriggerEnter(Collider collider)
    {
        if(collider.gameObject.GetComponent<CandyScript>() != null)
        {
            if(LevelController.instance != null)
            {
                LevelController.instance.GotStar();
                Destroy(this.gameObject);
            }         
        }
    }
}
