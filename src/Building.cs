/*
 * Holds a placeable building's type, material costs, workforce, turn counts and discovery level,
 * and drives how it looks. Start sets default active and recruitable flags by type. SetBuilding,
 * SetBuilt, SetDeconstructing and SetBlueprint switch which child objects are visible, and most of
 * them kick a damped spring. Update steps that spring every frame and turns it into a
 * squash-and-stretch scale on the visible children. Other helpers swap materials or switch off
 * effects, shadows, ground and colliders across all children.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class Building : MonoBehaviour
{


	public enum Type
	{
		premadehouse,
		snowpath,
		path, //	made of wood
		tent,
		woodhouse, //	keeps you warm; made of wood
		stonehouse, //  keeps you warm; made of stone
		gatherer,
		trapper,
		lumberjack,
		greenhouse, // supplies some nutrients
		snowcollector,
		woodcutter, // cuts logs from wood
		sawmill,  // cuts planks from wood
		cookinghouse, // cooks meals
		heathouse,
		boiler, // cooks water
		doctor, // small disease healer
		medicalcenter, // heavy disease healer
		resourcedepot, // graveyard
		depot,	// collects resources
		boatsmaker, // searches for survivors and resources
	}

	public int width;
	public int height;
	public GameObject buildingcollider;
	public GameObject ground;
	public GameObject structure;
	public GameObject build;
	public GameObject customBlueprint;
	public GameObject selectionOutline;

	public Type type;

	public int textileCost;
	public int woodCost;
	public int stoneCost;
	public int glassCost;
	public int toolsCost;
	public int requiredWorkforce;
	public int BuildProcessRequiredWorkforce;

	public int realisticTextile;
	public int realisticWood;
	public int realisticStone;
	public int realisticGlass;
	public int realisticTools;
	public int realisticWorkforce;
	public int realisticProcessWorkforce;				

	[HideInInspector] public bool recruitable;

	public int turnsToBuild;
	public int turnsToDeconstruct;

	[HideInInspector] public int processprogress;

	public enum DiscoveryProgress
	{
		undiscovered,
		discoveredweakly,
		discoveredstrongly
	}

	[HideInInspector]
	public DiscoveryProgress discovery = DiscoveryProgress.discoveredstrongly;

	public bool active;

	/// <summary>
	/// The spring rests at 1, where Update gives a scale of exactly 1 on every axis. springvelocity
	/// is its rate of change.
	/// </summary>
	float spring = 1;
	float springvelocity;

	[HideInInspector]
	public bool autoInstantiation;

	void Start ()
	{
		if (selectionOutline != null) {
			selectionOutline.SetActive (false);
		}

		// Buildings flagged for auto instantiation skip all of this default setup, including the
		// weaker discovery level for snow paths.
		if (autoInstantiation) {
			return;
		}

		// pre-instantiated houses
		if (type == Type.premadehouse) {
			active = true;
			recruitable = true;
			SetBuilt ();
			// SetBuilt leaves velocity at 1, so zeroing it here makes premade houses start at rest
			// instead of wobbling.
			spring = 1;
			springvelocity = 0;
		} else if (type == Type.resourcedepot) {
			recruitable = false;
			active = true;
		} else {
			recruitable = false;
			active = false;
		}

		// prefix the path with path discovery
		if (type == Type.snowpath) {
			discovery = DiscoveryProgress.discoveredweakly;
		}
	}

	void Update ()
	{
		// The spring pulls toward 1 and its velocity is damped each frame. For example, at spring
		// 0 with velocity 1, the velocity becomes (1 + 1) * 0.92 = 1.84 and spring rises.
		springvelocity += 1 - spring;    // unforced acceleration
		springvelocity *= 0.92f;                               // damping
		spring += springvelocity * 8 * Time.deltaTime;                                  // motion

		// At spring 0 the scale is (1.2, 1.2, 0.8) and at spring 1 it is (1, 1, 1). Overshooting
		// past 1 stretches the other way.
		float wobbleHoriz = 0.8f + spring * 0.2f;
		float wobbleVert = 1.2f - spring * 0.2f;

		if (build != null)
			build.transform.localScale = new Vector3 (wobbleVert, wobbleVert, wobbleHoriz);
		if (structure != null)
			structure.transform.localScale = new Vector3 (wobbleVert, wobbleVert, wobbleHoriz);
	}

	public void setMaterial (Material m)
	{
		foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>()) {
			r.material = m;
		}
	}

	public void DeactivateEffects ()
	{
		foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) {
			p.gameObject.SetActive (false);
		}
	}

	public void DisableShadow ()
	{
		foreach (MeshRenderer m in GetComponentsInChildren<MeshRenderer>()) {
			m.shadowCastingMode = ShadowCastingMode.Off;
		}
	}

	public void DisableGround ()
	{
		if (ground != null)
			ground.SetActive (false);
	}

	/// <summary>
	/// Only a wooden path counts as an upgrade, and only when placed over a snow path.
	/// </summary>
	public bool IsUpgradeOf (Building b)
	{
		return type == Type.path && b.type == Building.Type.snowpath;
	}

	public void SetBuilding ()
	{
		if (build != null)
			build.SetActive (false);
		if (structure != null)
			structure.SetActive (true);
		// Starting squashed at 0 with upward velocity makes the structure pop toward its rest
		// shape. SetDeconstructing instead starts at rest with negative velocity, so it dips
		// first.
		spring = 0;
		springvelocity = 1;
	}

	public void SetBuilt ()
	{
		if (build != null)
			build.SetActive (true);
		if (structure != null)
			structure.SetActive (false);
		spring = 1;
		springvelocity = 1;
	}

	public void SetDeconstructing ()
	{
		if (build != null)
			build.SetActive (false);
		if (structure != null)
			structure.SetActive (true);
		spring = 1;
		springvelocity = -1;
	}

	/// <summary>
	/// Unlike the other state setters, this leaves the spring alone and also hides the ground, so
	/// only the custom blueprint stays visible.
	/// </summary>
	public void SetBlueprint ()
	{
		if (build != null)
			build.SetActive (false);
		if (structure != null)
			structure.SetActive (false);
		if (ground != null)
			ground.SetActive (false);
		if (customBlueprint != null)
			customBlueprint.SetActive (true);
	}

	/// <summary>
	/// This deactivates the whole GameObject that carries each collider, which also hides any other
	/// components on those children.
	/// </summary>
	public void DisableCollision ()
	{
		foreach (Collider c in GetComponentsInChildren<Collider>()) {
			c.gameObject.SetActive (false);
		}
	}

}
