using UnityEngine;

/// <summary>
/// This class is attached to a dumb 3D text gameobject that are all over the place. Just makes these text instances easier to set up and maintain
/// </summary>
public class FishText : MonoBehaviour
{
	public FishTextType type; 						// data stored in a readonly inspector variable
	public TextMesh text;							// the component that is going to be changed
	
	/// <summary>
	/// Text is set again each time the object is enabled, so the boost tip is picked again on every
	/// showing.
	/// </summary>
	private void OnEnable()
	{
		switch(type)
		{
			case FishTextType.MainMenu:
				text.text = Helper.BreakForTextMesh(Copy.Text("Login with Facebook to play the weekly tournament & more!"), 20);
			break;
		case FishTextType.Powerup:
			// Random.Range with ints excludes the upper bound, so this gives 0, 1 or 2 and every
			// case is covered.
			switch(Random.Range(0,3))
			{
					case 0:
				text.text = Copy.Text("Add boost\nto boost your\nscore!");
					break;
				case 1:
				text.text = Copy.Text("Boosts are\ngreat to get a\nbetter score.");
					break;	
				case 2:
				text.text = Copy.Text("Why not select a\nboost to get\nstarted?");
					break;
				}
			break;
		}
	}
			
}
