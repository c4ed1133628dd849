/*
 * Runs its own copy of the waypoint flight and hit or death animations, with static flags separate
 * from any other class. Start targets Points[0] and cross-fades into fly. While is_fly is true,
 * each frame chooses by distance whether to turn, to turn and move, or to advance the index. When
 * the index runs past the end, flying stops and bite plays. The flags start the hit and death
 * coroutines.
 */
using UnityEngine;
using System.Collections;
public class Dra3_AnimControler : MonoBehaviour {
	
	public AnimationClip[] anims;
	
	 float next = 0;
	 string animName = "";
	 float time = 0;
	 Transform targetobj;
	 public float stop;
	 public Transform myTransform_dra0;
	 public Transform myTransform_dra1;
	 public Transform myTransform_dra2;
	
	
	
	 	public GameObject[] Points;
		public GameObject currentPoint;    
		public int moveSpeed = 3;
		public int rotationSpeed = 3;
		/// <summary>
		/// One value per instance; each new instance starts flying.
		/// </summary>
		public bool is_fly = true;
		/// <summary>
		/// Because these are static, one set flag reaches all instances of this class, but only the
		/// instance whose Update runs first clears it and acts.
		/// </summary>
		public static bool dra_is_bullet_hit;
		public static bool dra_is_dead;
		public float range = 10f;
		public float range2 = 10f;
		
		int index;
		int hits;
		
	 
		void Start(){
			index = 0;
			// An empty Points array makes this index throw.
			currentPoint = Points[index];
			targetobj = currentPoint.transform;
			// Each clip name must exist as a state on the Animation component.
			GetComponent<Animation>().clip = GetComponent<Animation>()["fly"].clip;
			GetComponent<Animation>().CrossFade("fly",1.0f,PlayMode.StopAll);
			
		}
		void Update(){
			if(is_fly)
			{
				float flyDistance = Vector3.Distance(myTransform_dra0.position,targetobj.position);
		
				// A distance equal to range falls in this first branch, so it turns without
				// moving. With both defaults at 10, only a distance of exactly 10 matches here.
				// Beyond range2 the transform is left as it is.
				if(flyDistance<=range2 && flyDistance >= range)
				{
					Debug.Log("distance : "+flyDistance+"distance : "+range+"range2"+range2);
					myTransform_dra0.rotation = Quaternion.Slerp(myTransform_dra0.rotation,Quaternion.LookRotation(targetobj.position - myTransform_dra0.position),rotationSpeed*Time.deltaTime);
				}
				else if(flyDistance <= range && flyDistance > stop)
				{
					myTransform_dra0.rotation = Quaternion.Slerp(myTransform_dra0.rotation,Quaternion.LookRotation(targetobj.position - myTransform_dra0.position),rotationSpeed*Time.deltaTime);
					// The step is moveSpeed times frame time, for example 3 × 0.02 = 0.06 units.
					myTransform_dra0.position += myTransform_dra0.forward * moveSpeed * Time.deltaTime;
				}else if(flyDistance <= stop){
					index++;
					Debug.Log("index"+index);
					// When the wrap happens, currentPoint keeps the last point, so targetobj still
					// points there.
					if (index > Points.Length-1)
					{
						index = 0;
						is_fly=false;
						GetComponent<Animation>().clip = GetComponent<Animation>()["bite"].clip;
						GetComponent<Animation>().CrossFade("bite",0.5f,PlayMode.StopAll);
					}
					else
					{
						currentPoint=Points[index];
					}
					targetobj = currentPoint.transform;
					
					myTransform_dra0.rotation = Quaternion.Slerp(myTransform_dra0.rotation,Quaternion.LookRotation(targetobj.position - myTransform_dra0.position),rotationSpeed*Time.deltaTime);
					
					
				}
			}
			if(dra_is_bullet_hit)
			{
				// The flag is reset before starting, so each hit runs WaitHitBody once.
				dra_is_bullet_hit = false;
				StartCoroutine(WaitHitBody());
			}
			if(dra_is_dead)
			{
				dra_is_dead = false;
				StartCoroutine(WaitDead());
			}
			
			}
				IEnumerator WaitHitBody()
	{
		GetComponent<Animation>().clip = GetComponent<Animation>()["fly_attack"].clip;
		GetComponent<Animation>().CrossFade("fly_attack",0.5f,PlayMode.StopAll);
		// Overlapping hits add up here, and each coroutine takes one back after its 3 seconds.
		hits++;
		yield return new WaitForSeconds(3);
		
		// Only the last hit gives fly back, and only to a creature still flying.
		if(--hits == 0 && is_fly)
		{
		GetComponent<Animation>().clip = GetComponent<Animation>()["fly"].clip;
		GetComponent<Animation>().CrossFade("fly",0.5f,PlayMode.StopAll);
		}
	}
	
	
	IEnumerator WaitDead()
	{
		// Clearing is_fly ends the waypoint flight in Update and stops a later hit from restoring
		// fly.
		is_fly=false;
		GetComponent<Animation>().clip = GetComponent<Animation>()["fallToGround"].clip;
		GetComponent<Animation>().CrossFade("fallToGround",0.5f,PlayMode.StopAll);
		// The height is set to 0.3 and one frame's step is applied, both before the yield.
		myTransform_dra0.position = new Vector3(myTransform_dra0.position.x,0.3f,myTransform_dra0.position.z);
		myTransform_dra0.position += myTransform_dra0.forward * moveSpeed * Time.deltaTime;
		
		yield return new WaitForSeconds(5);
	}
}
