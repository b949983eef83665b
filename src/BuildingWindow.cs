/*
 * Fills an info panel for a selected building with a title, description, icon and optional
 * pause/play button. SetupForBuilding first picks the button sprite from the building's active
 * flag. A switch on type then writes fixed texts, and many cases append a live figure read from
 * the Statistics reference. Icons are chosen by fixed index, so the icons array needs at least 18
 * sprites in the order the cases use. Types with no case, such as snow path, gatherer and heat
 * house, leave the previous text, icon and button visibility in place.
 */
using UnityEngine;

public class BuildingWindow : MonoBehaviour
{

	public TextMesh title;
	public TextMesh description;


	public UIButton pause;
	public SpriteRenderer buttonrenderer; 

	public Sprite pauseSprite;
	public Sprite playSprite;

	public Statistics stats;

	public SpriteRenderer icon;
	public Sprite[] icons;

	public void SetupForBuilding (Building b)
	{
		// This is set before the switch, so it happens even for unhandled types. Some cases then
		// hide the button entirely.
		if (b.active) {
			SetButtonPause ();
		} else {
			SetButtonPlay ();
		}
		switch (b.type) {

		// The graveyard, village house and path hide the pause button, so these buildings can't be
		// paused from this window.
		case Building.Type.resourcedepot:
			title.text = "Graveyard";
			description.text = "church, graveyard and resource depot\nprovides space for 64 units of each material";
			pause.gameObject.SetActive (false);
			DisableAmounts ();
			icon.sprite = icons [0];
			break;

		case Building.Type.premadehouse:
			title.text = "Village house";
			description.text = "a wooden house\nconsists of more building materials\nthan essentially needed";
			pause.gameObject.SetActive (false);
			DisableAmounts ();
			icon.sprite = icons [1];
			break;

		case Building.Type.path:
			title.text = "Wooden path";
			description.text = "a persistent path";
			pause.gameObject.SetActive (false);
			DisableAmounts ();
			icon.sprite = icons [2];

			break;

		case Building.Type.tent:
			title.text = "Camp";
			// The count is baked into the text when the window is set up. It won't change until
			// SetupForBuilding is called again.
			description.text = "a temporary camp" +
				"\nprovides a warm shelter for 7 people on average" +
				"\nburns 3 logs per day per temperature decrement" +
				"\n" + stats.tents + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [3];
			break;


		case Building.Type.woodhouse:
			title.text = "Wooden shelter";
			description.text = "a persistent wooden house" +
				"\nprovides a warm shelter for 5 people on average" +
				"\nburns 2 logs per day per temperature decrement" +
				"\n" + stats.woodenhouses + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [4];
			break;	

		case Building.Type.stonehouse:
			title.text = "Stone house";
			description.text = "a solid house built from stone" +
				"\nprovides a warm shelter for 3 people on average" +
				"\nburns 1 log per day per temperature decrement" +
				"\n" + stats.stonehouses + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [5];
			break;	

		// The depot shows the total storage capacity from stats rather than a count of depots.
		case Building.Type.depot:
			title.text = "Depot";
			description.text = "a wooden box to put something in." +
				"\nprovides space for 16 units of each material" +
				"\n" + stats.capacity + " total capacity available";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [6];
			break;

		case Building.Type.trapper:
			title.text = "Trapper";
			description.text = "a hut for a trapper" +
				"\ngathers meat in the wilderness" +
				"\n" + stats.trappers + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [7];
			break;

		case Building.Type.lumberjack:
			title.text = "Lumberjack";
			description.text = "a lumberjack gathers wood in the woods" +
				"\n" + stats.lumberjacks + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [8];
			break;

		case Building.Type.snowcollector:
			title.text = "Snow collector";
			description.text = "a snow collector is used to gather" +
				"\nclean snow for consumption" +
				"\n" + stats.snowcollectors + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [9];
			break;

		case Building.Type.greenhouse:
			title.text = "Greenhouse";
			description.text = "a greenhouse produces a large quantity of nutrients" +
				"\n" + stats.greenhouses + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [10];
			break;
		case Building.Type.woodcutter:
			title.text = "Woodcutter";
			description.text = "cuts down wood to logs that fit into ovens" +
				"\nthe woodcutter is not a lumberjack" +
				"\n" + stats.woodcutters + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [11];
			break;

		case Building.Type.sawmill:
			title.text = "Sawmill";
			description.text = "cuts down wood to planks used" +
				"\nas material for most buildings" +
				"\n" + stats.sawmills + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [12];
			break;

		case Building.Type.boiler:
			title.text = "Boiler";
			description.text = "melts snow and cooks water for consumption" +
				"\n" + stats.boilers + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [13];
			break;

		case Building.Type.cookinghouse:
			title.text = "Kitchen";
			description.text = "this largescale kitchen prepares meals" +
				"\nconsuming nutrients, water and logs" +
				"\n" + stats.cookinghouses + " of these are currently active";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [14];
			break;

		// The doctor and medical center hide the button and show no live figure.
		case Building.Type.doctor:
			title.text = "Doctor";
			description.text = "takes care of small illnesses and injuries";
			pause.gameObject.SetActive (false);
			DisableAmounts ();
			icon.sprite = icons [15];
			break;

		case Building.Type.medicalcenter:
			title.text = "Medical center";
			description.text = "takes care of heavy diseases and traumatic injuries";
			pause.gameObject.SetActive (false);
			DisableAmounts ();
			icon.sprite = icons [16];
			break;

		// The boatsmaker keeps the pause button but appends no count.
		case Building.Type.boatsmaker:
			title.text = "Boatsmaker";
			description.text = "Sends out a boat to search" + 
			"\nfor other survivors and resources";
			pause.gameObject.SetActive (true);
			DisableAmounts ();
			icon.sprite = icons [17];
			break;

		}
	}

	/// <summary>
	/// The body is empty, so the call in every case has no effect.
	/// </summary>
	void DisableAmounts ()
	{
	}

	/// <summary>
	/// This only changes the sprite shown on the button and leaves every building's active flag
	/// untouched.
	/// </summary>
	public void SetButtonPlay ()
	{
		buttonrenderer.sprite = playSprite;
	}

	public void SetButtonPause ()
	{
		buttonrenderer.sprite = pauseSprite;
	}
}
