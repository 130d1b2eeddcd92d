/*
 * Builds and runs the world map screen. It collects the tagged Location objects into static
 * arrays, labels them each time the map is enabled, and answers lookups and distance queries for
 * the rest of the game. OnEnable sets the shared instance and calls InitLocations. It then spawns
 * labels, backgrounds, cargo icons and particles, which OnDisable destroys again. Distances are
 * world-space lengths turned into miles by multiplying by mileMul and dividing by the scroll's x
 * scale, so most static helpers need both instance and locations set. Scene changes go through
 * LoadSceneSeaFade, and the multiplayer methods can keep the location objects alive under a
 * persistent group across a scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Application = UnityEngine.Application;
[Serializable]
public class Map : MonoBehaviour
{
	/// <summary>
	/// Miles per world unit when the scroll's x scale is 1. Every mile conversion divides it by the
	/// current scroll scale, so zooming the scroll does not change the distances reported.
	/// </summary>
	public float mileMul;
	public TextMesh text;
	public GameObject textLocation;
	public GameObject textLocationBkg;
	public GameObject cargoIcon;
	public Transform myShipIcon;
	public Transform muiCamera;
	public MUI_Scroll scroll;
	/// <summary>
	/// Particle templates indexed by purpose in OnEnable: 0 marks missions away from the player, 1
	/// marks the besieged base or the base at maxBaseArea + 1, and 2 marks the current job's
	/// target.
	/// </summary>
	public GameObject[] particlePrefab;
	/// <summary>
	/// Map sections. OnEnable shows index i only while i &lt;= Player.maxMap.
	/// </summary>
	public GameObject[] mapPart;
	[NonSerialized]
	public static Map instance;
	/// <summary>
	/// One slot per entry of locations, holding that location's spawned label. A slot is null where
	/// no label was made. OnDisable destroys these objects and drops both arrays.
	/// </summary>
	private GameObject[] texts;
	private GameObject[] particles;
	[NonSerialized]
	public static Location[] locations;
	[NonSerialized]
	public static Location[] treasureIslands;
    [NonSerialized]
    public static GameObject groupLocationsForMultiShop;
	public bool initialized;
	private GameObject textTreasureIsland;
	public GameObject buttonMultiplayerDescription;
	public GameObject buttonMultiplayerEnter;
	protected Location centerOnLocationAfterOpen;
	public bool busy;
	[NonSerialized]
	public static string[] monthText = new string[]
	{
		"I",
		"II",
		"III",
		"IV",
		"V",
		"VI",
		"VII",
		"VIII",
		"IX",
		"X",
		"XI",
		"XII"
	};
	[NonSerialized]
	public static int hiddenTownsCount;
	[NonSerialized]
	public static Location activeLocation;
	[NonSerialized]
	public static PairTownTreasureIsland rememberTreasureIsland;
	[NonSerialized]
	public static float maxTreasureIslandDistToTown = 150f;
	
	public Map()
	{
		mileMul = 50.6f;
	}
	
	/// <summary>
	/// A live multiplayer group still owns the location objects. In that case the static locations
	/// array is kept, so GetLocation and the distance helpers keep working on the parked objects.
	/// </summary>
	public void OnDestroy()
	{
		texts = null;
		particles = null;
		treasureIslands = null;
		if (!groupLocationsForMultiShop)
		{
			locations = null;
            groupLocationsForMultiShop = null;
		}
	}
	public void OnEnable()
	{
		if (buttonMultiplayerDescription && buttonMultiplayerEnter)
		{
			// The description button shows when the player is not logged in, or when the
			// translation table has the start-info key. Otherwise the enter button shows.
			if (Trl.Has("tMultiplayerStartInfo") || !CloudSave_UserSession.IsLoggedIn())
			{
				buttonMultiplayerDescription.SetActive(true);
				buttonMultiplayerEnter.SetActive(false);
			}
			else
			{
				buttonMultiplayerDescription.SetActive(false);
				buttonMultiplayerEnter.SetActive(true);
			}
		}
		instance = this;
        // Paired with SetImmune(false) at the end of OnDisable, so the ship stays immune only
        // while the map is open.
        Ship.SetImmune(true);
		InitLocations();
		// Date and hour line, for example day 5, month 3 and hour 14 give "5 III <year>\n14:00".
		this.text.text = GameDate.day + " " + monthText[GameDate.month - 1] + " " + GameDate.year + "\n" + Player.hour + ":00";
		Location location = Map.GetLocation(Player.area);
		if (location)
		{
			this.StartCoroutine_Auto(this.ScrollInit(location));
		}
		// A target stored by CenterOnLocationAfterOpen while the map was hidden is used once here
		// and then cleared.
		if (centerOnLocationAfterOpen)
		{
			this.StartCoroutine_Auto(this.CenterOnLocationAfterOpen2(centerOnLocationAfterOpen));
			centerOnLocationAfterOpen = null;
		}
		int num;
		for (num = 0; num < mapPart.Length; num++)
		{
			mapPart[num].SetActive(num <= Player.maxMap);
		}
		texts = new GameObject[Map.locations.Length];
		particles = new GameObject[Map.locations.Length];
		// The templates are switched on only for the spawning below, because Instantiate copies
		// the active state of its source. They are switched off again at the end of this method.
		textLocation.SetActive(true);
		textLocationBkg.SetActive(true);
		cargoIcon.SetActive(true);
		GameObject[] prefabs = particlePrefab;
		for (num = 0; num < prefabs.Length; num++)
		{
			GameObject prefab = prefabs[num];
			prefab.SetActive(true);
		}
		// Label size follows the scroll zoom. At scroll scale 1 the labels are 0.6 units wide per
		// unit, and a label sits 0.156 units below its location and 0.3 units lower on z.
		float labelScale = scroll.transform.localScale.x * 0.6f;
		num = 0;
		while (num < Map.locations.Length)
		{
			location = Map.locations[num];
			Vector3 vector = location.transform.localPosition;
			// Pulls every location marker to z = -0.2 so it draws in front of the map plane.
			vector.z = -0.2f;
			location.transform.localPosition = vector;
			if (Map.locations[num].renderer.enabled)
			{
				// A mission away from the player's area gets only a particle marker and no label.
				// Every other visible location gets a full label.
				if (location.area != Player.area && location.type == eLoc.mission)
				{
					if (location.renderer.enabled)
					{
						particles[num] = (GameObject)UnityEngine.Object.Instantiate(particlePrefab[0], location.transform.position + new Vector3(0f, 0f, 0.5f), Quaternion.identity);
						particles[num].transform.parent = location.transform;
					}
				}
				else
				{
					string text = location.GetName();
					if (location.type == eLoc.town)
					{
                        // Town stars by size: med adds two, big three, capital four. Smaller sizes
                        // add none.
                        eLocSize size = location.size;
                        if (size == eLocSize.med)
                        {
                            text = RuntimeServices.op_Addition(text, "\n**");
                        }
                        else
                        {
                            if (size == eLocSize.big)
                            {
                                text = RuntimeServices.op_Addition(text, "\n***");
                            }
                            else
                            {
                                if (size == eLocSize.capital)
                                {
                                    text = RuntimeServices.op_Addition(text, "\n****");
                                }    
                            }
                        }                        
					}
                    // The besieged base and the base at maxBaseArea + 1 both get particle 1. Only
                    // the besieged one gets the siege line in its label.
                    if (location.area == Player.special.GetBaseUnderSiege() || location.area == (Player.maxBaseArea + 1))
                    {
                        if (location.area == Player.special.GetBaseUnderSiege())
                        {
                            text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition("\n", Trl.Get("tSiege")));
                        }
                        particles[num] = (GameObject)UnityEngine.Object.Instantiate(particlePrefab[1], location.transform.position + new Vector3(0f, 0f, 0.5f), Quaternion.identity);
                        particles[num].transform.parent = location.transform;
                    }
					texts[num] = (GameObject)UnityEngine.Object.Instantiate(textLocation, location.transform.position - new Vector3(0f, 0.26f, 0.5f) * labelScale, Quaternion.identity);
					texts[num].transform.localScale = new Vector3(labelScale, labelScale, labelScale);
					texts[num].transform.parent = location.transform;
					if (Player.job != null && Player.job.GetArea() == location.area)
					{
						text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition(string.Empty, Player.job.GetLocationText()));
					}
					// A ship count line is added only when the player has at least one ship in
					// that area.
					int numberOfShipsInArea = Player.GetNumberOfShipsInArea(location.area);
					if (numberOfShipsInArea > 0)
					{
						text = RuntimeServices.op_Addition(text, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("\n", Trl.Get("tShips")), ": "), numberOfShipsInArea));
					}
					((TextMesh)texts[num].GetComponent(typeof(TextMesh))).text = text;
					// Background size is the text bounds plus padding scaled by labelScale. Its centre
					// is moved down by half that height, so it sits behind the text.
					Vector3 labelBkgSize = texts[num].renderer.bounds.size + new Vector3(0.2f, 0.1f, 0.1f) * labelScale;
					GameObject labelBkg = (GameObject)UnityEngine.Object.Instantiate(textLocationBkg, texts[num].transform.position + new Vector3(0f, -labelBkgSize.y / 2 + 0.05f * labelScale, 0.5f), Quaternion.identity);
					// Label colour falls through these checks in order, so the first match wins.
					// Red goes to the base at maxBaseArea + 1, the besieged base, and places the
					// player cannot sail to. White goes to the current area, bases and missions,
					// green to the job target, and everything else keeps light blue.
					Color color = new Color(0.5f, 0.8f, 1f);
                    if (location.area == (Player.maxBaseArea + 1))
                    {
                        color = new Color(1f, 0.35f, 0.35f, 1f);
                    }
                    else
                    {
                        if (location.area == Player.special.GetBaseUnderSiege())
                        {
                            color = new Color(1f, 0.35f, 0.35f, 1f);
                        }
                        else
                        {
                            if (location.area == Player.area || location.type == eLoc.@base)
                            {
                                color = Color.white;
                            }
                            else
                            {
                                if (!Player.CanSailTo(location.area, location.party))
                                {
                                    color = new Color(1f, 0.35f, 0.35f, 1f);
                                }
                                else
                                {
                                    if (Player.job != null && Player.job.GetArea() == location.area)
                                    {
                                        color = new Color(0.5f, 1f, 0.5f, 1f);
                                        particles[num] = (GameObject)UnityEngine.Object.Instantiate(particlePrefab[2], location.transform.position + new Vector3(0f, 0f, 0.5f), Quaternion.identity);
                                        particles[num].transform.parent = location.transform;
                                    }
                                    else
                                    {
                                        if (location.type == eLoc.mission)
                                        {
                                            color = Color.white;
                                        }
                                    }
                                }
                            }
                        }
                    }					
					((TextMesh)texts[num].GetComponent(typeof(TextMesh))).color = color;
					// Parenting the background, icons and particles under the label or location
					// means that destroying the label in OnDisable also removes its background and
					// icon.
					labelBkg.transform.localScale = labelBkgSize;
					labelBkg.transform.parent = texts[num].transform;
					// A town shows one cargo icon above its label. Expensive cargo wins over cheap
					// cargo and gets a red tint, cheap cargo gets a green tint, and eCargo.num
					// means the town has no such cargo.
					if (location.type == eLoc.town)
					{
						float iconOffset = 0f;
						Material material = null;
						color = new Color(1f, 0.7f, 0.7f, 1f);
						if (location.GetExpensiveCargo() != eCargo.num)
						{
							// iconOffset is only assigned here, and the icon position does not use it.
							iconOffset = -0.44f * labelScale;
							material = Cargo.GetIcon(location.GetExpensiveCargo());
						}
						else
						{
							if (location.GetCheapCargo() != eCargo.num)
							{
								iconOffset = 0.44f * labelScale;
								material = Cargo.GetIcon(location.GetCheapCargo());
								color = new Color(0.7f, 1f, 0.7f, 1f);
							}
						}
						if (material != null)
						{
							GameObject icon = (GameObject)UnityEngine.Object.Instantiate(cargoIcon, location.transform.position + new Vector3(0f, 0.41f * labelScale, 0f), Quaternion.identity);
							icon.transform.localScale = icon.transform.localScale * labelScale;
							icon.renderer.material = material;
							icon.renderer.material.SetColor("_Color", color);
							icon.transform.transform.parent = texts[num].transform;
						}
					}
				}
			}
			num++;
		}
		for (num = 0; num < treasureIslands.Length; num++)
		{
			// Only the island matching the player's current treasure map is shown and labelled.
			// Every other island is hidden, including all of them when the player has no map.
			if (Player.HaveTreasureMap() && Player.currTreasureIslandId == treasureIslands[num].area)
			{
				treasureIslands[num].gameObject.SetActive(true);
				textTreasureIsland = (GameObject)UnityEngine.Object.Instantiate(textLocation, treasureIslands[num].transform.position - new Vector3(0f, 0.26f, 0.5f) * labelScale, Quaternion.identity);
				textTreasureIsland.transform.localScale = new Vector3(labelScale, labelScale, labelScale);
				textTreasureIsland.transform.parent = treasureIslands[num].transform;
				((TextMesh)textTreasureIsland.GetComponent(typeof(TextMesh))).text = Trl.Get("tLocNameTreasureIsland");
				Vector3 islandLabelBkgSize = textTreasureIsland.renderer.bounds.size + new Vector3(0.2f, 0.1f, 0.1f) * labelScale;
				GameObject islandLabelBkg = (GameObject)UnityEngine.Object.Instantiate(textLocationBkg, textTreasureIsland.transform.position + new Vector3(0f, -islandLabelBkgSize.y / 2 + 0.05f * labelScale, 0.5f), Quaternion.identity);
				islandLabelBkg.transform.localScale = islandLabelBkgSize;
				islandLabelBkg.transform.parent = textTreasureIsland.transform;
			}
			else
			{
				treasureIslands[num].gameObject.SetActive(false);
			}
		}
		textLocation.SetActive(false);
		textLocationBkg.SetActive(false);
		cargoIcon.SetActive(false);
		GameObject[] prefabsToHide = particlePrefab;
		for (num = 0; num < prefabsToHide.Length; num++)
		{
			GameObject prefab = prefabsToHide[num];
			prefab.SetActive(false);
		}
	}
	/// <summary>
	/// Current zoom of the map. The mile conversions divide by this.
	/// </summary>
	public static float GetScrollScale()
	{
		return Map.instance.scroll.transform.localScale.x;
	}
	/// <summary>
	/// Returns the location closest to the player's ship, or null if none lies within rangeInMiles.
	/// As a side effect it places and shows the ship icon. The player's area must resolve to a
	/// location, or the first transform access throws.
	/// </summary>
	public static Location FindNearestLocationToPlayerPosition(float rangeInMiles)
	{
		Location location = Map.GetLocation(Player.area);
		Vector3 playerMapOffset = OpenWorldGenerator.GetPlayerMapOffset();
		Map.instance.myShipIcon.parent = location.transform;
		Map.instance.myShipIcon.localPosition = new Vector3(0f, 0f, -0.2f);
		// The icon sits at the player's location, shifted back by the open-world offset. The
		// offset is divided by the location's scale because localPosition is measured in that
		// parent's units.
		Map.instance.myShipIcon.localPosition = Map.instance.myShipIcon.localPosition - playerMapOffset / location.transform.localScale.x;
		Map.instance.myShipIcon.gameObject.SetActive(true);
		Vector3 position = Map.instance.myShipIcon.position;
		// Converts miles to world units. For example, at scroll scale 1, 101.2 miles / 50.6 gives
		// a search radius of 2 units.
		rangeInMiles /= Map.instance.mileMul / Map.instance.scroll.transform.localScale.x;
		Location result = null;
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location candidate = allLocations[i];
			float magnitude = (position - candidate.transform.position).magnitude;
			if (rangeInMiles > magnitude)
			{
				// The range shrinks to each closer hit, so the loop ends holding the nearest
				// location inside the original range.
				rangeInMiles = magnitude;
				result = candidate;
			}
		}
		return result;
	}
	/// <summary>
	/// Like the method above, but it considers only visible towns and bases the player can
	/// auto-sail to. The search is capped at 1000 world units, and it returns null when nothing
	/// qualifies.
	/// </summary>
	public static Location FindNearestAvailableTownOrBaseToPlayerPosition()
	{
		Location location = Map.GetLocation(Player.area);
		Vector3 playerMapOffset = OpenWorldGenerator.GetPlayerMapOffset();
		Map.instance.myShipIcon.parent = location.transform;
		Map.instance.myShipIcon.localPosition = new Vector3(0f, 0f, -0.2f);
		Map.instance.myShipIcon.localPosition = Map.instance.myShipIcon.localPosition - playerMapOffset / location.transform.localScale.x;
		Map.instance.myShipIcon.gameObject.SetActive(true);
		Vector3 position = Map.instance.myShipIcon.position;
		int bestDistance = 1000;
		Location result = null;
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location candidate = allLocations[i];
			float magnitude = (position - candidate.transform.position).magnitude;
			if (bestDistance > magnitude && candidate.IsVisible() && (candidate.type == eLoc.@base || candidate.type == eLoc.town) && Player.CanAutoSailTo(candidate.area, candidate.party))
			{
				bestDistance = (int)magnitude;
				result = candidate;
			}
		}
		return result;
	}
	/// <summary>
	/// Has an effect only while the map is hidden. The stored location is then scrolled to in the
	/// next OnEnable, and a call made while the map is open is ignored.
	/// </summary>
	public static void CenterOnLocationAfterOpen(Location l)
	{
		if (!Map.instance.gameObject.activeSelf)
		{
			Map.instance.centerOnLocationAfterOpen = l;
		}
	}
	/// <summary>
	/// Reads the position first, then waits one frame before scrolling. The scroll offset is taken
	/// relative to the map's own transform.
	/// </summary>
	protected IEnumerator CenterOnLocationAfterOpen2(Location l)
	{
		Vector3 pos = l.Pos();
		yield return null;
		this.scroll.ScrollTo(pos.x - base.transform.position.x, pos.y - base.transform.position.y);
		yield break;
	}
	/// <summary>
	/// Places the ship icon at location l, adding the open-world offset only in open world. It then
	/// scrolls to the icon's world position one frame later.
	/// </summary>
	public IEnumerator ScrollInit(Location l)
	{
		var pos = l.Pos();
		Vector3 offset = Vector3.zero;
		if (Player.openWorld)
		{
			offset = OpenWorldGenerator.GetPlayerMapOffset();
		}
		this.myShipIcon.parent = l.transform;
		this.myShipIcon.localPosition = new Vector3(0f, 0f, -0.2f);
		this.myShipIcon.localPosition = this.myShipIcon.localPosition - offset / l.transform.localScale.x;
		this.myShipIcon.gameObject.SetActive(true);
		pos = myShipIcon.transform.position;
		yield return null;
		this.scroll.ScrollTo(pos.x - base.transform.position.x, pos.y - base.transform.position.y);
		yield break;
	}
	/// <summary>
	/// Undoes what OnEnable spawned. It relies on texts and particles having been filled by
	/// OnEnable, since it iterates them without a null check.
	/// </summary>
	public void OnDisable()
	{
		GameObject[] particlesToDestroy = particles;
		for (int i = 0; i < particlesToDestroy.Length; i++)
		{
			GameObject particle = particlesToDestroy[i];
			if (particle)
			{
				UnityEngine.Object.Destroy(particle);
			}
		}
		particles = null;
		GameObject[] textsToDestroy = texts;
		for (int i = 0; i < textsToDestroy.Length; i++)
		{
			GameObject label = textsToDestroy[i];
			if (label)
			{
				UnityEngine.Object.Destroy(label);
			}
		}
		texts = null;
		if (textTreasureIsland)
		{
			UnityEngine.Object.Destroy(textTreasureIsland);
		}
		textTreasureIsland = null;
        Ship.SetImmune(false);
    }
    public void StartOpenWorld()
    {
        // Time scale is restored before fading, because WaitForSeconds in LoadSceneSeaFade runs on
        // scaled time and would never finish while the game is paused at 0.
        Time.timeScale = 1f;
        Player.StartOpenWorld();
        this.StartCoroutine_Auto(this.LoadSceneSeaFade());            
    }
    public void SetSail()
    {
        Time.timeScale = 1f;
        // attackTown must be set before StartTrip, so the trip starts in the intended mode.
        Player.attackTown = false;
        Player.StartTrip();
        this.StartCoroutine_Auto(this.LoadSceneSeaFade());            
    }
    public void AttackTown()
    {
        Time.timeScale = 1f;
        Player.attackTown = true;
        Player.StartTrip();
        this.StartCoroutine_Auto(this.LoadSceneSeaFade());
    }
    public void SwitchToTown()
    {
        Time.timeScale = 1f;
        Player.SwitchToTown();
        this.StartCoroutine_Auto(this.LoadSceneSeaFade());
    }
    /// <summary>
    /// Fades out, shows a random hint, optionally shows a full-screen ad, then loads the sea scene.
    /// The busy flag makes repeated button presses during the fade start only one load.
    /// </summary>
    public IEnumerator LoadSceneSeaFade()
    {
        if (this.busy)
        {
            yield break;
        }
        this.busy = true;
        MUI_Fade.Out(1f);
        // The hint key is "tHint" followed by MUI_Fade.hint.
        MUI_Fade.SetText(Trl.Get(RuntimeServices.op_Addition("tHint", MUI_Fade.hint)));
        // Waits 0.99 s, just under the 1 s fade, so the scene load starts as the fade completes.
        yield return new WaitForSeconds(0.99f);
        this.busy = false;
        if (Player.canShowAdsInCurrentTrip)
        {
            DevConsole.Log("canShowAdsInCurrentTrip -> ShowTripFullScreen");
            GameAdsController.ShowTripFullScreen();
        }
        Application.LoadLevel("sea");
        yield break;
    }
    /// <summary>
    /// Moves every live location under one inactive group kept across scene loads. The group being
    /// inactive hides the objects, while locations still points at them for the multiplayer shop.
    /// The group is created lazily, only once a live location exists.
    /// </summary>
    public void KeepLocationsForMultiSessionShop()
    {
        if (locations != null)
        {
            for (int i = 0; i < locations.Length; i++)
            {
                if (locations[i])
                {
                    if (!groupLocationsForMultiShop)
                    {
                        groupLocationsForMultiShop = new GameObject("Locations from Map for multiplayer shop");
                        DontDestroyOnLoad(groupLocationsForMultiShop);
                        groupLocationsForMultiShop.SetActive(false);
                    }
                    locations[i].gameObject.transform.parent = groupLocationsForMultiShop.transform;
                    DontDestroyOnLoad(locations[i].gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Releases what KeepLocationsForMultiSessionShop kept. Destroying the location objects and the
    /// group together and nulling locations makes GetLocation return null until InitLocations runs
    /// again.
    /// </summary>
    public static void DestroyLocationsKeptForMultiplayerShop()
    {
        if (locations != null)
        {
            for (int i = 0; i < locations.Length; i++)
            {
                if (locations[i])
                {
                    UnityEngine.Object.Destroy(locations[i].gameObject);
                }
            }
            locations = null;
        }
        if (groupLocationsForMultiShop)
        {
            Object.Destroy(groupLocationsForMultiShop);
            groupLocationsForMultiShop = null;
        }             
    }    
    public void StartMulti()
    {
        Player.attackTown = false;
        Player.attackingEnemyBase = false;
        Player.StartMulti();
        KeepLocationsForMultiSessionShop();
    }
    public static void OnLoadingMultiplayerLevel()
    {
        DestroyLocationsKeptForMultiplayerShop();
    }
    /// <summary>
    /// Leaving from the session menu drops the kept locations. Any other result parks them again,
    /// which requires a live map instance.
    /// </summary>
    public static void BackFromMulti(eBackFromMulti result)
    {
        if (result == eBackFromMulti.BackFromSessionMenu)
        {
            DestroyLocationsKeptForMultiplayerShop();
        }
        else
        {
            if (instance)
            {
                instance.KeepLocationsForMultiSessionShop();
            }            
        }
    }
	/// <summary>
	/// Gathers all tagged locations unless initialized is set. The map and all its parts are
	/// activated first, because FindGameObjectsWithTag returns only active objects.
	/// </summary>
	public static void InitLocations()
	{
		if (Map.instance.initialized)
		{
			return;
		}
		Map.hiddenTownsCount = 0;
		Map.instance.gameObject.SetActive(true);
		for (int i = 0; i < Map.instance.mapPart.Length; i++)
		{
			Map.instance.mapPart[i].SetActive(true);
		}
		GameObject[] array = GameObject.FindGameObjectsWithTag("Location");
		List<Location> list = new List<Location>();
		for (int i = 0; i < array.Length; i++)
		{
			Location location = (Location)array[i].GetComponent(typeof(Location));
			// Treasure islands are split out and their slots nulled, so the second pass skips
			// them. On the first build, with treasureIslands still null, they are numbered 1, 2,
			// 3... in discovery order and hidden.
			if (location.type == eLoc.treasureIsland)
			{
				if (Map.treasureIslands == null)
				{
					location.area = list.Count + 1;
					array[i].gameObject.SetActive(false);
				}
				list.Add(location);
				array[i] = null;
			}
		}
		if (Map.treasureIslands == null)
		{
			Map.treasureIslands = list.ToArray();
		}
		Map.rememberTreasureIsland = null;
		// Sized as tagged objects minus islands. For example, 40 tagged objects with 3 islands
		// give 37 locations. The count uses this run's islands even when the stored island array
		// is older.
		Map.locations = new Location[array.Length - list.Count];
		int num = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i])
			{
				Map.locations[num] = (Location)array[i].GetComponent(typeof(Location));
				if (Map.locations[num].hiddenTown)
				{
					Map.hiddenTownsCount++;
				}
				if (Map.locations[num].type == eLoc.town)
				{
					// Each town's party is refreshed here, so party data is current before any
					// label colours or sail checks read it.
					TownsParty.UpdateParty(Map.locations[num]);
				}
				num++;
			}
		}
	}
	/// <summary>
	/// Returns the first location whose In() accepts the area, or null. Destroyed entries are
	/// skipped because a destroyed Unity object tests false.
	/// </summary>
	public static Location GetLocation(int area)
	{
		if (Map.locations == null)
		{
			return null;
		}
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location location = allLocations[i];
			if (location && location.In(area))
			{
				return location;
			}
		}
		return null;
	}
	public static string GetLocationName(int area)
	{
		if (Map.locations == null)
		{
			return string.Empty;
		}
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location location = allLocations[i];
			if (location && location.In(area))
			{
				return location.GetName();
			}
		}
		return string.Empty;
	}
	public static Vector3 GetLocationPos(int area)
	{
		Location location = Map.GetLocation(area);
		return Map.GetLocationPos(location);
	}
	/// <summary>
	/// Position of loc1 relative to the location of area 190, divided by the scroll scale. It is
	/// Vector3.zero if either location is missing.
	/// </summary>
	public static Vector3 GetLocationPos(Location loc1)
	{
		Location location = Map.GetLocation(190);
        bool loc1NotNull = loc1 != null;
        bool homeLocNotNull = location != null;
		if (loc1NotNull && homeLocNotNull)
		{
			return (loc1.Pos() - location.Pos()) / Map.instance.scroll.transform.localScale.x;
		}
		return Vector3.zero;
	}
	public static int GetDistanceInMiles(int area1, int area2)
	{
		Location loc1 = Map.GetLocation(area1);
		Location loc2 = Map.GetLocation(area2);
		return Map.GetDistanceInMiles(loc1, loc2);
	}
	/// <summary>
	/// Truncated to whole miles. For example, 2 world units at scroll scale 1 give 2 * 50.6 =
	/// 101.2, returned as 101. It returns 0 when either location is missing, the same as for two
	/// locations at one spot.
	/// </summary>
	public static int GetDistanceInMiles(Location loc1, Location loc2)
	{
		if (loc1 && loc2)
		{
			return (int)((loc1.Pos() - loc2.Pos()).magnitude * Map.instance.mileMul / Map.instance.scroll.transform.localScale.x);
		}
		return 0;
	}
	public static float GetDistanceInMilesFlt(Location loc1, Location loc2)
	{
		if (loc1 && loc2)
		{
			return (loc1.Pos() - loc2.Pos()).magnitude * Map.instance.mileMul / Map.instance.scroll.transform.localScale.x;
		}
		return 0f;
	}
	public static float GetDistanceInMilesFlt(Location loc1, Vector3 pos2)
	{
		if (loc1)
		{
			return (loc1.Pos() - pos2).magnitude * Map.instance.mileMul / Map.instance.scroll.transform.localScale.x;
		}
		return 0f;
	}
	/// <summary>
	/// Lists the mission areas whose map part is active, that hold no mission yet, and that lie
	/// strictly closer than dist miles to area. It returns null, not an empty array, when none
	/// match.
	/// </summary>
	public static int[] GetFreeMissionLocationAround(int area, int dist)
	{
		int[] areas = new int[Map.locations.Length];
		int count = 0;
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location location = allLocations[i];
			// Each candidate looks up both locations again through GetDistanceInMiles, so the cost
			// grows with the square of the location count.
			if (location.type == eLoc.mission && location.transform.parent.gameObject.activeSelf && !Player.HasMissionInArea(location.area) && Map.GetDistanceInMiles(area, location.area) < dist)
			{
				areas[count] = location.area;
				count++;
			}
		}
		if (count >= 1)
		{
			int[] result = new int[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = areas[i];
			}
			return result;
		}
		return null;
	}
	/// <summary>
	/// Picks a job destination other than area, among shown, non-hidden towns the player can sail
	/// to. Premium towns count only if the player owns them, and the 500-mile test is measured from
	/// the player's location, not from area.
	/// </summary>
	public static int GetJobTown(int area)
	{
		Location playerLocation = Map.GetLocation(Player.area);
		int[] nearTowns = new int[Map.locations.Length];
		int[] reachableTowns = new int[Map.locations.Length];
		int nearCount = 0;
		int reachableCount = 0;
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location town = allLocations[i];
			if (town.type == eLoc.town && town.transform.parent.gameObject.activeSelf && town.area != area && !town.hiddenTown && (!town.premium || Player.special.HasPremiumTowns()))
			{
				if (Player.CanSailTo(town.area, town.party))
				{
					reachableTowns[reachableCount] = town.area;
					reachableCount++;
					if (Map.GetDistanceInMiles(town, playerLocation) < 500)
					{
						nearTowns[nearCount] = town.area;
						nearCount++;
					}
				}
			}
		}
		// Falls back to area 101 when no town is reachable.
		if (reachableCount < 1)
		{
			UnityEngine.Debug.LogError("Town not found!!!!");
			return 101;
		}
		// Towns within 500 miles of the player come first; with none, any reachable town.
		if (nearCount <= 0)
		{
			// Choosing by day modulo count keeps the pick the same within a day. For example, with
			// 3 candidates on day 7, index 1 is used.
			return reachableTowns[Player.day % reachableCount];
		}
		return nearTowns[Player.day % nearCount];
	}
	/// <summary>
	/// Picks an enemy nation town, meaning any nation other than the player's home party, not
	/// hidden, and premium only if owned. The choice uses the same day-modulo rule, and it returns
	/// -1 when there is none.
	/// </summary>
	public static int GetJobAttackTown(int area)
	{
		int[] towns = new int[Map.locations.Length];
		int count = 0;
		Location[] allLocations = Map.locations;
		for (int i = 0; i < allLocations.Length; i++)
		{
			Location town = allLocations[i];
			if (town.type == eLoc.town && town.transform.parent.gameObject.activeSelf && town.area != area && town.party != Player.homeParty && Party.IsNation(town.party) && !town.hiddenTown && (!town.premium || Player.special.HasPremiumTowns()))
			{
				towns[count] = town.area;
				count++;
			}
		}
		if (count >= 1)
		{
			return towns[Player.day % count];
		}
		return -1;
	}
	/// <summary>
	/// Collects free missions inside the circle whose diameter is the line between the two
	/// locations. For example, ends at (0,0) and (4,0) give centre (2,0) and radius 2, so a mission
	/// at (2,1), 1 unit away, qualifies. It returns null if either end is missing or nothing
	/// matches.
	/// </summary>
	public static int[] GetFreeMissionLocationBetween(int area1, int area2)
	{
		int[] areas = new int[Map.locations.Length];
		int count = 0;
		Location from = Map.GetLocation(area1);
		if (from)
		{
			Location to = Map.GetLocation(area2);
			if (to)
			{
				Vector3 center = (from.Pos() + to.Pos()) / 2f;
				float radius = (from.Pos() - to.Pos()).magnitude / 2;
				Location[] allLocations = Map.locations;
				for (int i = 0; i < allLocations.Length; i++)
				{
					Location candidate = allLocations[i];
					if (candidate.type == eLoc.mission && candidate.transform.parent.gameObject.activeSelf && !Player.HasMissionInArea(candidate.area))
					{
						if ((center - candidate.Pos()).magnitude < radius)
						{
							areas[count] = candidate.area;
							count++;
						}
					}
				}
				if (count >= 1)
				{
					int[] result = new int[count];
					for (int i = 0; i < count; i++)
					{
						result[i] = areas[i];
					}
					return result;
				}
			}
		}
		return null;
	}
	public void UpdateDescription()
	{
		// Re-runs the click handler of the selected location to refresh its description.
		// activeLocation must be set.
		Map.activeLocation.Click();
	}
	/// <summary>
	/// Logs the areas from 100 to 199 that no location uses, as a count followed by each free
	/// number.
	/// </summary>
	public void PrintFreeTowns()
	{
		int[] freeTowns = new int[100];
		int num = 0;
		while (num < 100)
		{
			freeTowns[num] = 0;
			num++;
		}
		int freeCount = 0;
		int i = 0;
		while (i < 100)
		{
			bool flag = false;
			int j = 0;
			while (j < Map.locations.Length)
			{
				if (Map.locations[j].area == i + 100)
				{
					flag = true;
				}
				j++;
			}
			if (!flag)
			{
				freeTowns[freeCount] = i + 100;
				freeCount++;
			}
			i++;
		}
		UnityEngine.Debug.Log("free towns " + freeCount);
		int k = 0;
		while (k < freeCount)
		{
			UnityEngine.Debug.Log(freeTowns[k]);
			k++;
		}
	}
    public static void RememberRandomTreasureIslandBeforeEnterIsland()
    {
        rememberTreasureIsland = SelectRandomTreasureIsland();
    }
	/// <summary>
	/// Chooses towns or bases in random order without repeats. For each, it looks for the nearest
	/// treasure island within maxTreasureIslandDistToTown and returns the first pair found, or null
	/// if no town has one.
	/// </summary>
	public static PairTownTreasureIsland SelectRandomTreasureIsland()
	{
		if (Map.locations == null)
		{
			return Map.rememberTreasureIsland;
		}
		List<Location> list = new List<Location>();
        System.Collections.IEnumerator enumerator = Map.locations.GetEnumerator();
        while (enumerator.MoveNext())
        {
            object current = enumerator.Current;
            if (!(current is Location))
            {
                current = RuntimeServices.Coerce(current, typeof(Location));
            }
            Location location = (Location)current;
            if ((location.type == eLoc.town || location.type == eLoc.@base) && location.transform.parent.gameObject.activeSelf && Player.CanSailTo(location.area, location.party))
            {
                list.Add(location);
            }
        }
		Vector3 p = new Vector3();
		// In open world, p is the player's map position. Islands closer than 50 miles to it are
		// skipped below, so the player is not sent to an island right next to the ship.
		if (Player.openWorld)
		{
			Location homeStration = Map.GetLocation(Player.area);
			if (homeStration)
			{
				Vector3 tmpOffset = OpenWorldGenerator.GetPlayerMapOffset();
				p = homeStration.Pos() - tmpOffset;
				p.z = 0;
			}
		}
		while (list.Count > 0)
		{
			int index = Random.Range(0, list.Count);
			Location t = list[index];
			list.RemoveAt(index);
			float mind = Map.maxTreasureIslandDistToTown;
			Location ti = null;
			for (int i = 0; i < Map.treasureIslands.Length; i++)
			{
				if (Player.openWorld)
				{
					if (Map.GetDistanceInMilesFlt(Map.treasureIslands[i], p) < 50)
					{
						continue;
					}
				}
				float dist = Map.GetDistanceInMilesFlt(Map.treasureIslands[i], t);
				if (dist < mind)
				{
					mind = dist;
					ti = Map.treasureIslands[i];
				}
			}
			if (!ti)
			{
                continue;
			}
			return new PairTownTreasureIsland
			{
				townId = t.area, 
				treasureIslandId = ti.area
			};
		}
		return null;
	}
	/// <summary>
	/// Miles from the ship icon to the island, measured in the map plane because z is zeroed. It
	/// returns 0 for an unknown island id, and it moves and shows the ship icon like the
	/// nearest-location searches.
	/// </summary>
	public static float GetPlayerDistanceInMilesToTreasureIsland(int tiId)
	{
		Location island = Map.FindTreasureIslandById(tiId);
		if (!island)
		{
			return 0f;
		}
		Location playerLocation = Map.GetLocation(Player.area);
		Vector3 playerMapOffset = OpenWorldGenerator.GetPlayerMapOffset();
		Map.instance.myShipIcon.parent = playerLocation.transform;
		Map.instance.myShipIcon.localPosition = new Vector3(0f, 0f, -0.2f);
		Map.instance.myShipIcon.localPosition = Map.instance.myShipIcon.localPosition - playerMapOffset / playerLocation.transform.localScale.x;
		Map.instance.myShipIcon.gameObject.SetActive(true);
		Vector3 position = Map.instance.myShipIcon.position;
		position.z = 0f;
		return (island.Pos() - position).magnitude * Map.instance.mileMul / Map.instance.scroll.transform.localScale.x;
	}
	/// <summary>
	/// Linear search by area id. treasureIslands must already be built by InitLocations.
	/// </summary>
	public static Location FindTreasureIslandById(int islandId)
	{
		Location[] islands = Map.treasureIslands;
		for (int i = 0; i < islands.Length; i++)
		{
			Location location = islands[i];
			if (location.area == islandId)
			{
				return location;
			}
		}
		return null;
	}
	/// <summary>
	/// True only when both the town and the island exist and lie at most 150 miles apart, the limit
	/// SelectRandomTreasureIsland also uses.
	/// </summary>
	public static bool IsValidTreasureIsland(int islandId, int townId)
	{
		Location town = Map.GetLocation(townId);
		Location island = Map.FindTreasureIslandById(islandId);
		return town && island && Map.GetDistanceInMilesFlt(town, island) <= Map.maxTreasureIslandDistToTown;
	}
	public void Main()
	{
	}
}
