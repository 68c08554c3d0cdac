/*
 * Animates a car scene. Each frame, the wheels are dropped onto the ground by downward raycasts
 * from their anchors. The car body is turned toward a heading and tilt computed from three wheel
 * contact points, and the wheels and the earth object spin by a shared speed. A single-finger drag
 * orbits the front camera, which then aims at allCarEff. Mode buttons call changRoad, which swaps
 * the active road by fading materials and toggling colliders; Start selects mode 0 before the
 * first frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class effCarRun: MonoBehaviour {
    public GameObject allCarEff;
    public GameObject frontCamRot;
    public Camera frontCam;
    public Transform[] lunPos;
    public Transform[] lun;
    public Transform car;
    public Transform earth;
    public Collider[] roadCollider;
    public GameObject[] road;
    public float frontR;
    public float sideR;
    public Button[] btn_modes;
    public Image img_modeHightlight;
    public Text txt_modeName;
    
    public Vector3 lunOffset = new Vector3(0, 1, 0);
    Ray ray;
    RaycastHit hitInfo;
    public float speed = 0.3f;
    public float lunSpeedScale=65;
    public float rScale = 1;
    public float maxLunOffset = 0.5f;

    /// <summary>
    /// Display names by mode; changRoad reads them with the road index, so this needs at least as
    /// many entries as road.
    /// </summary>
    string[] modeName = { "普通驾驶模式", "草地/砂砾/雪地模式", "沙地模式", "泥沼/车辙模式" };
    /// <summary>
    /// Per-wheel ground positions; Update writes one entry per lunPos element, so lunPos and lun
    /// must be the same length and hold at most four entries.
    /// </summary>
    public Vector3[] pos = new Vector3[4];

    Touch touch;
    Vector3 camAngle;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < btn_modes.Length; i++)
        {
            // Copy of i, so each listener passes its own button index rather than the final loop
            // value.
            int idx = i;
            btn_modes[i].onClick.AddListener(() => {
                changRoad(idx);
            });
        }
        changRoad(0);
        camAngle = new Vector3(20, -30, 0);
        frontCamRot.transform.localEulerAngles = camAngle;
    }
    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < lunPos.Length; i++)
        {
            ray = new Ray(lunPos[i].position, Vector3.down);
            // Only ground within maxLunOffset below the anchor counts; on a miss the wheel stays
            // at its anchor, so it never drops further than that distance.
            if (Physics.Raycast(lunPos[i].position, Vector3.down, out hitInfo, maxLunOffset))
            {
                pos[i] = hitInfo.point + lunOffset;
            }
            else
            {
                pos[i] = lunPos[i].position;
            }
            lun[i].position = pos[i];
            // Spin is a fixed angle per frame, speed times lunSpeedScale, e.g. 0.3 × 65 = 19.5
            // degrees, so it depends on frame rate.
            lun[i].Rotate(Vector3.right, speed * lunSpeedScale);
            
        }
        Debug.DrawLine(pos[0], pos[1],Color.red);
        // Heading angle from wheel 0 to wheel 1 in the ground plane; the 90 degree subtraction lines
        // it up with the car's forward axis.
        frontR = Mathf.Atan2(pos[1].x - pos[0].x, pos[1].z - pos[0].z) * Mathf.Rad2Deg;
        frontR = frontR - 90;
        // Tilt from wheel 0 to wheel 2: Atan2 of the z difference over the y difference, an angle
        // measured from the vertical in the y-z plane.
        sideR = Mathf.Atan2(pos[2].z - pos[0].z, pos[2].y - pos[0].y) * Mathf.Rad2Deg;
        Vector3 toAngle = new Vector3(sideR, frontR, 0)* rScale;
        Quaternion toQuaternion = new Quaternion();
        toQuaternion.eulerAngles = toAngle;
        // Eases deltaTime × 5 of the remaining gap per frame, roughly 8% at 60 fps, instead of
        // snapping.
        car.rotation = Quaternion.Lerp(car.rotation, toQuaternion, Time.deltaTime * 5);
        earth.Rotate(Vector3.left, speed);
        if (Input.touchCount == 1)
        {
            touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                Debug.LogFormat("Moved:{0}",touch.deltaPosition);
                camAngle = frontCamRot.transform.localEulerAngles;
                camAngle.y += touch.deltaPosition.x;
                // Yaw follows the horizontal drag at one degree per pixel; pitch moves 0.2 degrees
                // per pixel and is clamped to 0–20.
                camAngle.x = Mathf.Clamp(camAngle.x + touch.deltaPosition.y*0.2f, 0, 20);
                frontCamRot.transform.localEulerAngles = camAngle;
            }
        }

        frontCam.transform.LookAt(allCarEff.transform);
    }

    public void changRoad(int idx)
    {
        if (idx>=0&&idx<road.Length)
        {
            Debug.LogFormat("chang road{0}, text is:{1}", idx, modeName[idx]);
            txt_modeName.text = modeName[idx];
            img_modeHightlight.transform.position = btn_modes[idx].transform.position;
            for (int i = 0; i < road.Length; i++)
            {
                int roadIdx = i;
                if (i == idx)
                {
                    roadCollider[i].gameObject.SetActive(true);
                    road[i].gameObject.SetActive(true);
                    // Kills tweens on this material, including a fade-out still running from an
                    // earlier switch, so its completion callback cannot deactivate the newly
                    // chosen road.
                    DOTween.Kill(road[i].GetComponent<Renderer>().material);
                    road[i].GetComponent<Renderer>().material.DOFade(1, 0.5f);
                } else
                {
                    roadCollider[i].gameObject.SetActive(false);
                    // The old roads start fading after 0.4 s and are deactivated when the fade
                    // ends; roadIdx keeps each callback tied to its own road.
                    road[i].GetComponent<Renderer>().material.DOFade(0, 0.5f).SetDelay(0.4f).OnComplete(() => {
                        road[roadIdx].SetActive(false);
                    });
                }
            }
        }
    }
}
