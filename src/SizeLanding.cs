using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// For now this is used to size the main menu background to some
/// editing package background texture. More stuff will be added
/// to it depending on what needs to be changed between resolutions.
/// </summary>
public class SizeLanding : MonoBehaviour
{	
	public enum SizeTechnique
	{
		Stretch, 	//stretches the image to fit in the camera - makes no differece to scaling
		Letterbox,  //scales the image disregarding resolution
		Crop		//crops the image disregarding resolution
	}
	
	public SizeTechnique sizeTech = SizeTechnique.Stretch;
	public Camera sizeCamera;
	public Texture defaultTex;
	public List<Texture> specificTex;
	
	/// <summary>
	/// Picks the texture matching the screen resolution and sizes the camera and this object to it.
	/// </summary>
	void Awake(){
		Texture tex = defaultTex;
		foreach(Texture t in specificTex){
			float screenWidth = Screen.width;
			float screenHeight = Screen.height;
			// A 1536x2048 screen is matched against textures at half size, 768x1024.
			if(screenWidth == 1536 && Screen.height == 2048)
			{
				screenWidth/=2;
				screenHeight/=2;
			}
			
			if(t.height == screenHeight && t.width == screenWidth){
				tex = t;
				break;
			}
		}
		
		// Half the height in float, so an odd height keeps its half unit, e.g. 1023 gives 511.5.
		sizeCamera.orthographicSize=tex.height/2f;
		switch (sizeTech) {
		case SizeTechnique.Stretch:
			float height=sizeCamera.orthographicSize*2;
			// Stretch fills the camera view whatever the texture's aspect; Crop and Letterbox both
			// use the texture's own pixel size.
			transform.localScale = new Vector3(height*sizeCamera.aspect, height,1);
			break;
		case SizeTechnique.Crop:
			transform.localScale = new Vector3(tex.width, tex.height, 1);
			
			break;
		case SizeTechnique.Letterbox:
			transform.localScale = new Vector3(tex.width, tex.height,1);
			
			break;
		default:
			break;
		}	
		
		renderer.material.mainTexture = tex;
	}
}
