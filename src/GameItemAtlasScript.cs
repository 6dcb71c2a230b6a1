/*
 * Gives an object its mesh from Main's shared atlas. The object stays hidden until the first
 * Update after Start or SetMesh, when the shared atlas material and the mesh at index targetMesh
 * are applied once.
 */
using UnityEngine;

public class GameItemAtlasScript : MonoBehaviour
{
    public GameItemMeshes targetMesh;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public bool hasAppliedMesh = false;
    public bool stayHiddenUntilToldOtherwise = false;

    void Start()
    {
        renderer.enabled = false;
        hasAppliedMesh = false;

        if(meshFilter == null)
        {
            meshFilter = GetComponent<MeshFilter>();
        }

        if(meshRenderer == null)
        {
            meshRenderer = GetComponent<MeshRenderer>();
        }
    }

    void Update()
    {
        if (!hasAppliedMesh)
        {
            // stayHiddenUntilToldOtherwise keeps the renderer off even after the mesh is set,
            // leaving other code to enable it.
            if (!stayHiddenUntilToldOtherwise)
            {
                renderer.enabled = true;
            }

            meshRenderer.material = Main.Instance.GameItemAtlasMaterial;
            meshFilter.mesh = Main.Instance.GameItemMeshArray[(int)targetMesh];
            hasAppliedMesh = true;
        }
    }

    public void SetMesh(GameItemMeshes m)
    {
        targetMesh = m;
        hasAppliedMesh = false;
    }
}
