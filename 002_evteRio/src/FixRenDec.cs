using UnityEngine;
using System.Xml.Serialization;
namespace evteRio {
public class FixRenDec:MonoBehaviour {

	/// <summary>
	/// Static, so the fix runs once per process, shared by all instances and both pause and focus
	/// callbacks.
	/// </summary>
	public static bool Fixed=false;
	
	//******************** On Application Pause

	void OnApplicationPause() {
		
		if(Fixed) {
			return;
		}
		
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		 Renderer[] Rs =Renderer.FindObjectsOfType(typeof(Renderer)) as Renderer[];

	


		// Only renderers existing at this moment are fixed; ones created later are skipped.
		for(int i=0;i<Rs.Length;i++) {

			// Keeps FIX to one call per renderer when several materials use TotalRen.
			bool FoundMaterial=false;

			for(int m=0;m<Rs[i].sharedMaterials.Length;m++) {

				if(Rs[i].sharedMaterials[m].mainTexture&&Rs[i].sharedMaterials[m].mainTexture.name.Equals("TotalRen")&&!FoundMaterial) {
					UVPaint.FIX(Rs[i]);
					FoundMaterial=true;
				}


			}


		}

		Fixed=true;




	}

	
	//******************** On Application Focus

	void OnApplicationFocus() {
		
		if(Fixed) {
			return;
		}
		
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		// ALWAYS GET RENDERERS BEFORE FUNCTION CALL
		 Renderer[] Rs =Renderer.FindObjectsOfType(typeof(Renderer)) as Renderer[];
		
		
		
		for(int i=0;i<Rs.Length;i++) {
			
			bool FoundMaterial=false;
			
			for(int m=0;m<Rs[i].sharedMaterials.Length;m++) {
				
				if(Rs[i].sharedMaterials[m].mainTexture&&Rs[i].sharedMaterials[m].mainTexture.name.Equals("TotalRen")&&!FoundMaterial) {
					UVPaint.FIX(Rs[i]);
					FoundMaterial=true;
				}
				
				
			}
			
			
		}
		
		Fixed=true;
		
		
	}
	
}
}
