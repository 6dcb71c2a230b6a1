using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Sets a quad's UVs to one named frame of a texture atlas described by a JSON file named after the
/// texture.
/// </summary>
public class MaterialTexture : MonoBehaviour
{
    public string assetName;
    Vector2 dimensions;

    public void ApplyMaterialChanges()
    {
        assetName = assetName.ToLower();

        Vector4 textureCoord = Vector4.one;

        if (Main.Instance != null)
        {
            #region Optimising
            // The first lookup caches every frame of the atlas in Main so later objects skip
            // parsing the JSON.
            if (Main.Instance.GetDictionaryOfTextureCoords.ContainsKey(assetName))
            {
                textureCoord = Main.Instance.GetDictionaryOfTextureCoords[assetName];
            }
            else
            {
                // Get the text file behind the texture we are in, generally this should be local
                string myText = FileStorage.GetText(FileLocation.Bundle, renderer.sharedMaterial.mainTexture.name, "Atlases");
                // Convert this to JSON we hope...
                Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(myText);
                Dictionary<string, object> frames = (Dictionary<string, object>)dict["frames"];

                // Enumerate through all of the assets, as these are loaded in ready for calling later
                foreach (KeyValuePair<string, object> pair in frames)
                {
                    // Making an assumption that this is per sub image/descriptor
                    string name = pair.Key;
                    Dictionary<string, object> values = (Dictionary<string, object>)pair.Value;
                    Dictionary<string, object> frameValues = (Dictionary<string, object>)values["frame"];

                    Vector4 frame = new Vector4(Convert.ToInt32(frameValues["x"]), 
                                                Convert.ToInt32(frameValues["y"]),
                                                Convert.ToInt32(frameValues["w"]), 
                                                Convert.ToInt32(frameValues["h"]));

                    // Frame keys carry a file extension; the cache key drops it so it matches
                    // assetName.
                    string shortName = name.Substring(0, name.LastIndexOf('.'));
                    Main.Instance.AddTextureCoord(shortName, frame);
                    if (shortName == assetName)
                    {
                        textureCoord = frame;
                    }
                }                
            }
            #endregion
        }
        else
        {
            #region Not optimising
            // Get the text file behind the texture we are in, generally this should be local
            string myText = FileStorage.GetText(FileLocation.Bundle, renderer.sharedMaterial.mainTexture.name, "Atlases");
            // Convert this to JSON we hope...
            Dictionary<string, object> dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(myText);
            Dictionary<string, object> frames = (Dictionary<string, object>)dict["frames"];

            // A missing frame is only logged; the next line still throws on the missing key.
            if (!frames.ContainsKey(assetName + ".png"))
            {
                Debug.LogError("ERROR: GameObject '" + gameObject.name + "' using asset '" + assetName + "' not found in atlas '" + renderer.sharedMaterial.mainTexture.name + "'");
            }
            Dictionary<string, object> values = (Dictionary<string, object>)frames[assetName + ".png"];

            Dictionary<string, object> frameValues = (Dictionary<string, object>)values["frame"];

            textureCoord = new Vector4(Convert.ToInt32(frameValues["x"]), 
                                       Convert.ToInt32(frameValues["y"]), 
                                       Convert.ToInt32(frameValues["w"]), 
                                       Convert.ToInt32(frameValues["h"]));
            #endregion
        }

        dimensions = new Vector2(renderer.sharedMaterial.mainTexture.width, renderer.sharedMaterial.mainTexture.height);

        #region Mesh Creation
        Mesh quad;
        if (Main.Instance != null)
        {
            quad = Main.Instance.GetQuad();
        }
        else
        {
            quad = CreateQuad();
            quad.name = "Procedural Quad Mesh";
            FileStorage.Save("quad", false, quad);
        }

        // Atlas y runs down from the top while UV v runs up, so v is flipped and the height is
        // negative; e.g. y 0, height 64 on a 256 texture gives v from 1 to 0.75.
        Vector2 pos = new Vector2(textureCoord.x / dimensions.x, 1 - textureCoord.y / dimensions.y);
        Vector2 size = new Vector2(textureCoord.z / dimensions.x, -(textureCoord.w / dimensions.y));
        Vector2 offset = pos;

        // Apply the modified mesh
        Mesh newmesh = Instantiate(quad) as Mesh;
        Vector2[] okayUV = new Vector2[newmesh.uv.Length];
        // Corner order must match the vertex order built in CreateQuad.
        okayUV[0] = offset + new Vector2(size.x * 0, size.y * 1);
        okayUV[1] = offset + new Vector2(size.x * 0, size.y * 0);
        okayUV[2] = offset + new Vector2(size.x * 1, size.y * 1);
        okayUV[3] = offset + new Vector2(size.x * 1, size.y * 0);

        newmesh.uv = okayUV;

        MeshFilter filter = GetComponent<MeshFilter>();
        filter.mesh = newmesh;

        #endregion
    }
    /// <summary>
    /// Legacy version of the function, left in to maintain compatibility
    /// </summary>
    /// <param name="assetName"></param>
    public void ApplyMaterialChanges(string assetName)
    {
        this.assetName = assetName;
        ApplyMaterialChanges();
    }

    Mesh CreateQuad()
    {
        Mesh mesh = new Mesh();

        // we need to create our vertices for the shape of the 3d shape
        Vector3[] vertices = new Vector3[] { new Vector3(0.5f, 0, 0.5f), new Vector3(0.5f, 0, -0.5f), new Vector3(-0.5f, 0, 0.5f), new Vector3(-0.5f, 0, -0.5f) };
        // uv's for the mesh
        Vector2[] uv = new Vector2[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 0), new Vector2(1, 1) };
        // triangles for the mesh
        int[] triangles = new int[] { 0, 1, 2, 2, 1, 3 };

        // apply all the settings to the mesh itself
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;

        return mesh;
    }
}
