using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Builds a Mesh from the text of a Wavefront OBJ file: positions (v), texture coordinates (vt),
/// normals (vn) and faces (f), each polygon split into a triangle fan. A vertex is made for every
/// distinct v/vt/vn triple the faces use.
/// </summary>
public class ObjImporter {
	
	public Mesh ImportFile(string objText) {
		List<Vector3> positions = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<Vector3> normals = new List<Vector3>();
		
		List<Vector3> meshVertices = new List<Vector3>();
		List<Vector2> meshUVs = new List<Vector2>();
		List<Vector3> meshNormals = new List<Vector3>();
		List<int> triangles = new List<int>();
		Dictionary<string, int> corners = new Dictionary<string, int>();
		
		string[] lines = objText.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string line in lines) {
			string[] parts = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) {
				continue;
			}
			switch (parts[0]) {
			case "v":
				positions.Add(new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3])));
				break;
			case "vt":
				uvs.Add(new Vector2(Number(parts[1]), Number(parts[2])));
				break;
			case "vn":
				normals.Add(new Vector3(Number(parts[1]), Number(parts[2]), Number(parts[3])));
				break;
			case "f":
				int[] face = new int[parts.Length - 1];
				for (int i = 1; i < parts.Length; i++) {
					if (!corners.TryGetValue(parts[i], out face[i - 1])) {
						string[] indices = parts[i].Split('/');
						meshVertices.Add(positions[Index(indices[0], positions.Count)]);
						meshUVs.Add(indices.Length > 1 && indices[1].Length > 0 ? uvs[Index(indices[1], uvs.Count)] : Vector2.zero);
						meshNormals.Add(indices.Length > 2 && indices[2].Length > 0 ? normals[Index(indices[2], normals.Count)] : Vector3.zero);
						face[i - 1] = meshVertices.Count - 1;
						corners.Add(parts[i], face[i - 1]);
					}
				}
				for (int i = 1; i < face.Length - 1; i++) {
					triangles.Add(face[0]);
					triangles.Add(face[i]);
					triangles.Add(face[i + 1]);
				}
				break;
			}
		}
		
		Mesh mesh = new Mesh();
		mesh.vertices = meshVertices.ToArray();
		mesh.uv = meshUVs.ToArray();
		mesh.normals = meshNormals.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
	
	private static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// OBJ indices count from 1; negative ones count back from the last element read.
	/// </summary>
	private static int Index(string text, int count) {
		int index = int.Parse(text, CultureInfo.InvariantCulture);
		return index < 0 ? count + index : index - 1;
	}
}
