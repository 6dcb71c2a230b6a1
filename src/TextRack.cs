using UnityEngine;
using System;

/// <summary>
/// Increments/decrements a 3D text object value by a sped depending on user arguments
/// Used for all point values in the game and when videos are completed.
/// </summary>
public class TextRack : MonoBehaviour
{	
	bool incrementing;                                 //determines whether the number is increasing or decreasing when updated
	bool hasTarget = false;                            //if the object can be updated
	TextMesh textMesh;								  // the text gameobject to update
	string prefix;                                    // the text before the number
	string suffix;                                    // the text after the number
	float current;                                    //actual value
	float target;                                     //target value
	float step;                                       // increment amount to the text gameobject
	float award;                                      // end value
	
    /// <summary>
    /// Gets the text component.
    /// </summary>
	void Awake()
	{
		textMesh = GetComponent<TextMesh>();
	}
	
    /// <summary>
    /// Updates the text gameobject if there is a target.
    /// </summary>
	void Update()
	{
		if(!hasTarget)
		{
			return;
		}
		// step is in units per second, so the count takes the given duration whatever the frame
		// rate, and it snaps to the target when it overshoots.
		current += step * Time.deltaTime;
		if(incrementing)
		{
			if(current >= target)
			{
				current = target;
				hasTarget = false;
			}
		}
		else
		{
			if(current <= target)
			{
				current = target;
				hasTarget = false;
			}
		}
		Set(current);
	}
	
	public void Stop(float amount)
	{
		hasTarget = false;
		Set(amount);
	}
	
	private void Set(float amount)
	{
		// "N0" rounds and adds group separators, e.g. 12345.6 becomes "12,346".
		textMesh.text = prefix + amount.ToString("N0") + suffix;
	}
	
    /// <summary>
    /// Sets a new target and crops the pre and suffix of the text.
    /// </summary>
	public void SetTarget(float target, float duration, string prefix = null, string suffix = null)
	{
		this.target = target;
		this.prefix = prefix;
		this.suffix = suffix;
		
		int wordAIndex = 0;
		int wordBIndex = textMesh.text.Length;
		if(!Char.IsNumber(textMesh.text[0]))
		{
			foreach(char letter in textMesh.text)
			{
				if(Char.IsNumber(letter))
					break;
				wordAIndex++;
			}
			if(String.IsNullOrEmpty(prefix))
			{
				// An explicit prefix or suffix replaces the text found in the label, but the
				// number is still read from between the found edges.
				this.prefix = textMesh.text.Substring(0, wordAIndex);
			}
		}
		if(!Char.IsNumber(textMesh.text[textMesh.text.Length-1]))
		{
			for(int i = textMesh.text.Length-1; i > -1; --i)
			{
				if(Char.IsNumber(textMesh.text[i]))
				{
					wordBIndex = i + 1;
					break;
				}
			}
			if(String.IsNullOrEmpty(suffix))
			{
				this.suffix = textMesh.text.Substring(wordBIndex, textMesh.text.Length - wordBIndex);
			}
		}
		current = Convert.ToSingle(textMesh.text.Substring(wordAIndex, wordBIndex-wordAIndex));
		// duration 0 makes the step infinite, and the count finishes on the next frame; a target
		// equal to the value shown needs no step.
		step = target == current ? 0 : (target - current)/duration;
		if(target > current)
		{
			incrementing = true;
		}
		else
		{
			incrementing = false;
		}
		hasTarget = true;
	}
}
