/*
 * Draws a minimap in UI space from world positions. Awake publishes the instance through a static
 * field, which Register and UnRegister use to keep the enemy list, one marker per enemy and
 * spawnEnemies.enemiesCM in step. Each frame Update centres on the followed object in the small
 * view or on MapCenter in the full view. It maps world X/Z offsets times Zoom onto UI X/Y for the
 * storm circle, arrow, map image and markers. ShowMap toggles between the two views.
 */
using CoverShooter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMapScript : MonoBehaviour
{
    [SerializeField]
    private RectTransform Arrow;

    [SerializeField]
    private GameObject EnemyPoint;

    static MiniMapScript instance;

    public SpawnEnemies spawnEnemies;

    [SerializeField]
    private RectTransform stormCircle;

    [SerializeField]
    private GameObject stormBG;

    [SerializeField]
    private Transform StormCylinder;

    /// <summary>
    /// World-to-UI factor: at 0.1, ten world units become one UI unit.
    /// </summary>
    [SerializeField]
    float Zoom=0.1f;

    /// <summary>
    /// enemies[i] is drawn by enemyPoints[i]; Register and UnRegister keep both lists the same
    /// length.
    /// </summary>
    public List<Transform> enemies = new List<Transform>();

    List<Transform> enemyPoints = new List<Transform>();

    [SerializeField]
    private RectTransform Map;

    RectTransform rt;

    float mapX, mapY;

    bool StormAvailable;

    private void Awake()
    {
        instance = this;
        rt = GetComponent<RectTransform>();
        var size = rt.sizeDelta;
        // Half the panel size minus a 5 unit margin bounds the markers in the small view; a 122
        // unit panel gives mapX = 56. Computed once, before ShowMap changes sizeDelta.
        mapX = size.x / 2 - 5;
        mapY = size.y / 2 - 5;
    }

    /// <summary>
    /// Needs Awake to have run, since instance is assigned there.
    /// </summary>
    public static void Register(Transform enemy)
    {
        instance.enemies.Add(enemy);
        instance.enemyPoints.Add(Instantiate(instance.EnemyPoint,instance.transform).transform);
        instance.spawnEnemies.enemiesCM.Add(enemy.GetComponent<CharacterMotor>());
    }

    public static void UnRegister(Transform enemy)
    {
        if (instance.enemies.Contains(enemy))
        {
            instance.enemies.Remove(enemy);
            // Removes the last marker rather than one tied to this enemy. Markers are identical
            // and Update repositions marker i from enemies[i] every frame, so only the count
            // matters.
            var ePoint = instance.enemyPoints[instance.enemyPoints.Count - 1];
            instance.enemyPoints.RemoveAt(instance.enemyPoints.Count - 1);
            Destroy(ePoint.gameObject);
            instance.spawnEnemies.enemiesCM.Remove(enemy.GetComponent<CharacterMotor>());
        }
    }

    ThirdPersonCamera tpc;


    // Use this for initialization
    void Start()
    {
        tpc = IngameManager.instance.Camera;

        int mode = PlayerPrefs.GetInt("Mode", 1);
        // The storm is shown only in modes 1 and 5; otherwise StormAvailable stays false and
        // Update never reads StormCylinder.
        if (mode == 1 || mode == 5)
        {
            stormCircle.gameObject.SetActive(true);
            stormBG.SetActive(true);
            StormCylinder = IngameManager.instance.StormCylinder;
            StormAvailable = true;
        }
        else
        {
            stormCircle.gameObject.SetActive(false);
            stormBG.SetActive(false);
        }
    }
    bool fullMap = false;

    Transform MapMask;
    Vector3 rtPos;
    private Vector3 savedLocalScale;

    [SerializeField]
    private GameObject FullMapOff;

    /// <summary>
    /// Full view: Map leaves its masking parent so it is no longer clipped, and the panel is scaled
    /// to 2/3, resized to 720 and centred on screen. It then moves after FullMapOff so it draws
    /// above it. The other branch restores rtPos, MapMask and savedLocalScale and a 122 unit panel
    /// (244/2 in integer math).
    /// </summary>
    public void ShowMap()
    {
        if (!fullMap)
        {
            fullMap = true;
            rtPos = rt.anchoredPosition;
            FullMapOff.transform.SetAsLastSibling();
            FullMapOff.SetActive(true);
            MapMask = Map.parent;
            Map.SetParent(transform.parent);
            float fullMapScale = 0.6666667f;
            Map.localScale = new Vector3(fullMapScale, fullMapScale, fullMapScale);
            var mapColor = Map.GetComponent<Image>().color;
            mapColor.a = 1;
            Map.GetComponent<Image>().color = mapColor;
            savedLocalScale = transform.localScale;
            transform.localScale = new Vector3(fullMapScale, fullMapScale, fullMapScale);
            rt.sizeDelta = new Vector2(720, 720);
            var imageColor = GetComponent<Image>().color;
            imageColor.a = 0;
            GetComponent<Image>().color = imageColor;
            stormBG.transform.localScale = Vector3.one;
            Arrow.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            transform.position = new Vector3(Screen.width / 2, Screen.height / 2);
            transform.SetAsLastSibling();
        }
        else
        {
            rt.anchoredPosition = rtPos;
            Arrow.localScale = new Vector3(1f, 1f, 1f);
            rt.sizeDelta = new Vector2(244/2, 244/2);
            Map.SetParent(MapMask);
            Map.localScale = Vector3.one;
            var mapColor = Map.GetComponent<Image>().color;
            mapColor.a = 96f / 255;
            Map.GetComponent<Image>().color = mapColor;
            transform.localScale = savedLocalScale;
            var imageColor = GetComponent<Image>().color;
            imageColor.a = 0.18f;
            stormBG.transform.localScale = new Vector3(0.917f, 0.917f, 0.917f);
            GetComponent<Image>().color = imageColor;
            
            FullMapOff.SetActive(false);
            fullMap = false;
        }
    }

    Transform Target;
    Vector3 TargetPos;
    /// <summary>
    /// World point drawn at the centre of the map image and used as the view centre in the full
    /// map.
    /// </summary>
    Vector3 MapCenter = new Vector3(278, 0, 278);
    Vector3 rotation = Vector3.zero;
    Vector3 pos = Vector3.zero;
    Vector3 pos2 = Vector3.zero;

    Vector3 spos = Vector3.zero;

    float scale;
    Transform enemy;

    // Update is called once per frame
    void Update()
    {
        // Follows the camera target and falls back to the plane when the camera has none.
        if (tpc.Target)
        {
            Target = tpc.Target.transform;
        }
        else
        {
            Target = IngameManager.instance.Plane;
        }
        if (!fullMap)
        {
            TargetPos = Target.position;
        }else
        {
            TargetPos = MapCenter;
        }

        if (StormAvailable)
        {
            // Only the horizontal offset moves the circle, and its scale copies the cylinder's X
            // scale without applying Zoom.
            pos = (StormCylinder.transform.position - TargetPos) * Zoom;
            spos.x = pos.x;
            spos.z = 0;
            spos.y = pos.z;
            stormCircle.localPosition = spos;
            scale = StormCylinder.localScale.x;
            stormCircle.localScale = Vector3.one * scale;
        }

        // World yaw turns clockwise seen from above while UI Z rotation turns counter-clockwise,
        // hence the minus sign.
        rotation.z = -Target.rotation.eulerAngles.y;
        Arrow.rotation = Quaternion.Euler(rotation);
        // In the small view TargetPos equals the target's position, so the arrow stays at the
        // centre; only in the full view does it move.
        pos = (Target.position - TargetPos) * Zoom;
        pos2.x = pos.x;
        pos2.z = pos.y;
        pos2.y = pos.z;
        Arrow.localPosition = pos2;
        pos = (MapCenter - TargetPos) * Zoom;
        pos2.x = pos.x;
        pos2.z = pos.y;
        pos2.y = pos.z;
        Map.localPosition = pos2;

        for (int i = 0; i < enemies.Count; i++)
        {
            enemy = enemies[i];
            // World X maps to UI X, world Z to UI Y and height to UI Z. With Zoom 0.1, a target at
            // (80,0,20) and an enemy at (100,5,50) give an offset of (20,5,30), scaled to
            // (2,0.5,3) and placed at (2,3,0.5).
            pos = (enemy.position - TargetPos) * Zoom;
            pos2.x = pos.x;
            pos2.z = pos.y;
            pos2.y = pos.z;

            // Only the small view clamps, so far enemies sit on the panel edge; with mapX 56, x =
            // 80 becomes 56.
            if (!fullMap)
            {
                if(pos2.x<-mapX)
                {
                    pos2.x = -mapX;
                }
                if (pos2.x > mapX)
                {
                    pos2.x = mapX;
                }
                if (pos2.y < -mapY)
                {
                    pos2.y = -mapY;
                }
                if (pos2.y > mapY)
                {
                    pos2.y = mapY;
                }
            }

            enemyPoints[i].localPosition = pos2;
        }
    }
}
