using UnityEngine;

public class UIButton : MonoBehaviour {
	public enum Action {
		digsnowpath,
		buildpath,
		builddepot,
		buildtent,
		buildwoodenhouse,
		buildstonehouse,
		buildtrapper,
		buildsnowcollector,
		buildlumberjack,
		buildgreenhouse,
		buildboiler,
		buildcookinghouse,
		buildsawmill,
		buildwoodcutter,
		builddoctor,
		buildmedicalcenter,
		buildBoatsmaker,
		advanceonehour,
		advanceday,
		advanceweek,
		housingbuildcategory,
		gatheringbuildcategory,
		workingbuildcategory,
		servicebuildcategory,
		pauseselected,
		recruitselected,
		closelargewindow,
		closeGameOverScreen,
		quickrecruit,
		quickdeconstruct,
		openResourceWindow,
		closeResourceWindow
	}

	public Action action;
	private Vector3 normalScale;

	void Start() {
		normalScale = transform.localScale;
	}

	/// <summary>
	/// WorldCursor calls this after the button's Update, so a hovered button stays enlarged until
	/// the frame after the cursor leaves.
	/// </summary>
	void Update() {
		transform.localScale = normalScale;
	}

	public void enhance() {
		transform.localScale = normalScale*1.1f;
	}
}
