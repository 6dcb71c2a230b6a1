/*
 * Sizes a three-part button to fit its contents: it sums the content widths, stretches the middle
 * piece to that width, puts the end caps at its edges and centers the content container on the
 * middle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SizeButton : MonoBehaviour {

	public List <GameObject> LST_Contents;

	public GameObject GO_Left;
	public GameObject GO_Right;
	public GameObject GO_Middle;

	public GameObject GO_ContentContainer;


	// Use this for initialization
	void Awake () {
		Do();
	}
	
	
	public void Do (){
		float separationContents= 0;
		// A TextMesh item adds its rendered world-space width; any other item adds its local x
		// scale.
		foreach (GameObject go in LST_Contents) {
			TextMesh tm=go.GetComponent <TextMesh>();
			if (tm!=null)
				separationContents+=tm.renderer.bounds.size.x;
			else
				separationContents+=go.transform.localScale.x ;

		}

		// Each cap overlaps the middle by a fifteenth of the left cap's x scale, so a scale of 3
		// gives 0.2.
		float xpadding = GO_Left.transform.localScale.x/15;
		GO_Middle.transform.localScale= new Vector3(separationContents,GO_Middle.transform.localScale.y,GO_Middle.transform.localScale.z);
		GO_Left.transform.position = new Vector3(GO_Middle.transform.position.x-separationContents/2-GO_Left.transform.localScale.x/2+xpadding,GO_Left.transform.position.y,GO_Left.transform.position.z);
		GO_Right.transform.position = new Vector3(GO_Middle.transform.position.x+separationContents/2+GO_Right.transform.localScale.x/2-xpadding,GO_Right.transform.position.y,GO_Right.transform.position.z);

		if (GO_ContentContainer!=null)
			GO_ContentContainer.transform.position=GO_Middle.transform.position;
	}
}
