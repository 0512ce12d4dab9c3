/*
 * Builds and runs the hex-tile island map. LoadHexList indexes the tile prefabs by name, BuildMap
 * instantiates tiles from them into HexMatrix, and LoadCities places building prefabs on those
 * tiles. UpdateMap, which is wired to server events, loads cities on its first call and refreshes
 * them on later calls. CheckBorders, OnScroll, NormalizePosition and FindBorderPos share the same
 * clamping math based on MapSize and the static Scale. Taps raycast for a MapObject only while
 * AllowPress has survived the gesture. FixedUpdate points a compass arrow at a city, and clouds
 * and event objects are spawned on tiles. BuildMap must run before anything that indexes
 * HexMatrix.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Xml.Serialization;
using gs;


public class MapController : MonoBehaviour {
	private const float HexagonR = 108;
	private const float HexagonD = 216; 
	private const float Sqrt3 = 1.7320508f;
	/// <summary>
	/// Equals HexagonR * Sqrt3 (108 * 1.7320508 ≈ 187.06). BuildMap uses it as the horizontal step
	/// between column centres.
	/// </summary>
	private const float HexagonX = 187.06148f;
	/// <summary>
	/// Vertical step between rows in BuildMap. Even columns are raised by half of it (63.5).
	/// </summary>
	private const float HexagonY = 127f;
	
	/// <summary>
	/// Set only by the first Awake. Later instances neither replace it nor subscribe to
	/// OnMapUpdated.
	/// </summary>
	public static MapController Instance;
       
    public static System.Action OnMapLoaded;

    public ScrollRect MapScroll;
	public GameObject MapImage;
	public GameObject ScrollObject;

    public MagicArrow CompasArrow;

    public GameObject TestTarget;
	public static bool LoadMapResources;
    private Island CurrentIsland = null;
    public Color ClosedColor;
    public Color CapturedColor;
    public Color AvaliableColor;
    public Color BuildedColor;

    /// <summary>
    /// Static, so it outlives this component. LoadCities sets it, it picks which branch UpdateMap
    /// takes, and it gates GenerateCloud.
    /// </summary>
    public static bool MapLoaded = false;

    /// <summary>
    /// Static multiplier applied to the half-map extents in all border math and to the scroll
    /// target in MoveToBuilding. SetScale changes it.
    /// </summary>
    public static float Scale = 0.55f;
	/// <summary>
	/// Time.time of the last MoveToBuilding. A value of 0 means no move yet, and MoveToCity then
	/// skips its cooldown.
	/// </summary>
	private float LastMove;

	/// <summary>
	/// Static grid size in tiles. It sizes HexMatrix and bounds the random and neighbour
	/// coordinates.
	/// </summary>
	public static int Width = 5;
	public static int Height = 5;
	
	public static int IslandID = 1;
	
	public float BottomOffset = 50;		//  от верхней панели до

	/// <summary>
	/// Cleared by a fast scroll or by SetScale. Update sets it again when a new press starts, and
	/// OnPress acts only while it is true.
	/// </summary>
	private bool AllowPress = true;
	
	/// <summary>
	/// These two fields size ScreenRect. The border methods declare locals with the same names that
	/// hide them.
	/// </summary>
	private float width = 15f;
	private float height = 8f;
    Rect ScreenRect;
	
	/// <summary>
	/// Replaced in BuildMap by the span between the outermost tile centres.
	/// </summary>
	private Vector2 MapSize = new Vector2( 3994, 2577 );
	private List<Building> BuildingObjects = new List<Building>();
	/// <summary>
	/// Indexed [column, row]. It holds Height+2 rows, including the decorative rows added below the
	/// map.
	/// </summary>
	GameObject[,] HexMatrix;
	public List<EventObject> MapEventObject = new List<EventObject>();
	
	/// <summary>
	/// Used both as the tween duration and as the minimum gap between MoveToCity moves.
	/// </summary>
	float MoveTimeSpeed = 1;
	public List<GameObject> HexesList = new List<GameObject>();
	public Dictionary<int, GameObject> HexesDictionary = new Dictionary<int, GameObject>();
	List<GameObject> RowsList = new List<GameObject>();
	public Transform MapRootObject;
	public List<GameObject> CloudList = new List<GameObject>();
	/// <summary>
	/// Tile types on which GetEventPosition may place an event.
	/// </summary>
	public List<int> HexesForEvent = new List<int>();
	public Transform CloudRootObject;
	Vector3 StartPosition;

	GameObject IslandParent;

	void Awake() {
		if (Instance == null ) {
			Instance = this;
            ServerController.OnMapUpdated += UpdateMap;
        }
        // A 15×8 rectangle centred on the origin, covering x from -7.5 to 7.5 and y from -4 to 4.
        // FixedUpdate tests city world positions against it.
        ScreenRect = new Rect( -width * 0.5f, -height * 0.5f, width, height );
    }

    void ResetSize() {
        GetComponent<PinchZoom>().SetDefautScale();
    }

    // Use this for initialization
    void Start () {
        ServerController.OnBuildingUpdate += UpdateMap;
        ServerController.OnIslandChange += ResetSize;
        // Must come before BuildMap, which looks up tile prefabs in HexesDictionary.
        LoadHexList ();
       
        if ( TutorialController.InProgress ) {
			DisableScroll();
		}else
			EnableScroll();

        ServerController.OnEventFinish += RefreshEvents;
        // The first cloud comes after 5 seconds, then one every 25 seconds.
        InvokeRepeating( "GenerateCloud", 5, 25 );
	}

	void OnDestroy() {
		ServerController.OnMapUpdated -= UpdateMap;
		ServerController.OnBuildingUpdate -= UpdateMap;
		ServerController.OnIslandChange -= ResetSize;
		ServerController.OnEventFinish -= RefreshEvents;
	}

	/// <summary>
	/// Random.Range with ints excludes the maximum, so the column is in [0, Width) and the row in
	/// [0, Height). The GetLength checks keep the indices inside HexMatrix if Width or Height
	/// changed after it was built. The cloud is placed at the tile's world position, and the
	/// prefab's local scale is copied back onto it after reparenting.
	/// </summary>
	public void GenerateCloud() {
		if ( !MainController.InBattle && MapLoaded ) {
			int i = Random.Range ( 0, Width );
			int j = Random.Range ( 0, Height );
			
			int w = HexMatrix.GetLength( 0 );
			int h = HexMatrix.GetLength( 1 );
			if ( i < w && j < h ) {
				GameObject hex = HexMatrix [i, j];
				if ( hex != null ) {
					Vector3 pos = hex.transform.position;
					int r = Random.Range ( 0, CloudList.Count );
					GameObject cloud = CloudList [r];
					GameObject cloudObject = (GameObject)Instantiate ( cloud, pos, Quaternion.identity );
					cloudObject.transform.SetParent ( CloudRootObject );
					cloudObject.transform.localScale = cloud.transform.localScale;
				}
			}
		}
	}

	/// <summary>
	/// Deactivates the parent first because Destroy only takes effect at the end of the frame. This
	/// hides the tiles at once.
	/// </summary>
	public void CleanHexes(){
		
		if ( IslandParent != null ) {
			IslandParent.SetActive( false );
			Destroy( IslandParent);
		}
	}

	/// <summary>
	/// Each prefab's name must parse as an int, or int.Parse throws. With duplicate IDs the first
	/// object is kept.
	/// </summary>
	public void LoadHexList() {
		foreach ( GameObject obj in HexesList ) {
			int block_id = int.Parse( obj.name );
			if ( !HexesDictionary.ContainsKey( block_id ) ) {
				HexesDictionary.Add( block_id, obj );
			}		
		}
	}

	
	/// <summary>
	/// Example with Width = Height = 5: mw = 4*187.06 ≈ 748.25 and mh = 4*127 = 508, so
	/// StartPosition is about (-374.1, 254). This centres the tile grid on IslandParent's origin.
	/// </summary>
	public void BuildMap() {
		float mw = (Width-1) * HexagonX;
		float mh = (Height-1) * HexagonY;
		MapSize = new Vector2( mw, mh );
		StartPosition = new Vector3 ( -mw*0.5f, mh*0.5f, 0 );
		Debug.Log( "Start Build Map");
		Vector3 pos = new Vector3 ( StartPosition.x, StartPosition.y, StartPosition.z );

		ScrollObject.transform.localPosition = Vector3.zero;
		
		bool even = true;
		int extraRows = 2;
		
		// Two extra rows are allocated beyond Height and filled with random tile types.
		HexMatrix = new GameObject[Width, Height+extraRows];
		float r = HexagonR;
		float d = r * 2;
		float h = Sqrt3 * r;
		
		
		int hex_id = 0;

		int row_id = 0;
		
		IslandParent = new GameObject();
		IslandParent.name = "Island" + WorldController.IslandID;
		IslandParent.transform.SetParent( MapRootObject );
		IslandParent.transform.localScale = Vector3.one;

        Vector3 scale = new Vector3( 100, 100, 1 );

        // Each row splits into two objects: even columns go under GreenRow and odd columns under
        // BlueRow. Both objects get the same "row" name.
        for ( int i = 0; i < Height+extraRows; i++ ) {
			GameObject GreenRow = new GameObject();
			GreenRow.transform.SetParent( IslandParent.transform );
			GreenRow.transform.localScale = Vector3.one;
			GreenRow.name = "row" + row_id;
			
			GameObject BlueRow = new GameObject();
			
			BlueRow.transform.SetParent( IslandParent.transform );
			BlueRow.transform.localScale = Vector3.one;
			
			BlueRow.name = "row" + row_id;
			
			for  ( int j = 0; j < Width; j ++ ) {


                GameObject selected = null;
                HexInfo CurrentHex;
                // Real rows take their type from Storage. The extra rows get a random type from 0
                // to 19.
                if ( i < Height ) {
                    CurrentHex = Storage.Instance.GetMapHex( j, i );
                }else {
                    CurrentHex = new HexInfo();
                    CurrentHex.HexType = Random.Range(0,20);
                }
                
                // Unknown types fall back to prefab key 0, so a prefab named "0" must be in
                // HexesList.
                if ( HexesDictionary.ContainsKey( CurrentHex.HexType ) ) {
                    selected = HexesDictionary[CurrentHex.HexType];
                }else {
                    selected = HexesDictionary[0];
                }
                GameObject hex = (GameObject)Instantiate(selected, pos, selected.transform.rotation );

				Vector3 new_pos = pos;
				// Even columns are shifted up by 63.5 and drawn at sortingOrder row_id; odd
				// columns are drawn one above. Since row_id grows by 2, row 0 uses orders 0/1 and
				// row 1 uses 2/3, so a later row draws over an earlier one.
				if ( j %2 == 0) {
					new_pos.y += 63.5f;
                    hex.transform.SetParent(GreenRow.transform);
                    hex.GetComponent<SpriteRenderer>().sortingOrder = row_id;
                } else {
                    hex.transform.SetParent(BlueRow.transform);
                    hex.GetComponent<SpriteRenderer>().sortingOrder = row_id+1;
                }	
				
				hex.transform.localScale = scale;
				hex.transform.SetAsLastSibling();
				hex.transform.localPosition = new_pos;
				// IDs run row by row, so the tile at column j of row i is named Hex_(i*Width + j).
				hex.name = "Hex_" + hex_id;
				
				HexMatrix[j,i] = hex;
				// Steps one column right. After the row, x resets and y drops by HexagonY.
				pos.Set( pos.x+HexagonX, pos.y, pos.z );
				hex_id++;
			}
			pos.Set( StartPosition.x, pos.y-HexagonY, pos.z );

            row_id += 2;
		}

        
        Debug.Log( "Finish build map");
    }
	
	public void LoadMap() {
		Debug.Log( "Map Loaded" );
        if (OnMapLoaded != null)
            OnMapLoaded();
    }

	/// <summary>
	/// Subscribes SetBackground before asking OnlineBuffer to load "map&lt;id&gt;.jpg" from the
	/// island's ImageUrl. SetBackground then raises OnMapLoaded.
	/// </summary>
	void LoadMapFromResource() {
		Debug.Log( "Start Map Loading");
		int island_id = WorldController.IslandID;
		Island island = Storage.Instance.GetIsland( island_id );
        Resource res = new Resource("map"+island_id+".jpg", island.ImageUrl);
        OnlineBuffer.OnResourceLoaded+=SetBackground;
		OnlineBuffer.Instance.LoadResource( res );
	}

	/// <summary>
	/// Among Avaliable or Riot buildings, returns the one whose world position has the smallest
	/// magnitude, meaning nearest the world origin. -1 means nothing found yet, ties keep the
	/// earlier building, and the result is null if none qualify.
	/// </summary>
	Building GetClosestActiveCity() {
		float value = -1;
		Vector2 pos = new Vector2 (0, 0);
		Building target = null;
		foreach ( Building build in BuildingObjects ) {
			if ( build.getStatus() == BuildingStatus.Avaliable || build.getStatus() == BuildingStatus.Riot ) {
				Vector2 tar = build.gameObject.transform.position;
				if ( tar.magnitude < value || value < 0 ) {
					value = tar.magnitude;
					target = build;
				}
			}
		}
		return target;
	}
	
	/// <summary>
	/// Cooldown check: with MoveTimeSpeed 1 and a move at t = 10.0, a call at t = 10.6 is ignored.
	/// Before the first move LastMove is 0 and the check is skipped.
	/// </summary>
	public void MoveToCity() {
		if (Time.time - LastMove < MoveTimeSpeed && LastMove > 0) {
			return;
		}
		
		Building target = GetClosestActiveCity ();
			
		if (target != null) {
			MoveToBuilding( target );
		}
	}
	
	/// <summary>
	/// Negating the building's local position and scaling it by Scale gives the scroll position
	/// that brings the building to the view centre. For example, a building at (200, -100) with
	/// Scale 0.55 gives (-110, 55). FindBorderPos clamps that target along the direction of travel,
	/// the scroll object then moves there over MoveTimeSpeed, and LastMove is stamped.
	/// </summary>
	public void MoveToBuilding( Building build ) {
        
        Vector2 publicTarget = build.transform.localPosition * (-1) * Scale;
        Vector2 CurrentPos = ScrollObject.transform.localPosition;

        Vector2 Distance = new Vector2 (publicTarget.x - CurrentPos.x, publicTarget.y - CurrentPos.y);

        Vector3 target = FindBorderPos( CurrentPos, publicTarget, Distance.normalized );

        ScrollObject.transform.localPositionTo( MoveTimeSpeed, target );
		
		LastMove = Time.time;
	}

	/// <summary>
	/// Targets the first building LoadCities placed, with no cooldown check.
	/// </summary>
	public void MoveToFirstCity() {
		Building target = BuildingObjects.FirstOrDefault();
		if ( target != null ) {
			MoveToBuilding( target );
		}
	}
	
 
	
	
	public void SetBackground(Resource res){
		Debug.Log( "Background Loaded" );
		if (OnMapLoaded != null)
			OnMapLoaded();
	}
	
	
	/// <summary>
	/// City statuses are recomputed in Storage first, so the load branch and the refresh branch
	/// both see current status.
	/// </summary>
	public void UpdateMap(){
        Storage.Instance.UpdateAllCityStatus();
        if ( MapLoaded == false ) {
			LoadCities();
			Debug.Log( "Cities Loaded");
		} else {		
			UpdateCities();
			Debug.Log ( "Cities Updated");
		}
	
	}

	public bool IsEventOnMap( int event_id ) {
		foreach ( EventObject obj in MapEventObject ) {
			if ( obj.EventID == event_id )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Walks backwards so that removing an entry does not skip the next one. Expired events leave
	/// the list and are told to Remove themselves.
	/// </summary>
	public void RefreshEvents() {
		for ( int i = MapEventObject.Count-1; i >=0; i-- ) {
			EventObject map_event = MapEventObject[i];
			if ( !WorldController.Instance.IsEventActive( map_event.EventID ) ) {
				MapEventObject.Remove( map_event );
				map_event.Remove();
			}
		}
	}

	/// <summary>
	/// Needs CurrentIsland, which LoadCities sets. Exchange, Siege and Hire map to event prefabs 2,
	/// 3 and 1; any other type finds no prefab and is only logged. The object is parented under
	/// MapImage, raised 35 local units above its tile, and drawn one sorting order above it.
	/// </summary>
	public void CreateEvent( GameEvent thisEvent ) {
		Debug.Log( "Create Event " + thisEvent.EventName + "; id" + thisEvent.GetEventType());
		int value = CurrentIsland.GetIncome();
		Debug.Log ( "island income=" +value);
		GameObject obj = null;
		if ( thisEvent.GetEventType() == TypeOfEvent.Exchange) {
			obj = Storage.Instance.GetEventObject( 2 );
		}else if ( thisEvent.GetEventType() == TypeOfEvent.Siege) {
			obj = Storage.Instance.GetEventObject( 3 );
		}else if ( thisEvent.GetEventType() == TypeOfEvent.Hire) {
			obj = Storage.Instance.GetEventObject( 1 );
		}
		
		if ( obj != null) {
			
			Vector2 selected_pos = GetEventPosition();
			GameObject hex = HexMatrix[(int)selected_pos.x, (int)selected_pos.y];
			if ( hex != null){
				Vector3 pos = hex.transform.position;
				GameObject eventObj = (GameObject)Instantiate( obj, pos, Quaternion.identity );
				if ( eventObj != null ){
					EventObject eventControll = eventObj.GetComponent<EventObject>();
					eventControll.SetEvent( thisEvent );
					MapEventObject.Add( eventControll );
					eventObj.transform.SetParent( GetMapTransform() );
	                eventObj.transform.localScale = obj.transform.localScale;
					Vector3 event_pos = eventControll.transform.localPosition;
					event_pos.y += 35;
					eventControll.transform.localPosition = event_pos;
					SpriteRenderer sr = hex.GetComponent<SpriteRenderer>();
					eventObj.GetComponent<SpriteRenderer>().sortingLayerID = sr.sortingLayerID;
					eventObj.GetComponent<SpriteRenderer>().sortingOrder = sr.sortingOrder+1;
				}
				
			}
		}else{
			Debug.Log( "Event Object not finded");
		}
	}
	
	/// <summary>
	/// Searches tiles around the last captured city, at radius 1 and then 2, in getNearHex order.
	/// It takes the first in-bounds tile whose type is in HexesForEvent. Tiles in the city's own
	/// column (directions 2 and 5) are skipped. If no tile qualifies or there is no captured city,
	/// it picks a random column in [2, Width-1) and row in [2, Height-1); with a 5×5 map each is 2
	/// or 3.
	/// </summary>
	public Vector2 GetEventPosition() {
		Vector2 result = Vector2.zero;
		City city = CurrentIsland.GetLastCapturedCity();
		if ( city != null) {
			CityInfo info = Storage.Instance.GetCityInfo( city.ID );

			for ( int r = 1; r < 3; r++) {
				for ( int i = 0; i < 6; i++ ) {
					Vector2 coord = getNearHex( info.X, info.Y, i, r);
					if ( coord.x != info.X && coord.x >= 0 && coord.y >= 0 && coord.x < Width && coord.y < Height) {
						HexInfo block = Storage.Instance.GetMapHex( (int)coord.x, (int)coord.y);
						if ( HexesForEvent.Contains( block.HexType) ) {
							result = new Vector2( block.X, block.Y );
							return result;
						}
					}
				}
			}
			
		}
		if ( result == Vector2.zero ) {
			int xv = Random.Range( 2, Width -1 );
			int yv = Random.Range( 2, Height-1 );
			result = new Vector2( xv, yv );
		}

		return result;
	}

	/// <summary>
	/// The six offsets are +x, (+x,-y), -y, (-x,-y), -x and +y, each scaled by radius. For example,
	/// (3,2) with index 1 and radius 1 gives (4,1). An index outside 0–5 returns (0,0).
	/// </summary>
	public Vector2 getNearHex( int x, int y, int index, int radius ) {
		if ( index >= 0 && index < 6 ) {
			if ( index == 0 )	{
				return new Vector2( x+radius, y );
			}else if ( index == 1 ) {
				return new Vector2( x+radius, y-radius );
			}else if ( index == 2) {
				return new Vector2( x, y-radius );
			} else if ( index == 3 ) {
				return new Vector2( x-radius, y-radius);
			}else if ( index == 4 ) {
				return new Vector2( x-radius, y);
			}else if ( index == 5 ) {
				return new Vector2( x, y+radius);
			}
      	}
		return new Vector2( 0, 0 );
	}
	public Transform GetMapTransform () {
		
		return MapImage.transform;
	}
	
	/// <summary>
	/// Removes the previous buildings, then places one prefab for each island city that has a
	/// CityInfo, a building prefab for its type and a tile at [X, Y]. Cities missing any of these
	/// are skipped. Each building sits 0.38 world units above its tile centre with z = 0, under
	/// MapImage at unit scale. MapLoaded is set however many buildings were placed.
	/// </summary>
	public void LoadCities(){
		CleanMap();
		int isl = WorldController.IslandID;
		Debug.Log( "Loading Island " + isl);
		CurrentIsland = Storage.Instance.GetIsland( isl );
		for (int index = 0; index < CurrentIsland.CityList.Count; index ++) {
            City CurrentCity = (City)CurrentIsland.CityList.ElementAtIndex(index);
            CityInfo info = Storage.Instance.GetCityInfo(CurrentCity.ID);
            if (info != null) {
                // The city object takes its type from the stored CityInfo before its Building is
                // set up.
                CurrentCity.CityType = info.CityType;
                GameObject building_object = Storage.Instance.GetBuilding( info.CityType );
                if (building_object != null) {
                    GameObject hex = HexMatrix[info.X, info.Y];
                    if (hex != null) {
                        Vector3 hex_pos = hex.transform.position;
                        Vector3 new_pos = new Vector3(hex_pos.x, hex_pos.y + 0.38f, 0);
                        GameObject buildingGo = (GameObject)Instantiate(building_object, new_pos, Quaternion.identity);
                        buildingGo.transform.SetParent(MapImage.transform);

                        buildingGo.transform.localScale = Vector3.one;
                        Building build = buildingGo.GetComponent<Building>();
                        build.SetCity(CurrentCity);
                        BuildingObjects.Add(build);
                    }
                }
            }
        }
		MapLoaded = true;
	}
	
	public void UpdateCities() {
		Debug.Log( "Update Cities");
		foreach ( Building build in BuildingObjects ) {
			build.UpdateBuilding();
		}
	}
	
	public void CleanMap() {
		for ( int i = 0; i < BuildingObjects.Count; i++) {
			Building build = BuildingObjects[i];
			// Objects are destroyed through Storage.DestroyThis, and the list is replaced rather
			// than cleared.
			Storage.DestroyThis( build.gameObject );
		}
		BuildingObjects = new List<Building> ();
	}
	
	/// <summary>
	/// Also blocks taps for the rest of the current gesture, so a pinch does not end as a press.
	/// </summary>
	public void SetScale( float scale ) {
		Debug.Log( "Set Scale" + scale);
		AllowPress = false;
		Scale = scale;
	}

	public void DisableScroll() {
		MapScroll.horizontal = false;
		MapScroll.vertical = false;
	}
	
	public void EnableScroll() {
		MapScroll.horizontal = true;
		MapScroll.vertical = true;
	}

	/// <summary>
	/// Example: with UIHeight 1080 and BottomOffset 50, the y limits are -490 and 540, and a map
	/// 508 high at Scale 0.55 has a half-height of 139.7. If the map's lower edge is at or above
	/// -490 it snaps to -490; if its upper edge is at or below 540 it snaps to 540. Both y tests
	/// read the same starting position, so if both fire the second wins. The new Vector3 values set
	/// z to 0.
	/// </summary>
	public void CheckBorders () {

		float topBorder = -(Interface.Instance.UIHeight * 0.5f) + BottomOffset;
		float bottomBorder = (Interface.Instance.UIHeight * 0.5f);
		
		float leftBorder = -(Interface.Instance.UIWidth * 0.5f);
		float rightBorder = (Interface.Instance.UIWidth * 0.5f);

		float width = MapSize.x * 0.5f * Scale;
		float height = MapSize.y * 0.5f * Scale;
		Vector3 mapPosition = ScrollObject.transform.localPosition;
		
		if ( mapPosition.y-height >= topBorder ) {
			ScrollObject.transform.localPosition = new Vector3( mapPosition.x, topBorder + height );
		}
		
		if ( mapPosition.y + height <= bottomBorder ) {
			ScrollObject.transform.localPosition = new Vector3( mapPosition.x, bottomBorder - height );
		}
		mapPosition = ScrollObject.transform.localPosition;
		
		if ( mapPosition.x - width >= leftBorder ) {
			ScrollObject.transform.localPosition = new Vector3( leftBorder+width, mapPosition.y );
		}
		
		if ( mapPosition.x + width <= rightBorder ) {
			ScrollObject.transform.localPosition = new Vector3( rightBorder - width, mapPosition.y );
		}
		
	}

	/// <summary>
	/// Same limits as CheckBorders, applied to a target position instead of the current one, and
	/// only on the side matching the sign of dir. A zero component leaves that axis unclamped.
	/// </summary>
	Vector3 FindBorderPos( Vector2 original, Vector2 mapPos, Vector2 dir ) {
		
		float topBorder = -(Interface.Instance.UIHeight * 0.5f) + BottomOffset;
		float bottomBorder = (Interface.Instance.UIHeight * 0.5f);
		
		float leftBorder = -(Interface.Instance.UIWidth * 0.5f);
		float rightBorder = (Interface.Instance.UIWidth * 0.5f);
		
		float width = MapSize.x * 0.5f * Scale;
		float height = MapSize.y * 0.5f * Scale;
		Vector3 mapPosition = mapPos;
		if ( dir.y > 0) {
			if ( mapPos.y-height >= topBorder ) {
				mapPosition = new Vector3( mapPos.x, topBorder + height );
				Debug.Log( "Out of Screen");
			}
		}else if ( dir.y < 0 ) {
			if ( mapPos.y + height <= bottomBorder ) {
				mapPosition = new Vector3( mapPos.x, bottomBorder - height );
				Debug.Log( "Out of Screen");
			}
		}
		mapPos = mapPosition;
		
		if ( dir.x > 0 ) {
			if ( mapPos.x - width >= leftBorder ) {
				mapPosition= new Vector3( leftBorder+width, mapPos.y );
				Debug.Log( "Out of Screen");
			}
		}else if ( dir.x < 0 ) {
			if ( mapPos.x + width <= rightBorder ) {
				mapPosition = new Vector3( rightBorder - width, mapPos.y );
				Debug.Log( "Out of Screen");
			}
		}
		return mapPosition;
	}

	/// <summary>
	/// The dir argument is replaced by the ScrollRect's velocity. A speed above
	/// MainController.ScrollSencity cancels the pending tap. Clamping is then applied only on the
	/// side the map is moving towards.
	/// </summary>
	public void OnScroll(Vector2 dir) {
		dir = MapScroll.velocity;

		if ( dir.magnitude > MainController.ScrollSencity ) {
			AllowPress = false;
		}

		float topBorder = -(Interface.Instance.UIHeight * 0.5f) + BottomOffset;
		float bottomBorder = (Interface.Instance.UIHeight * 0.5f);
		
		float leftBorder = -(Interface.Instance.UIWidth * 0.5f);
		float rightBorder = (Interface.Instance.UIWidth * 0.5f);
		
		float width = MapSize.x * 0.5f * Scale;
		float height = MapSize.y * 0.5f * Scale;
		Vector3 mapPosition = ScrollObject.transform.localPosition;
		
		if ( dir.y > 0 ) {
			if ( mapPosition.y-height >= topBorder ) {
				ScrollObject.transform.localPosition = new Vector3( mapPosition.x, topBorder + height );
			}
		} else if ( dir.y < 0 ) {
			if ( mapPosition.y + height <= bottomBorder ) {
				ScrollObject.transform.localPosition = new Vector3( mapPosition.x, bottomBorder - height );
			}
		}
		
		mapPosition = ScrollObject.transform.localPosition;
		
		if ( dir.x > 0 ) {
			if ( mapPosition.x - width >= leftBorder ) {
				ScrollObject.transform.localPosition = new Vector3( leftBorder+width, mapPosition.y );
			}
		} else if ( dir.x < 0 ) {
			if ( mapPosition.x + width <= rightBorder ) {
				ScrollObject.transform.localPosition = new Vector3( rightBorder - width, mapPosition.y );
			}
		}
	}

	void Update ()
	{
		// On mobile, taps are allowed only while exactly one touch is down. On desktop, a new left
		// click re-enables them after a drag or zoom cleared the flag.
		if (Application.isMobilePlatform) {
			if (Input.touchCount == 1)
				AllowPress = true;
			else
				AllowPress = false;
		} else if (Input.GetMouseButtonDown(0))
			AllowPress = true;
	}
	
	public void NormalizeMapPosition() {
		ScrollObject.transform.localPosition = NormalizePosition (ScrollObject.transform.localPosition);
	}

    void FixedUpdate() {
        
        // Checks the closest active city against ScreenRect using its world x and y. The arrow
        // shows only when that city is off the rectangle and no tutorial is running.
        Building target = GetClosestActiveCity();
        if (target != null && !TutorialController.InProgress) {
            Vector3 pos = target.transform.position;
            
            if (!ScreenRect.Contains(pos)) {
                CompasArrow.UpdatePosition(pos);  
                CompasArrow.SetVisible(true );
            } else {
                CompasArrow.SetVisible(false);
            }
        } else {
            CompasArrow.SetVisible(false);
        }
    }

	/// <summary>
	/// Returns the clamped position without moving anything. Each test reads the result of the one
	/// before it.
	/// </summary>
	public Vector3 NormalizePosition (Vector3 mapPos) {
		
		float topBorder = -(Interface.Instance.UIHeight * 0.5f) + BottomOffset;
		float bottomBorder = (Interface.Instance.UIHeight * 0.5f);
		
		float leftBorder = -(Interface.Instance.UIWidth * 0.5f);
		float rightBorder = (Interface.Instance.UIWidth * 0.5f);
		
		float width = MapSize.x * 0.5f * Scale;
		float height = MapSize.y * 0.5f * Scale;
		
		if ( mapPos.y-height >= topBorder ) {
			mapPos = new Vector3( mapPos.x, topBorder + height );
		}
		
		if ( mapPos.y + height <= bottomBorder ) {
			
			mapPos = new Vector3( mapPos.x, bottomBorder - height );
		}
		
		if ( mapPos.x - width >= leftBorder ) {
			
			mapPos= new Vector3( leftBorder+width, mapPos.y );
		}
		
		if ( mapPos.x + width <= rightBorder ) {
			
			mapPos = new Vector3( rightBorder - width, mapPos.y );
		}
		return mapPos;
	}

	/// <summary>
	/// Raycasts through every EventSystem raycaster at the mouse position and returns the first
	/// hit, in RaycastAll's order, that carries a MapObject.
	/// </summary>
	GameObject GetSelectedObject () {
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = Input.mousePosition;
		
		List<RaycastResult> hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll( pointer, hits );
		
		foreach( RaycastResult r in hits ) {
			if(r.gameObject.GetComponent<MapObject>()) {
				return r.gameObject;
			}
		}
		return null;
	}

	public void OnPress () {
        // Runs on every press, even when the tap itself is ignored.
        ManagePanel.Instance.HideButtons(true);
        if (AllowPress ) {
			
			GameObject obj = GetSelectedObject();
			if ( obj != null ) {
				obj.GetComponent<MapObject>().OnPress();
			}
		}
	}
}
