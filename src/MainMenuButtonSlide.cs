/*
 * Slides a column of menu buttons out from this object and back again. Do chooses which buttons
 * take part and computes a stacked target for each. SetShown reruns that layout and starts a
 * transition. Update then moves each eligible button toward its target, or toward a point just
 * below this object, until all have arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuButtonSlide : MonoBehaviour
{
	public List<GameObject> buttons;

	private List<GameObject> eligible;

	private List<Vector3> targets;

	private Vector3 origin;

	private bool isShown;

	private bool transition;

	private float initialHeight;

	private float spacing = 1.2f;

	private void Start()
	{
		this.Do();
	}

	private void Do()
	{
		this.eligible = new List<GameObject>();
		foreach (GameObject button in this.buttons)
		{
			this.eligible.Add(button);
		}
		// Email and SMS buttons are dropped when the device can't send those, and the Awards
		// button is always dropped.
		for (int i = 0; i < this.buttons.Count; i++)
		{
			string buttonName = this.buttons[i].name;
			if (buttonName != null)
			{
				if (buttonName == "BTN_Email")
				{
					if (!ETCManager.Instance.IsEmailAvailable())
					{
						this.eligible.Remove(this.buttons[i]);
					}
				}
				else if (buttonName == "BTN_SMS")
				{
					if (!ETCManager.Instance.IsSMSAvailable())
					{
						this.eligible.Remove(this.buttons[i]);
					}
				}
				else if (buttonName == "BTN_Awards")
				{
					this.eligible.Remove(this.buttons[i]);
				}
			}
		}
		this.targets = new List<Vector3>();
		this.origin = base.transform.position + Vector3.down;
		float height = base.renderer.bounds.size.z;
		this.initialHeight = height;
		// Layout starts at this object's far edge along world forward (z).
		Vector3 position = base.transform.position + Vector3.forward * (height / 2f);
		for (int j = 0; j < this.eligible.Count; j++)
		{
			float halfSize = this.eligible[j].renderer.bounds.size.z / 2f;
			// The first step uses this object's half height instead of the button's own.
			if (j == 0)
			{
				halfSize = base.renderer.bounds.size.z / 2f;
			}
			// Worked example: with this object 10 tall and buttons 4 tall, the first target is 5 +
			// 1.2 + 5 = 11.2 past the centre. The cursor then moves to 13.2, and the second target
			// lands at 13.2 + 1.2 + 2 = 16.4.
			position += Vector3.forward * (this.spacing + halfSize);
			this.targets.Add(position);
			position += Vector3.forward * (this.eligible[j].renderer.bounds.size.z / 2f);
			// Each later button is placed one unit lower in y than the one before it.
			position.y = position.y - 1f;
		}
	}

	public void SetShown(bool show)
	{
		if (show)
		{
			SwrveComponent.Instance.SDK.NamedEvent("ui.settings", null);
		}
		// Layout is recomputed on every call, so changes in which buttons are available are picked
		// up.
		this.Do();
		this.isShown = show;
		this.transition = true;
	}

	private void Update()
	{
		if (this.transition)
		{
			int arrived = 0;
			for (int i = 0; i < this.eligible.Count; i++)
			{
				Vector3 target = (this.isShown ? this.targets[i] : this.origin);
				if (Vector3.Distance(this.eligible[i].transform.position, target) <= 0.2f)
				{
					arrived++;
				}
				else
				{
					// Buttons move at 160 units per second. Local x is then forced to 0 so they
					// stay lined up with the parent.
					this.eligible[i].transform.position = Vector3.MoveTowards(this.eligible[i].transform.position, target, Time.deltaTime * 160f);
					this.eligible[i].transform.localPosition = new Vector3(0f, this.eligible[i].transform.localPosition.y, this.eligible[i].transform.localPosition.z);
				}
			}
			// The transition ends only once every eligible button is within 0.2 units of its
			// target.
			if (arrived == this.eligible.Count)
			{
				this.transition = false;
			}
		}
	}
}
