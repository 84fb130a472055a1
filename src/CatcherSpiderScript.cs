/*
 * Catches a candy with a rope, then moves a spider object along that rope from this object toward
 * the candy at spiderSpeed units per second. Catch lays the spline out straight, generates the
 * rope and records a start time plus a finish time of distance divided by speed. The coroutine
 * joins the rope ends to the two bodies at the end of the frame and fills ropeTransforms. Update
 * then walks the spider link by link until the finish time, when the spider is removed and the
 * candy dies, or removes the spider early if the rope renderer reports the rope broken.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PicoGames.Utilities;
using PicoGames.QuickRopes;

public class CatcherSpiderScript : MonoBehaviour
{
    public GameObject ropePrefab;
    public Transform spiderGO;

    public float spiderSpeed = 1.0f;

    float spiderCatchTime;
    float spiderCatchFinishTime;

    /// <summary>
    /// Rope links ordered from the highest-numbered child to the first; stays null until the
    /// coroutine runs, which keeps Update idle until then.
    /// </summary>
    Transform[] ropeTransforms;

    RopeRenderer ropeRenderer;

    CandyScript catchedCandy;

    public void Catch(CandyScript candy)
    {
        catchedCandy = candy;
        GameObject rope = Instantiate(ropePrefab, transform.position, Quaternion.identity);
        ropeRenderer = rope.GetComponentInChildren<RopeRenderer>();
        Spline ropeSpline = rope.GetComponent<Spline>();
        ropeSpline.Reset();
        int pointCount = ropeSpline.Points.Length;
        for (int i = 0; i < pointCount; i++)
        {
            if (i % 3 == 0)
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

        spiderCatchTime = Time.time;

        // For example, 6 units apart at spiderSpeed 2 gives a crawl of 3 seconds.
        spiderCatchFinishTime = spiderCatchTime + Vector3.Distance(transform.position, candy.transform.position) / spiderSpeed;
    }

    IEnumerator GenerateLinks(GameObject rope, CandyScript cs)
    {
        yield return new WaitForEndOfFrame();

        GameObject ropeStartGoToLink = null;


        Transform tr = rope.transform.Find("Link_[" + (rope.transform.childCount - 1) + "]");
        if (tr != null)
        {
            ropeStartGoToLink = tr.gameObject;
        }
        if (ropeStartGoToLink != null)
        {
            ConfigurableJoint j = ropeStartGoToLink.AddComponent<ConfigurableJoint>();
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

        ropeTransforms = new Transform[rope.transform.childCount];
        int trIndex = ropeTransforms.Length - 1;
        // Children are written from the last slot backward, so the first child ends up last in the
        // array.
        foreach(Transform t in rope.transform)
        {
            ropeTransforms[trIndex] = t;
            trIndex--;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if(Time.time > spiderCatchTime)
        {
            if(ropeTransforms != null)
            {
                if(spiderGO != null)
                {
                    if (ropeRenderer.isBroken)
                    {
                        Destroy(spiderGO.gameObject);
                    }
                    else
                    {
                        // Fraction of the crawl elapsed, from 0 at catch time to 1 at the finish
                        // time.
                        float sectionalProgress = (Time.time - spiderCatchTime) / (spiderCatchFinishTime - spiderCatchTime);
                        if(sectionalProgress >= 1.0f)
                        {
                            Destroy(spiderGO.gameObject);
                            catchedCandy.Death();
                        }
                        else
                        {
                            // Scaled to link sections: with 5 links there are 4 sections, so 0.6
                            // becomes 2.4, placing the spider 40% of the way from link 2 to link
                            // 3. Because progress is below 1 here, the index stays at most Length
                            // - 2, so index + 1 is in range.
                            sectionalProgress *= (ropeTransforms.Length - 1);
                            int currSectionIndex = Mathf.FloorToInt(sectionalProgress);
                            float sectionProgress = sectionalProgress - currSectionIndex;
                            spiderGO.position = Vector3.Lerp(ropeTransforms[currSectionIndex].position, ropeTransforms[currSectionIndex + 1].position, sectionProgress);
                        }                        
                    }
                }
                
            }
            
        }
    }
}
