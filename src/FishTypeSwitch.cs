/*
 * Sets the fish's mouth material and tears for a FishType. Happy hides the tears, sad and normal
 * show them, NoFish deactivates the whole fish, and any other value changes nothing.
 */
using UnityEngine;

public class FishTypeSwitch : MonoBehaviour {

	public MaterialTexture MT_mouth;
	public GameObject GO_tears;

	public void Switch(FishType type)
	{
		switch (type) {
		case FishType.HappyFish:
			MT_mouth.ApplyMaterialChanges("fatfishmouth_smile");
			GO_tears.SetActive(false);
			break;
		case FishType.SadFish:
			MT_mouth.ApplyMaterialChanges("fatfishmouth_worried");
			GO_tears.SetActive(true);
			break;
		case FishType.NormalFish:
			MT_mouth.ApplyMaterialChanges("fatfishmouth_normal");
			GO_tears.SetActive(true);
			break;
        case FishType.NoFish:
            gameObject.SetActive(false);
            break;
        default:
            break;
		}
	}
}
