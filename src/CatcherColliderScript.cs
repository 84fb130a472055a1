/*
 * Reacts to a trigger hit by a candy: plays the attached sound if there is one, hands the candy to
 * the catcher or else to the spider catcher, then destroys this object one second later.
 */
using UnityEngine;

public class CatcherColliderScript : MonoBehaviour
{
     public CatcherScript catcher;
     public CatcherSpiderScript catcherSpider;

     AudioSource audio;

     private void OnTriggerEnter(Collider collider)
     {
          // Set after the first candy, so later hits during the one-second delay are ignored.
          if (catched)
               return;

          var candy = collider.gameObject.GetComponent<CandyScript>();

          if (candy != null)
          {
               if (audio != null)
                    audio.Play();

               if (catcher != null)
                    catcher.Catch(candy);
               else if (catcherSpider != null)
                    catcherSpider.Catch(candy);

               catched = true;
               Destroy(gameObject, 1f);
          }
     }

     bool catched;

	 // Use this for initialization
	 void Start ()
     {
          audio = GetComponent<AudioSource>();
	 }
	
	 // Update is called once per frame
	 void Update ()
     {
	
	 }
}
