/*
 * Swings a pivot back and forth on a sine wave and can hold one candy, pulling it kinematically
 * toward a collider point while tracking its velocity. DestroyCollider releases that candy with
 * the tracked velocity and removes the pivot.
 */
using UnityEngine;

public class MayatnikScript : MonoBehaviour {
	public float phase;
	public float amplitude=50;
	public float period=2;
	public Transform pivot;

	public Transform colliderPivot;
	public bool isBroken;

	public CandyScript catchedCandy;
	Rigidbody candyRb;
	float timeCatched;

	// Use this for initialization
	void Start () {
		 
		  		
	}

	public void Catch(CandyScript cs)
	{
		// Catch is ignored while any other unbroken pendulum still holds a candy.
		MayatnikScript[] ms = GameObject.FindObjectsOfType<MayatnikScript>();
		bool isCatched=false;
		for(int i=0;i<ms.Length;++i)
		{
			if(ms[i]==this)continue;
			if(ms[i].catchedCandy!=null && !ms[i].isBroken)
			{
				isCatched = true;
				break;
			}
		}
		if(isCatched)
			return;

		catchedCandy = cs;
		candyRb = catchedCandy.GetComponent<Rigidbody>();
		timeCatched = Time.time;
	}

	public void DestroyCollider()
	{
		if(catchedCandy!=null)
		{
			candyRb.isKinematic = false;
			// Throws the candy with its last smoothed velocity, regardless of mass.
			candyRb.AddForce(speedCur,ForceMode.VelocityChange);
		}
		isBroken = true;
		Destroy(pivot.gameObject);
	}

	Vector3 lastPos;
	Vector3 speedCur;

	void Update()
	{
		if(isBroken)return;
		if(!isBroken && pivot!=null && period>0)
		{
			// Phase is in whole cycles; amplitude 50, period 2, phase 0 gives 50 degrees at t=0.5.
			float a = amplitude*Mathf.Sin(Time.time*2*Mathf.PI/period+phase*2*Mathf.PI);
			pivot.localEulerAngles = new Vector3(0,0,a);
		}
		if(catchedCandy!=null)
		{
			float t = Time.time - timeCatched;
			candyRb.isKinematic = true;
			lastPos = candyRb.transform.position;
			// Lerp clamps t, so one second after the catch the candy sits exactly on
			// colliderPivot.
			candyRb.transform.position = Vector3.Lerp(candyRb.transform.position, colliderPivot.position,t);
			// Blends half of each frame's measured speed, smoothing the release velocity.
			speedCur = Vector3.Lerp(speedCur,(candyRb.transform.position - lastPos)/Time.deltaTime,0.5f);
		}
	}
}
