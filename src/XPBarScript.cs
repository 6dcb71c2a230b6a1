/*
 * Animates the level and XP percent readouts toward Main's current values each frame. It writes
 * whole numbers to the texts and percent / 100 to the fill material's _CutoffX.
 */
using UnityEngine;
using System.Collections.Generic;

public class XPBarScript : MonoBehaviour {

	public TextMesh levelText;
	public TextMesh levelShadow;
	public List<TextMesh> LST_Percent;
	public Renderer fillRender;
	
	/// <summary>
	/// Starting at -1 makes the first Update differ from any real value, so the display counts up
	/// from about zero when first shown.
	/// </summary>
	float target_level = -1;
	float target_percent = -1;

	void OnEnable()
	{
		// On enable the fill jumps to the current percent, e.g. 40 gives 0.4.
		if(fillRender != null)
			fillRender.material.SetFloat("_CutoffX", Main.Instance.xpPercent/100.0f);
	}
	
	void Update()
	{
		if(target_level != Main.Instance.currentLevel)
		{
			// Counts 250 per second; at 60 fps each frame moves about 4, and the texts show whole numbers.
			target_level = Vector3.MoveTowards(new Vector3(target_level, 0.0f, 0.0f), new Vector3(Main.Instance.currentLevel, 0.0f, 0.0f), Time.deltaTime*250.0f).x;
			
			string _value = ((int)target_level).ToString();
			
			levelText.text = _value;
			levelShadow.text = _value;
		}
		
		if(target_percent != Main.Instance.xpPercent)
		{
			target_percent = Vector3.MoveTowards(new Vector3(target_percent, 0.0f, 0.0f), new Vector3(Main.Instance.xpPercent, 0.0f, 0.0f), Time.deltaTime*250.0f).x;
			
			foreach(TextMesh mesh in LST_Percent)
				mesh.text = (int)target_percent + "%";
			
			if(fillRender != null)
				fillRender.material.SetFloat("_CutoffX", target_percent/100.0f);
		}
	}
}
