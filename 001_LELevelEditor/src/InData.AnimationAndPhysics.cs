/*
 * Exposes the attached object's audio, animator, collider, rigidbody and mesh renderer, along with
 * scene-wide physics queries, gravity and time scale. All of it goes through simple calls that
 * take and return numbers, booleans and comma-separated strings. The component accessors read a
 * reference from myScript. When myScript exists but that component is null, they log through
 * debugLog and fall back to false, 0, -1 or an empty string; when myScript itself is null, they
 * fall back silently. Vectors and colors arrive as "x,y,z" text and are parsed part by part, and
 * missing or unparsable parts become 0. Raycast and OverlapSphere turn hit objects into indexes by
 * registering them in storedObjs and storedIndexes, and in myScript's lists of the same names.
 */
using UnityEngine;
using System.Linq;
using System;

partial class InData {

    public float getSpatialBlend() {
		// Returns 0 both when there is no audio source and when myScript is null; only the first
		// case is logged.
		if( myScript != null && myScript.m_AudioSource != null ) {
			return myScript.m_AudioSource.spatialBlend;
		} else if( myScript != null && myScript.m_AudioSource == null ) {
			debugLog( "No audio player attached!" );
		}
		return 0;
	}
	public void enableAnimator(bool _tf) {
		// The setters use two separate checks instead of else-if, with the same effect as the
		// getters. They apply the value when the component exists, log when myScript exists
		// without it, and do nothing when myScript is null.
		if( myScript != null && myScript.m_Animator != null ) {
			myScript.m_Animator.enabled = _tf;
		}
		if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
	}
	public bool getAnimEnabled() {
		if( myScript != null && myScript.m_Animator != null ) {
			return myScript.m_Animator.enabled;
		} else if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
		return false;
	}
	
	public void setAnimBool(string boo, bool value) {
		if( myScript != null && myScript.m_Animator != null ) {
			myScript.m_Animator.SetBool(boo,value);
		}
		if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
	}
	public void setAnimNum(string num, float value) {
		if( myScript != null && myScript.m_Animator != null ) {
			myScript.m_Animator.SetFloat(num,value);
		}
		if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
	}
    
	public bool getAnimBool(string boo) {
		// False is also the fallback when no animator is attached, so only the log tells that case
		// apart.
		if( myScript != null && myScript.m_Animator != null ) {
			return myScript.m_Animator.GetBool(boo);
		} else if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
		return false;
	}
	/// <summary>
	/// -1 is the fallback, so a float parameter actually set to -1 reads the same as a missing
	/// animator.
	/// </summary>
	public float getAnimNum(string num) {
		if( myScript != null && myScript.m_Animator != null ) {
			return myScript.m_Animator.GetFloat(num);
		} else if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
		return -1f;
	}
	
	public bool checkAnimName(string name) {
		if( myScript != null && myScript.m_Animator != null ) {
			// Reads layer 0 only and stores the state info in myScript.m_A, overwriting whatever
			// checkAnimTag or an earlier call left there.
			myScript.m_A = myScript.m_Animator.GetCurrentAnimatorStateInfo(0);
			return myScript.m_A.IsName(name);
		} else if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
		return false;
	}
	public bool checkAnimTag(string tag) {
		if( myScript != null && myScript.m_Animator != null ) {
			// Same layer-0 lookup as checkAnimName, matched against the state's tag instead of its
			// name.
			myScript.m_A = myScript.m_Animator.GetCurrentAnimatorStateInfo(0);
			return myScript.m_A.IsTag(tag);
		} else if( myScript != null && myScript.m_Animator == null ) {
			debugLog( "No animator attached!" );
		}
		return false;
	}
    
	public void enableCollider(bool _tf) {
		if( myScript != null && myScript.m_Collider != null ) {
			myScript.m_Collider.enabled = _tf;
		}
		if( myScript != null && myScript.m_Collider == null ) {
			debugLog( "No collider attached!" );
		}
	}
	public void collideTrigger(bool _tf) {
		// Only flips isTrigger; unlike makeSimpleDetector, it adds no collider when none exists.
		if( myScript != null && myScript.m_Collider != null ) {
			myScript.m_Collider.isTrigger = _tf;
		}
		if( myScript != null && myScript.m_Collider == null ) {
			debugLog( "No collider attached!" );
		}
	}
	public bool getColliderEnabled() {
		if( myScript != null && myScript.m_Collider != null ) {
			return myScript.m_Collider.enabled;
		} else if( myScript != null && myScript.m_Collider == null ) {
			debugLog( "No collider attached!" );
		}
		return false;
	}
	public bool isTrigger() {
		if( myScript != null && myScript.m_Collider != null ) {
			return myScript.m_Collider.isTrigger;
		} else if( myScript != null && myScript.m_Collider == null ) {
			debugLog( "No collider attached!" );
		}
		return false;
	}
	/// <summary>
	/// Sets the object up to receive trigger events without being moved by physics. It reuses any
	/// existing rigidbody and collider, adding a kinematic Rigidbody plus a convex MeshCollider when there
	/// is a mesh, otherwise a BoxCollider. The tag goes on the collider's GameObject, which is the
	/// mesh object when a MeshCollider was added, and an empty tag leaves that GameObject's tag as
	/// it is.
	/// </summary>
	public void makeSimpleDetector(string tag="") {
		if( myScript != null ) {
			// The rigidbody always goes on myScript's own GameObject, even when the collider below
			// is placed on the mesh's GameObject.
			if( myScript.m_Rigidbody == null ) {
				myScript.m_Rigidbody = myScript.gameObject.AddComponent<Rigidbody>();
			}
			if( myScript.m_Collider == null ) {
				if( myScript.m_Mesh != null ) {
					// Unity lets a MeshCollider act as a trigger only when it is convex, so convex
					// is set before isTrigger is turned on below.
					myScript.m_Collider = myScript.m_Mesh.gameObject.AddComponent<MeshCollider>();
					((MeshCollider)myScript.m_Collider).convex = true;
				} else {
					myScript.m_Collider = myScript.gameObject.AddComponent<BoxCollider>();
				}
			}
			// This also applies to a rigidbody that already existed, so an object that was
			// simulated before stops being moved by gravity and forces.
			if( myScript.m_Rigidbody != null ) {
				myScript.m_Rigidbody.isKinematic = true;
			}
			if( myScript.m_Collider != null ) {
				// An existing collider is switched to a trigger as well, so it stops blocking
				// other colliders.
				myScript.m_Collider.isTrigger = true;
				if( tag != "" ) {
					myScript.m_Collider.gameObject.tag = tag;
				}
			}
		}
	}

	/// <summary>
	/// Parses start and direction as "x,y,z" and returns the storedObjs index of the first collider
	/// hit, or -1 on a miss or when either string is blank. For example, with empty lists a hit on
	/// a new object registers it and returns 0; hitting the same object later finds its instance ID
	/// and returns 0 again without adding a duplicate.
	/// </summary>
	public int Raycast(string start, string direction, float maxDistance=0f, string layers="", bool hitTriggers=false, string storeHitPos="") {
		if( start != "" && direction != "" ) {
			// With no layer list the ray hits every layer except layer 2 (Unity's built-in Ignore
			// Raycast layer).
			int layerMask = Physics.DefaultRaycastLayers;
			if( layers != "" ) {
				// Layer names are comma-separated, such as "Default,Water"; they are not trimmed,
				// so a space after a comma stays part of the next name.
				layerMask = LayerMask.GetMask(layers.Split(','));
			}
			float startXV=0f;
			float startYV=0f;
			float startZV=0f;
			float dirXV=0f;
			float dirYV=0f;
			float dirZV=0f;
			string[] startArr = start.Split(',');
			// Fewer than three parts leaves the start at the origin, parts past the third are
			// ignored, and a part that fails to parse becomes 0.
			if( startArr.Length > 2 ) {
				float.TryParse(startArr[0], out startXV);
				float.TryParse(startArr[1], out startYV);
				float.TryParse(startArr[2], out startZV);
			}
            string[] dirArr = direction.Split(',');
			// The direction is parsed the same way, so malformed direction text becomes the zero
			// vector.
			if( dirArr.Length > 2 ) {
				float.TryParse(dirArr[0], out dirXV);
				float.TryParse(dirArr[1], out dirYV);
				float.TryParse(dirArr[2], out dirZV);
			}
			float maxDist = maxDistance;
			// Zero or a negative value means no distance limit, which is what the shorter
			// overloads pass.
			if( maxDist <= 0f ) {
				maxDist = Mathf.Infinity;
			}
			Vector3 startV = new Vector3(startXV,startYV,startZV);
			Vector3 dirV = new Vector3(dirXV,dirYV,dirZV);
			QueryTriggerInteraction trig = QueryTriggerInteraction.Ignore;
			if( hitTriggers ) {
				trig = QueryTriggerInteraction.Collide;
			} else {
				trig = QueryTriggerInteraction.Ignore;
			}
			RaycastHit hit;
			if( Physics.Raycast(startV,dirV,out hit,maxDist,layerMask,trig) ) {
				// The hit point goes to setDictString as "x,y,z" text with storeHitPos as the key;
				// an empty key skips this step.
				if( storeHitPos != "" ) {
					string addHitPos = "";
					addHitPos += hit.point.x+","+hit.point.y+","+hit.point.z;
					setDictString(storeHitPos,addHitPos);
				}
				GameObject foundObj = hit.collider.gameObject;
				// storedObjs and storedIndexes are parallel lists in which position i holds an
				// object and its instance ID, so IndexOf on the IDs gives the object's position.
				// Each new object is appended to these lists and to myScript's in the same order.
				if( !storedIndexes.Contains(foundObj.GetInstanceID()) ) {
					storedObjs.Add( foundObj );
	                storedIndexes.Add( foundObj.GetInstanceID() );
					myScript.storedObjs.Add( foundObj );
	                myScript.storedIndexes.Add( foundObj.GetInstanceID() );
					// After the append, Count-1 is the new object's position.
					return storedObjs.Count-1;
				} else {
					return storedIndexes.IndexOf(foundObj.GetInstanceID());
				}
			}		
		} else {
			debugLog("Raycast error: start, and direction cannot be blank");
		}
		return -1;
	}
	public int Raycast(string start, string direction, string layers, bool hitTriggers, string storeHitPos="") {
		// Passing 0 here means unlimited distance.
		return Raycast(start,direction,0f,layers,hitTriggers,storeHitPos);
	}
	public int Raycast(string start, string direction, bool hitTriggers, string storeHitPos="") {
		// An empty layer string makes the main overload use the default mask.
		return Raycast(start,direction,0f,"",hitTriggers,storeHitPos);
	}
	public int Raycast(string start, string direction, string storeHitPos) {
		return Raycast(start,direction,0f,"",false,storeHitPos);
	}
	public string OverlapSphere(string pos, float radius, string layers, bool hitTriggers=false) {
		// Unlike Raycast, a layer list is required here, and a radius of 0 or less is rejected.
		if( pos != "" && layers != "" && radius > 0f ) {
			int layerMask = LayerMask.GetMask(layers.Split(','));
			float startXV=0f;
			float startYV=0f;
			float startZV=0f;
			string[] startArr = pos.Split(',');
			if( startArr.Length > 2 ) {
				float.TryParse(startArr[0], out startXV);
				float.TryParse(startArr[1], out startYV);
				float.TryParse(startArr[2], out startZV);
			}
			Vector3 startV = new Vector3(startXV,startYV,startZV);
			QueryTriggerInteraction trig = QueryTriggerInteraction.Ignore;
			if( hitTriggers ) {
				trig = QueryTriggerInteraction.Collide;
			} else {
				trig = QueryTriggerInteraction.Ignore;
			}
			Collider[] hitColliders = Physics.OverlapSphere(startV,radius,layerMask,trig);
			string retString = "";
			string delimiter = "";
			// Builds a ", "-separated list of storedObjs indexes and registers unseen objects the
			// same way Raycast does. For example, hits on a known object at index 2 and on a new
			// one while 5 objects are stored give "2, 5".
			foreach(Collider cF in hitColliders) {
				GameObject foundObj = cF.gameObject;
				int hitIndex = 0;
				if( !storedIndexes.Contains(foundObj.GetInstanceID()) ) {
					storedObjs.Add( foundObj );
	                storedIndexes.Add( foundObj.GetInstanceID() );
					myScript.storedObjs.Add( foundObj );
	                myScript.storedIndexes.Add( foundObj.GetInstanceID() );
					hitIndex = storedObjs.Count-1;
				} else {
					hitIndex = storedIndexes.IndexOf(foundObj.GetInstanceID());
				}
				retString += delimiter+hitIndex;
				delimiter = ", ";
			}
			// An empty string means either no hits or rejected input; only the rejected case logs.
			return retString;
		}
		debugLog("OverlapSphere error pos, layers, and radius cannot be empty");
		return "";
	}
	public string Mouse3DPoint(string layers, bool hitTriggers=false) {
			string retString = "";
			int layerMask = LayerMask.GetMask(layers.Split(','));
			QueryTriggerInteraction trig = QueryTriggerInteraction.Ignore;
			if( hitTriggers ) {
				trig = QueryTriggerInteraction.Collide;
			} else {
				trig = QueryTriggerInteraction.Ignore;
			}
			Camera useCam = Camera.main;
			// myScript's own camera takes precedence over Camera.main when it is set.
			if( myScript != null && myScript.m_Camera != null ) {
				useCam = myScript.m_Camera;
			}
			// The ray runs from the camera through the current mouse position with no distance
			// limit. The result is the hit point as "x,y,z", or "" on a miss.
			Ray ray = useCam.ScreenPointToRay(Input.mousePosition);
        	RaycastHit hit;
			if( Physics.Raycast(ray,out hit,Mathf.Infinity,layerMask,trig) ) {
				retString += hit.point.x+","+hit.point.y+","+hit.point.z;
			}
			return retString;
	}

	public void addRigidbody() {
		// Adds nothing and logs nothing when a rigidbody is already referenced.
		if( myScript != null && myScript.m_Rigidbody == null ) {
			myScript.m_Rigidbody = myScript.gameObject.AddComponent<Rigidbody>();
		}
	}
	public void rbKinematic(bool _tf) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.isKinematic = _tf;
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public bool isKinematic() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.isKinematic;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		return false;
	}
	public void useGravity(bool _tf) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.useGravity = _tf;
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public bool isGravity() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.useGravity;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		return false;
	}
	
	public void setVelocity(string vel) {
		// Blank text or fewer than three parts leaves the velocity unchanged, whereas addForce
		// still applies a zero vector; the missing-rigidbody log below does not depend on the
		// text.
		if( vel != "" && myScript != null && myScript.m_Rigidbody != null ) {
			string[] args = vel.Split(',');
			if( args.Length > 2 ) {
				float velX=0f;
				float velY=0f;
				float velZ=0f;
				float.TryParse(args[0],out velX);
				float.TryParse(args[1],out velY);
				float.TryParse(args[2],out velZ);
				myScript.m_Rigidbody.velocity = new Vector3(velX,velY,velZ);
			}
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	/// <summary>
	/// z defaults to 0, so a two-argument call sets a velocity in the XY plane.
	/// </summary>
	public void setVelocity(float x, float y, float z=0) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.velocity = new Vector3(x,y,z);
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public string getVelocity() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.velocity.x + "," + myScript.m_Rigidbody.velocity.y + "," + myScript.m_Rigidbody.velocity.z;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		return "";
	}
	public void setMass(float mass) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.mass = mass;
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public float getMass() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.mass;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		// -1 is the fallback for mass, drag and angular drag when no rigidbody is attached.
		return -1f;
	}
	public void setDrag(float drag) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.drag = drag;
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public float getDrag() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.drag;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		return -1f;
	}
	public void setAngularDrag(float drag) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			myScript.m_Rigidbody.angularDrag = drag;
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	public float getAngularDrag() {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			return myScript.m_Rigidbody.angularDrag;
		} else if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
		return -1f;
	}
	
	public void addForce(string force, bool relative=false) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			// Starts at zero, so input with fewer than three parts adds a zero force instead of
			// skipping the call.
			Vector3 VectorF = new Vector3(0f,0f,0f);
			string[] args = force.Split(',');
			if( args.Length > 2 ) {
				float forX=0f;
				float forY=0f;
				float forZ=0f;
				float.TryParse(args[0],out forX);
				float.TryParse(args[1],out forY);
				float.TryParse(args[2],out forZ);
				VectorF = new Vector3(forX,forY,forZ);
			}
			// Relative applies the vector along the object's local axes instead of world axes.
			if( relative ) {
				myScript.m_Rigidbody.AddRelativeForce(VectorF);
			} else {
				myScript.m_Rigidbody.AddForce(VectorF);
			}
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	
	public void addTorque(string torque, bool relative=false) {
		// Parses the text and chooses local or world axes exactly as addForce does, but applies
		// torque.
		if( myScript != null && myScript.m_Rigidbody != null ) {
			Vector3 VectorT = new Vector3(0f,0f,0f);
			string[] args = torque.Split(',');
			if( args.Length > 2 ) {
				float torX=0f;
				float torY=0f;
				float torZ=0f;
				float.TryParse(args[0],out torX);
				float.TryParse(args[1],out torY);
				float.TryParse(args[2],out torZ);
				VectorT = new Vector3(torX,torY,torZ);
			}
			if( relative ) {
				myScript.m_Rigidbody.AddRelativeTorque(VectorT);
			} else {
				myScript.m_Rigidbody.AddTorque(VectorT);
			}
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	
	public void rotationConstraints(bool freezeX, bool freezeY, bool freezeZ) {
		if( myScript != null && myScript.m_Rigidbody != null ) {
			// The constraints are replaced, not combined, so any position freezes set elsewhere
			// are cleared. All eight flag combinations are listed, and all-false gives no
			// constraints at all.
			if( !freezeX && !freezeY && !freezeZ ) {
				myScript.m_Rigidbody.constraints = new RigidbodyConstraints();
			} else if( freezeX && !freezeY && !freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX;
			} else if( !freezeX && freezeY && !freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationY;
			} else if( !freezeX && !freezeY && freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ;
			} else if( freezeX && freezeY && !freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
			} else if( !freezeX && freezeY && freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			} else if( freezeX && !freezeY && freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			} else if( freezeX && freezeY && freezeZ ) {
				myScript.m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
			}
		}
		if( myScript != null && myScript.m_Rigidbody == null ) {
			debugLog( "Rigidbody is not attached" );
		}
	}
	
	public void setGravityDir(string dir) {
		// Changes scene-wide gravity for every rigidbody, not just this object, and does not need
		// myScript. Input with fewer than three parts leaves gravity unchanged.
		string[] args = dir.Split(',');
		if( args.Length > 2 ) {
			float gravX=0f;
			float gravY=0f;
			float gravZ=0f;
			float.TryParse(args[0],out gravX);
			float.TryParse(args[1],out gravY);
			float.TryParse(args[2],out gravZ);
			Physics.gravity = new Vector3(gravX,gravY,gravZ);
		}
	}
	
	public string gravityDir() {
		return Physics.gravity.x+","+Physics.gravity.y+","+Physics.gravity.z;
	}
	
	public void setTimeScale(float mult) {
		// Clamps to the range 0.1 to 25, so 0 becomes 0.1 and 40 becomes 25.
		Time.timeScale = Mathf.Min(Mathf.Max(0.1f,mult),25f);
		// Scaling the fixed step with the time scale keeps physics stepping 50 times per real
		// second (1/0.02). For example, a scale of 2 gives a step of 0.04 game seconds, which is
		// still 0.02 real seconds.
		Time.fixedDeltaTime = 0.02F * Time.timeScale;
	}
	
	public float timeScale() {
		return Time.timeScale;
	}

	public void enableMesh(bool _tf) {
		if( myScript != null && myScript.m_Mesh != null ) {
			myScript.m_Mesh.enabled = _tf;
		}
		if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
	}
	public bool getMeshEnabled() {
		if( myScript != null && myScript.m_Mesh != null ) {
			return myScript.m_Mesh.enabled;
		} else if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
		return false;
	}
	
	public void setMeshColor(string color) {
		// Accepts "r,g,b" with alpha 1 or "r,g,b,a", with components on Color's 0 to 1 scale, so
		// "1,0,0" gives opaque red. Fewer than three parts gives 0,0,0,0.
		if( myScript != null && myScript.m_Mesh != null && myScript.m_Mesh.material != null ) {
			float colorR=0f;
			float colorG=0f;
			float colorB=0f;
			float colorA=0f;
			string[] args = color.Split(',');
			if( args.Length > 3 ) {
				float.TryParse(args[0],out colorR);
				float.TryParse(args[1],out colorG);
				float.TryParse(args[2],out colorB);
				float.TryParse(args[3],out colorA);
			} else if( args.Length == 3 ) {
				float.TryParse(args[0],out colorR);
				float.TryParse(args[1],out colorG);
				float.TryParse(args[2],out colorB);
				colorA=1f;
			}
			try {
				// Only a material with a _Color property is changed, since Material.color reads
				// and writes that property; any exception from the assignment is swallowed.
				if( myScript.m_Mesh.material != null && myScript.m_Mesh.material.HasProperty("_Color") ) {
					myScript.m_Mesh.material.color = new Color(colorR,colorG,colorB,colorA);			
				}
			} catch {}
		}
		if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
	}
	
	public string getMeshColor() {
		string retString = "";
		if( myScript != null && myScript.m_Mesh != null && myScript.m_Mesh.material != null ) {
			
			// White is reported when the material has no _Color property, and "" is returned when
			// there is no renderer or material.
			Color currColor = Color.white;
			try {
				if( myScript.m_Mesh.material != null && myScript.m_Mesh.material.HasProperty("_Color") ) {
					currColor = myScript.m_Mesh.material.color;
				}
			} catch {}
			
			retString += currColor.r+","+currColor.g+","+currColor.b+","+currColor.a;
		}
		if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
		return retString;
	}
	
	public void setMeshShadow(bool _tf) {
		if( myScript != null && myScript.m_Mesh != null ) {
			if( _tf ) {
				myScript.m_Mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			} else {
				myScript.m_Mesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
		if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
	}
	public bool getMeshShadow() {
		if( myScript != null && myScript.m_Mesh != null ) {
			// Only the On mode counts as true; TwoSided or ShadowsOnly report false even though
			// the renderer casts shadows in both.
			if( myScript.m_Mesh.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.On ) {
				return true;
			}
		} else if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
		return false;
	}
	public void setMeshReceiveShadow(bool _tf) {
		if( myScript != null && myScript.m_Mesh != null ) {
			myScript.m_Mesh.receiveShadows = _tf;
		}
		if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
	}
	public bool getMeshReceiveShadow() {
		if( myScript != null && myScript.m_Mesh != null ) {
			return myScript.m_Mesh.receiveShadows;
		} else if( myScript != null && myScript.m_Mesh == null ) {
			debugLog( "No mesh renderer attached!" );
		}
		return false;
	}
	
}
