using UnityEngine;

public class DontDestroyOnLoadScript : MonoBehaviour
{
    void Awake()
    {

        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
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
