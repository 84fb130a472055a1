using UnityEngine;

/// <summary>
/// Eats the candy that enters its trigger and ends the level; looks sad when the candy breaks.
/// </summary>
public class CandyCatcherScript : MonoBehaviour
{
    public static CandyCatcherScript instance;

    void Awake()
    {
        instance = this;
    }

    public void SadAnimation()
    {
        GetComponent<Animation>().Play("SadAnimation");
        if (GameControllerScript.instance != null)
        {
            Instantiate(GameControllerScript.instance.loseSound, Vector3.zero, Quaternion.identity);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        CandyScript candy = collider.gameObject.GetComponent<CandyScript>();
        if (candy != null)
        {
            candy.Ate();
            if (LevelController.instance != null)
            {
                LevelController.instance.EndLevel();
            }
        }
    }
}
