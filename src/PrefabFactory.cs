/*
 * Instantiates a prefab and calls ApplyMaterialChanges on every MaterialTexture in the new
 * hierarchy. The root is handled first, then each child depth-first.
 */
using UnityEngine;

public static class PrefabFactory
{
	public static GameObject Instantiate(GameObject prefab)
	{    
        GameObject instance = (GameObject)GameObject.Instantiate(prefab);
        MaterialTexture tex = instance.GetComponent<MaterialTexture>();
        if (tex != null)
           tex.ApplyMaterialChanges();

        TraverseHierarchy(instance.transform);
		
        return instance;
	}
	
	public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
	{
        // Placement comes after the materials are applied.
        GameObject go = Instantiate(prefab);
        
        go.transform.position = position;
        go.transform.rotation = rotation;
        
        return go;
	}
    
    private static void TraverseHierarchy(Transform root)
    {
        // Iterating a Transform visits its direct children only; the recursion covers deeper
        // levels.
        foreach (Transform tf in root)
        {
            MaterialTexture tex = tf.GetComponent<MaterialTexture>();
            if (tex != null)
               tex.ApplyMaterialChanges();

            TraverseHierarchy(tf);
        }
    }
}
