/*
 * Combines the meshes of several MeshFilters into one skinned mesh on this object, so each part
 * still follows its source transform. Start first counts vertices, normals, triangle indices and
 * UVs to size the merged arrays. It then copies each mesh in order, offsetting triangle indices
 * and binding every vertex to one bone per source transform. Finally it hides the source
 * MeshRenderers and adds a SkinnedMeshRenderer that draws the merged mesh.
 */
using UnityEngine;
 
public class MeshMerger : MonoBehaviour {
	
	public MeshFilter[] meshFilters;
	public Material material;

	// Use this for initialization
	void Start () {
		// An empty array set in the inspector means every MeshFilter on this object and its
		// children is gathered, including one on this object itself.
		if (meshFilters.Length == 0) {
			Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
			meshFilters = new MeshFilter[filters.Length];
			int itr = 0;
			foreach (Component filter in filters) {
				meshFilters[itr++] = (MeshFilter)filter;
			}
		}
		
		int numVerts = 0;
		int numNrms = 0;
		int numTris = 0;
		int numUVs = 0;
		
		foreach (MeshFilter currentFilter in meshFilters) {
			numVerts += currentFilter.mesh.vertices.Length;
			numNrms += currentFilter.mesh.normals.Length;
			numTris += currentFilter.mesh.triangles.Length;
			numUVs += currentFilter.mesh.uv.Length;
			// With no material assigned, the first source's renderer material is used for the
			// whole merged mesh.
			if (material == null) {
				material = currentFilter.gameObject.renderer.material;
			}
		}
		
		Vector3[] mergedVerts = new Vector3[numVerts];
		Vector3[] mergedNrms = new Vector3[numNrms];
		Transform[] boneTransforms = new Transform[meshFilters.Length];
		Matrix4x4[] bindPoses = new Matrix4x4[meshFilters.Length];
		BoneWeight[] boneWeights = new BoneWeight[numVerts];
		int[] mergedTris = new int[numTris];
		Vector2[] mergedUVs = new Vector2[numUVs];
		
		int mergedVertsItr = 0;
		int mergedNrmsItr = 0;
		int mergedTrisItr = 0;
		int mergedUVItr = 0;
		int bonesItr = 0;
		
		
		foreach (MeshFilter currentFilter in meshFilters) {
			foreach (int index in currentFilter.mesh.triangles) {
				// Indices are shifted by the number of vertices already copied. If the first mesh
				// has 24 vertices, index 0 of the second mesh becomes 24. This loop runs before
				// the vertex loop, so mergedVertsItr still holds this mesh's start offset.
				mergedTris[mergedTrisItr++] = index + mergedVertsItr;
			}
			
			boneTransforms[bonesItr] = currentFilter.transform;
			// With an identity bind pose, the bone transform alone maps each vertex from its
			// source mesh's local space.
			bindPoses[bonesItr] = Matrix4x4.identity;
			
			foreach (Vector3 vertex in currentFilter.mesh.vertices) {
				// Each vertex gets full weight on its own source's bone and none on any other.
				boneWeights[mergedVertsItr].weight0 = 1;
				boneWeights[mergedVertsItr].boneIndex0 = bonesItr;
				mergedVerts[mergedVertsItr++] = vertex;
			}
			foreach (Vector3 nrm in currentFilter.mesh.normals) {
				mergedNrms[mergedNrmsItr++] = nrm;
			}
			foreach (Vector2 uv in currentFilter.mesh.uv) {
				mergedUVs[mergedUVItr++] = uv;
			}
			
			bonesItr++;
			
			MeshRenderer render;
			
			// Hiding the originals keeps each part from being drawn twice alongside the merged
			// mesh.
			if (render = (MeshRenderer)currentFilter.gameObject.GetComponent(typeof(MeshRenderer))) {
				render.enabled = false;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.name = gameObject.name;
		mesh.vertices = mergedVerts;
		mesh.normals = mergedNrms;
		mesh.boneWeights = boneWeights;
		mesh.uv = mergedUVs;
		mesh.triangles = mergedTris;
		mesh.bindposes = bindPoses;
		
		SkinnedMeshRenderer renderer = (SkinnedMeshRenderer) gameObject.AddComponent(typeof(SkinnedMeshRenderer));
		renderer.sharedMesh = mesh;
		renderer.bones = boneTransforms;
		
		gameObject.renderer.material = material;
	}
}
