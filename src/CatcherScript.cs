/*
 * Ties a candy to this object with a generated rope. Catch lays the rope prefab's spline out as a
 * straight line from this object to the candy and generates the rope. It then starts a coroutine
 * that, at the end of the frame, pins the last link to this object's Rigidbody and the first link
 * to the candy's Rigidbody with joints, then asks the VR controller to recount character joints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PicoGames.Utilities;
using PicoGames.QuickRopes;

public class CatcherScript : MonoBehaviour
{
    public GameObject ropePrefab;

    public void Catch(CandyScript candy)
    {
        GameObject rope = Instantiate(ropePrefab, transform.position, Quaternion.identity);
        Spline ropeSpline = rope.GetComponent<Spline>();
        ropeSpline.Reset();
        int pointCount = ropeSpline.Points.Length;
        for (int i = 0; i < pointCount; i++)
        {
            // Points at multiples of 3 are set first, then the rest, all on one line with point i
            // at fraction i/(count-1); for 4 points that is 0, 1/3, 2/3 and 1.
            if(i % 3 == 0)
            {
                ropeSpline.SetPoint(i, Vector3.Lerp(transform.position, candy.transform.position, i / (float)(pointCount - 1)));
            }
        }
        for (int i = 0; i < pointCount; i++)
        {
            if (i % 3 != 0)
            {
                ropeSpline.SetPoint(i, Vector3.Lerp(transform.position, candy.transform.position, i / (float)(pointCount - 1)));
            }
        }
        QuickRope qr = rope.GetComponent<QuickRope>();
        qr.Generate();

        
        StartCoroutine(GenerateLinks(rope, candy));
    }

    IEnumerator GenerateLinks(GameObject rope, CandyScript cs)
    {
        yield return new WaitForEndOfFrame();

        GameObject ropeStartGoToLink = null;


        // Links are named Link_[n], and the highest index, childCount - 1, is taken as the link at
        // this object's end.
        Transform tr = rope.transform.Find("Link_[" + (rope.transform.childCount - 1) + "]");
        if(tr != null)
        {
            ropeStartGoToLink = tr.gameObject;
        }
        if(ropeStartGoToLink != null)
        {
            ConfigurableJoint j = ropeStartGoToLink.AddComponent<ConfigurableJoint>();
            // Locking all three linear axes holds the link's position to the connected body while
            // rotation stays free.
            j.zMotion = ConfigurableJointMotion.Locked;
            j.yMotion = j.xMotion = ConfigurableJointMotion.Locked;
            j.connectedBody = GetComponent<Rigidbody>();

            
        }

        GameObject ropeEndGoToLink = rope.transform.Find("Link_[0]").gameObject;

        if (ropeEndGoToLink != null)
        {
            ConfigurableJoint j = ropeEndGoToLink.AddComponent<ConfigurableJoint>();
            j.zMotion = ConfigurableJointMotion.Locked;
            j.yMotion = j.xMotion = ConfigurableJointMotion.Locked;

            j.connectedBody = cs.GetComponent<Rigidbody>();

        }
        VRcontrollerScript.instance.RecountCharacterJoints();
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
