/*
 * Shows a popup label at a clamped position. The artwork and width are picked by label type, the
 * combo count is shown for most types, and the animation plays. When the clip ends, the label is
 * moved out of view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LabelScript : MonoBehaviour
{
    private MaterialTexture matTex;
    public bool isVisible;

    private TextMesh L_Text;

    private MaterialTexture MT_Label;

	void Awake()
	{
        MT_Label = GetComponentInChildren<MaterialTexture>();
		L_Text = GetComponentInChildren<TextMesh>();
	}
	
	/// <summary>
	/// Awake must have run first, since it finds MT_Label and L_Text among the children.
	/// </summary>
	public void Go(LabelType lbl, Vector3 position, bool huge)
	{
		// Only x is changed per type below, so y and z keep their current scale. A type not listed
		// keeps the old material and width.
		Vector3 scaleTemp = new Vector3(MT_Label.transform.localScale.x, MT_Label.transform.localScale.y, MT_Label.transform.localScale.z);
		
		switch(lbl)
		{
			case LabelType.Awesome:
				
                MT_Label.ApplyMaterialChanges("label_awesome");
				scaleTemp.x = 21f;
				break;
			case LabelType.Combo:
                MT_Label.ApplyMaterialChanges("label_combo");
				scaleTemp.x = 15f;
				break;
			case LabelType.Good:
                MT_Label.ApplyMaterialChanges("label_good");
				scaleTemp.x = 13f;
				break;
			case LabelType.Great:
                MT_Label.ApplyMaterialChanges("label_great");
                scaleTemp.x = 13f;
				break;
			case LabelType.MegaPop:
                MT_Label.ApplyMaterialChanges("label_megapop");
                scaleTemp.x = 21f;
				break;
            case LabelType.Saved:
                MT_Label.ApplyMaterialChanges("label_saved");
                scaleTemp.x = 14f;
                break;
		}
		
        MT_Label.transform.localScale = scaleTemp;
		
		// Positions past ±10 on x are pulled to the edge, e.g. (-14, 2, 0) becomes (-10, 2, 0).
		if (position.x < -10f || position.x > 10f)
			transform.position = new Vector3(position.x < 0f ? -10 : 10, position.y, position.z);
		else
			transform.position = position;
		
		// MegaPop and Saved show their artwork alone, with no combo text.
		if (lbl != LabelType.MegaPop && lbl != LabelType.Saved)
		    L_Text.text = "Combo x" + Main.Instance.combo;
		else
			L_Text.text = string.Empty;
		
        animation.Play();

        StartCoroutine(HideWhenDone(huge));
	}
	
	private IEnumerator HideWhenDone(bool huge)
	{
		if(huge && !Main.Instance.isAndroid())
		{
			Main.Instance.SetActive(Main.Instance.group_GetReady, true);
			// This call sits inside the huge branch, so the ternary always passes 4f here.
			Main.Instance.group_GetReady.GetComponent<GetReadyScript>().Burst(huge ? 4f : 1.5f);
		}
		
        // The object stays active and is parked at x = 500, far outside the ±10 range used for
        // shown labels.
        yield return new WaitForSeconds(animation.clip.length);
        transform.position = new Vector3(500f, 0f, 0f);
	}
}
