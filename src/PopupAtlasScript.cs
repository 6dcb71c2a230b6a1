/*
 * Displays one mesh from a shared popup atlas: Start hides the renderer and fills in missing
 * components, then Update applies the atlas material and chosen mesh once.
 */
using UnityEngine;

public class PopupAtlasScript : MonoBehaviour {
	public PopupMeshPointer targetMesh;
	public MeshFilter meshFilter;
	public MeshRenderer meshRenderer;
	public bool hasAppliedMesh;	
	public bool stayHiddenUntilToldOtherwise;
	
	void Start () {
		
		renderer.enabled = false;
		hasAppliedMesh =false;
		
		if(meshFilter == null){
			meshFilter = 	gameObject.GetComponent<MeshFilter>();
		}
		
		if(meshRenderer == null){
			meshRenderer = 	gameObject.GetComponent<MeshRenderer>();
		}

	}
	void Update () {
		
		if(!hasAppliedMesh){
			
			if(!stayHiddenUntilToldOtherwise){
				renderer.enabled = true;
			}
			
			meshRenderer.material = Main.Instance.PopupAtlasMaterial;
			// The enum value indexes PopupMeshes, so enum order must match the array order.
			meshFilter.mesh = Main.Instance.PopupMeshes[(int)targetMesh];
			
			hasAppliedMesh = true;
		}
	}
	
	public void SetMesh(PopupMeshPointer m){
		targetMesh = m;
		// Clearing the flag makes the next Update reapply the mesh.
		hasAppliedMesh = false;
	}
}
