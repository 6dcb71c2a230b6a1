/*
 * Slides this object along local x in proportion to XP percent at 30 units per second. For
 * example, start x 1, scale x 2 and 50 percent give a target of 1 + 0.02 × 50 = 2.
 */
using UnityEngine;

public class XPBarSlideScript : MonoBehaviour {

	Transform cachedTrans;
	float initialX;
	float width;

	void Awake()
	{
		cachedTrans = transform;
		initialX = cachedTrans.localPosition.x;
		width = cachedTrans.localScale.x;
	}

	void Update()
	{
		float _target = initialX + (width / 100.0f) * Main.Instance.xpPercent;
		if(cachedTrans.localPosition.x != _target)
		{
			cachedTrans.localPosition = Vector3.MoveTowards(cachedTrans.localPosition, new Vector3(_target, cachedTrans.localPosition.y, cachedTrans.localPosition.z), Time.deltaTime*30.0f);
		}
	}
}
