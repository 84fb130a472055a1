/*
 * Trigger that hands the first CandyScript entering it to mayatnicScript.Catch while catchedCandy
 * is null, and calls mayatnicScript.DestroyCollider on the VR controller's main action.
 */
using UnityEngine;

public class MayatnikCollider : MonoBehaviour
{
    public MayatnikScript mayatnicScript;

    void OnTriggerEnter(Collider collider)
    {
        if (mayatnicScript.catchedCandy != null) return;
        CandyScript candyScript = collider.gameObject.GetComponent<CandyScript>();
        if (candyScript == null) return;
        mayatnicScript.Catch(candyScript);
    }

    void OnVrControllerMainAction()
    {
        mayatnicScript.DestroyCollider();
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
