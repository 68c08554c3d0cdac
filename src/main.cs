/*
 * Drives an AR session whose scan mode is chosen through ShowScene, a numeric string parsed into
 * ArScanTargetType. Each hrTrackEff on TrackEffHandler ties a tracking handler to an effect and a
 * mode. Start subscribes to their found and lost events, and OnMyTrackFound reacts only when the
 * component is enabled and matches the current mode. Update then keeps each mode's UI, effects and
 * video in step, and offers a retry button after 12 seconds without tracking. The isTracking flag
 * and the lastRetryTrackTime timestamp are shared across these paths, and SetArState pauses or
 * resumes Vuforia.
 */
using static Config;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

public class main : Singleton<main>
{
    public GameObject TrackEffHandler;

    hrTrackEff[] arrTrackEff;
    public Button[] arrBtnIcon;
    public VideoPlayer player;
    ArScanTargetType nowArScanTargetType;

    public Button[] btns_backStart;
    float lastIconNameShowTime;
    float lastRetryTrackTime;
    bool isTracking;
    protected override void Awake()
    {
        base.Awake();
        // Gives the object the fixed name main, whatever it is called in the scene.
        this.gameObject.name = "main";
    }
    // Use this for initialization
    void Start () {
        // Every hrTrackEff on that one object; the event listeners below report a component's
        // index in this array.
        arrTrackEff = TrackEffHandler.GetComponents<hrTrackEff>();
        for (int i = 0; i < arrTrackEff.Length; i++)
        {
            int idx = i;
            arrTrackEff[i].hrEvent.onTrackingFound.AddListener(()=> {
                OnMyTrackFound(idx);
            });
            arrTrackEff[i].hrEvent.onTrackingLost.AddListener(() => {
                OnMyTrackLost(idx);
            });
        }
        Debug.Log("==================================get eff handler:" + arrTrackEff.Length);

        
        // The pano and its behaviour start off; OnMyTrackFound turns them on in the DiXing mode.
        TryActiveGo(Pano.Instance.goPano, false);
        Pano.Instance.enabled = false;
        hideAllEff();

        for (int i = 0; i < arrBtnIcon.Length; i++)
        {
            if (arrBtnIcon[i] != null)
            {
                int idx = i;
                arrBtnIcon[i].onClick.AddListener(()=> {
                    showIconNameBtn(arrBtnIcon[idx]);
                });
            }
        }

        foreach (var item in btns_backStart)
        {
            item.onClick.AddListener(BackToStart);
        }

        player.Prepare();
        SetFocusMode();
        // The AR camera and tracker stay paused until ShowScene picks a scan mode.
        SetArState("0");
    }

    /// <summary>
    /// -2 is the value kept when player.time is past the last entry of time.
    /// </summary>
    int tempPlayerMode = -2;
    /// <summary>
    /// Paired lookup tables for the DiXing video, 15 entries each: mode[i] applies while
    /// player.time is below time[i] and at or above the previous entry. For example, at 4.0 s the
    /// first larger time is 4.4 at index 3, giving -1; at 5.0 s it is 5.4 at index 4, giving 1.
    /// </summary>
    float[] time = { 1, 3.2f, 3.8f, 4.4f, 5.4f, 40.6f, 41.3f, 41.9f , 42.9f,47.3f,47.9f,49.9f,50.9f,54.3f , 54.8f };
    int[] mode =  {   0   , 0   , -1  , -1  , 1    , 1    ,- 1   , - 1    , 2 , 2 ,- 1 ,- 1 , 3 , 3 , - 1};
    // Update is called once per frame
    void Update () {
        switch (nowArScanTargetType)
        {
            case ArScanTargetType.Null:
                break;
            case ArScanTargetType.Start:
                // Start returns before the shared block, so the scan tip, the retry button and the
                // retry timer are not touched on the start screen.
                return;
            case ArScanTargetType.YiBiao:
                for (int i = 0; i < arrTrackEff.Length; i++)
                {
                    if (arrTrackEff[i].type == nowArScanTargetType  &&  arrTrackEff[i].hrEvent.IsTraceking) {
                        // Shows the icon panel if it is fully transparent or inactive; isTracking,
                        // once set here, stays true until ShowScene or BackToStart.
                        if (UIControl.Instance.cg_icon.alpha == 0 ||!UIControl.Instance.cg_icon.gameObject.activeSelf)
                        {
                            UIControl.ShowCg(UIControl.Instance.cg_icon, 0.3f);
                        }
                        isTracking = true;
                    }
                }

                // Auto-hides the icon name popup two seconds after showIconNameBtn stamped
                // lastIconNameShowTime; the check waits for alpha to be exactly 1.
                if (UIControl.Instance.cg_iconNameBtn.alpha == 1)
                {
                    if (Time.time - lastIconNameShowTime > 2)
                    {
                        UIControl.HideCg(UIControl.Instance.cg_iconNameBtn, 0.3f);
                    }
                }

                break;
            case ArScanTargetType.KongLv:
                for (int i = 0; i < arrTrackEff.Length; i++)
                {
                    // Only enabled components count here, unlike YiBiao and DiXing; the slider is
                    // refilled to its maximum each time it reappears.
                    if (arrTrackEff[i].enabled && arrTrackEff[i].type == nowArScanTargetType && arrTrackEff[i].hrEvent.IsTraceking) {
                        if (arrTrackEff[i].goEff && !arrTrackEff[i].goEff.activeSelf)
                        {
                            TryActiveGo(arrTrackEff[i].goEff);
                        }
                        if (UIControl.Instance.cg_slider.alpha == 0 || !UIControl.Instance.cg_slider.gameObject.activeSelf)
                        {
                            UIControl.Instance.slider.value = UIControl.Instance.slider.maxValue;
                            UIControl.ShowCg(UIControl.Instance.cg_slider, 0.3f);
                        }
                        // FollowGo does not check for null, so a KongLv component needs a goEff.
                        FollowGo(arrTrackEff[i].goEff, arrTrackEff[i].hrEvent.gameObject);
                        isTracking = true;
                    }
                }
                break;
            case ArScanTargetType.DiXing:
                for (int i = 0; i < arrTrackEff.Length; i++)
                {
                    if (arrTrackEff[i].type == nowArScanTargetType && arrTrackEff[i].hrEvent.IsTraceking)
                    {
                        if (Pano.Instance.goPano != null && !Pano.Instance.goPano.gameObject.activeSelf)
                        {
                            TryActiveGo(Pano.Instance.goPano);
                        }

                        if (!player.isPlaying)
                        {
                            player.Play();
                        }

                        isTracking = true;
                    }
                }

                // Maps the current video time to a mode through the time and mode tables;
                // ChangeDixingMode runs only when the result differs from UIControl's current
                // mode, not every frame.
                if (isTracking)
                {
                    tempPlayerMode = -2;
                    for (int i = 0; i < time.Length; i++)
                    {
                        if(player.time < time[i])
                        {
                            tempPlayerMode = mode[i];
                            break;
                        }
                    }

                    if (UIControl.Instance.DixingModeIdx != tempPlayerMode)
                    {
                        UIControl.Instance.ChangeDixingMode(tempPlayerMode);
                    }
                }

                break;
            default:
                break;
        }

        // Reached after the per-mode work by every mode but Start, including Null. The scan tip
        // and the retry button are hidden only when fully visible, and the focus button only in
        // DiXing.
        if (isTracking)
        {
            if (UIControl.Instance.cg_scanTip.alpha == 1)
            {
                UIControl.HideCg(UIControl.Instance.cg_scanTip, 0.3f);
            }

            if (UIControl.Instance.btn_retry.image.color.a == 1)
            {
                UIControl.HideBtn(UIControl.Instance.btn_retry, 0f);
            }

            if (nowArScanTargetType == ArScanTargetType.DiXing)
            {
                if (UIControl.Instance.btn_focus.image.color.a == 1)
                {
                    UIControl.HideBtn(UIControl.Instance.btn_focus, 0.3f);
                }
            }
          
        }
        else
        {
            // Twelve seconds without tracking since lastRetryTrackTime was last reset, checked
            // only while the retry button is inactive. In KongLv it also takes down the effects
            // and the slider that stayed up after the target was lost.
            if (Time.time - lastRetryTrackTime>12 && !UIControl.Instance.btn_retry.gameObject.activeSelf)
            {
                if (nowArScanTargetType == ArScanTargetType.KongLv)
                {
                    for (int i = 0; i < arrTrackEff.Length; i++)
                    {
                        TryActiveGo(arrTrackEff[i].goEff, false);
                    }
                    UIControl.HideCg(UIControl.Instance.cg_slider, 0f);
                }

                UIControl.ShowBtn(UIControl.Instance.btn_retry, 0.3f);
            }
        }
    }

    public void ShowScene(string idxValue)
    {
        // int.Parse throws on a non-numeric string; a number outside ArScanTargetType falls to the
        // else branch, which hides every target and effect but keeps the current mode.
        int idx = int.Parse(idxValue);
        if (System.Enum.IsDefined(typeof(ArScanTargetType), idx))
        {
            nowArScanTargetType = (ArScanTargetType)idx;
            Debug.Log("changARScanMode:" + nowArScanTargetType);
            hideAllEff();
            isTracking = false;
            // Restarts the 12-second window before the retry button appears.
            lastRetryTrackTime = Time.time;
            TryActiveGo(Pano.Instance.goPano, false);
            switch (nowArScanTargetType)
            {
                case ArScanTargetType.Null:
                    break;
                case ArScanTargetType.Start:
                    SetArState("0");
                    UIControl.Instance.changUiState(UIControl.UiState.start);
                    break;
                case ArScanTargetType.YiBiao:
                    SetArState("1");
                    UIControl.Instance.changUiState(UIControl.UiState.scanBiao);
                    // YiBiao has its own prompt, while KongLv and DiXing show the same text.
                    UIControl.Instance.textScanTip.text = "请对准仪表盘位置扫描";
                    break;
                case ArScanTargetType.KongLv:
                    SetArState("1");
                    UIControl.Instance.changUiState(UIControl.UiState.scanShan);
                    UIControl.Instance.textScanTip.text = "请对准整体中控位置扫描";
                    break;
                case ArScanTargetType.DiXing:
                    SetArState("1");
                    UIControl.Instance.changUiState(UIControl.UiState.scanRoad);
                    UIControl.Instance.textScanTip.text = "请对准整体中控位置扫描";
                    break;

                default:
                    break;
            }

            // Two passes: the first disables every component and deactivates each handler object,
            // the second enables only those of the new mode. A handler referenced by several
            // components therefore ends active if any of them matches.
            for (int i = 0; i < arrTrackEff.Length; i++)
            {
                arrTrackEff[i].enabled = false;
                TryActiveGo(arrTrackEff[i].hrEvent.gameObject, false);
            }

            for (int i = 0; i < arrTrackEff.Length; i++)
            {
                if (arrTrackEff[i].type == nowArScanTargetType)
                {
                    arrTrackEff[i].enabled = true;
                    TryActiveGo(arrTrackEff[i].hrEvent.gameObject);
                }
            }
        }
        else
        {
            for (int i = 0; i < arrTrackEff.Length; i++)
            {
                TryActiveGo(arrTrackEff[i].hrEvent.gameObject, false);
                TryActiveGo(arrTrackEff[i].goEff, false);
            }
        }
    }

    void BackToStart()
    {
        SetArState("0");
        for (int i = 0; i < arrTrackEff.Length; i++)
        {
            // Cleared here because a handler only clears its own flag on a lost event.
            arrTrackEff[i].hrEvent.IsTraceking = false;
        }
        nowArScanTargetType = ArScanTargetType.Start;
        for (int i = 0; i < arrTrackEff.Length; i++)
        {
            arrTrackEff[i].enabled = false;
            TryActiveGo(arrTrackEff[i].hrEvent.gameObject, false);
        }
        hideAllEff();
        isTracking = false;
        lastRetryTrackTime = Time.time;
        TryActiveGo(Pano.Instance.goPano, false);
        Pano.Instance.enabled = false;
        // Rewinds and pauses, so the next DiXing session starts the video from 0.
        player.time = 0;
        player.Pause();
        UIControl.Instance.changUiState(UIControl.UiState.start);

        // On Android, calls UnityBackToAndroid with the argument msg on the current activity taken
        // from UnityPlayer; the using blocks dispose both Java references.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call("UnityBackToAndroid", "msg");
            }
        }
    }
    /// <summary>
    /// Any string other than "1" pauses. "1" resumes Vuforia, starts the camera, starts the object
    /// tracker if there is one, and then reapplies the focus mode; stopping runs in the opposite
    /// order.
    /// </summary>
    public void SetArState(string start="1")
    {
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (start== "1")
        {
            VuforiaUnity.OnResume();
            CameraDevice.Instance.Start();
            if (tracker != null)
            {
                tracker.Start();
            }
            SetFocusMode();
        } else
        {
            VuforiaUnity.OnPause();
            CameraDevice.Instance.Stop();
            if (tracker != null)
            {
                tracker.Stop();
            }
        }
    }

    void showIconNameBtn(Button btn)
    {
        // The sprite's name is the key; the popup shows and its 2-second timer starts only when
        // IconInfo accepts it.
        if(IconInfo.Instance.showIconInfo(btn.image.sprite.name))
        {
            lastIconNameShowTime = Time.time;
            UIControl.Instance.ShowIconNameBtn(btn);
        }
    }
    /// <summary>
    /// Hides the retry button, shows the scan tip again and restarts the 12-second timer.
    /// </summary>
    public void RetryScan()
    {
        UIControl.HideBtn(UIControl.Instance.btn_retry, 0.3f);
        UIControl.ShowCg(UIControl.Instance.cg_scanTip, 0.3f);
        lastRetryTrackTime = Time.time;
        SetFocusMode();
    }
    public void SetFocusMode()
    {
        // && stops at the first mode the camera accepts, trying continuous auto, then infinity,
        // then trigger auto. Normal is set only when all three fail, and its result is not
        // checked.
        if (!CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO)
            && !CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_INFINITY)
            && !CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO))
        {
            CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        }
    }
    private void OnMyTrackFound(int idx)
    {
        Debug.LogFormat("=====found:{0},type:{1},nowType:{2}", idx, arrTrackEff[idx].type, nowArScanTargetType);
        // Events from disabled components or from other modes are ignored, so a target of another
        // mode can't change the scene.
        if (arrTrackEff[idx].enabled && arrTrackEff[idx].type == nowArScanTargetType)
        {
            Debug.LogFormat("=====found type is right:{0},type:{1},nowType:{2},name:{3}", idx, arrTrackEff[idx].type, nowArScanTargetType, arrTrackEff[idx].hrEvent.name);
            arrTrackEff[idx].hrEvent.IsTraceking = true;
            // All effects go off first, so only the one for this target is turned on below.
            hideAllEff();
            isTracking = true;
            lastRetryTrackTime = Time.time;
            UIControl.HideCg(UIControl.Instance.cg_scanTip, 0f);
            UIControl.HideBtn(UIControl.Instance.btn_retry, 0f);
            switch (nowArScanTargetType)
            {
                case ArScanTargetType.Null:
                    break;
                case ArScanTargetType.Start:
                    break;
                case ArScanTargetType.YiBiao:
                    // YiBiao and DiXing pause the AR camera once found; KongLv keeps it running,
                    // and Update keeps following the target.
                    SetArState("0");
                    TryActiveGo(arrTrackEff[idx].goEff);
                    UIControl.HideBtn(UIControl.Instance.btn_focus, 0.3f);
                    UIControl.ShowCg(UIControl.Instance.cg_icon, 0.3f);
                    break;
                case ArScanTargetType.KongLv:
                    TryActiveGo(arrTrackEff[idx].goEff);
                    // Snaps the effect onto the target, so the easing by FollowGo in Update starts
                    // from the target pose rather than the effect's old position.
                    TrySetPosAndRotBy(arrTrackEff[idx].goEff, arrTrackEff[idx].hrEvent.gameObject);
                    if (UIControl.Instance.cg_slider.alpha!=1)
                    {
                        UIControl.Instance.slider.value = UIControl.Instance.slider.maxValue;
                        UIControl.ShowCg(UIControl.Instance.cg_slider, 0.3f);
                    }
                    break;
                case ArScanTargetType.DiXing:
                    SetArState("0");
                    Pano.Instance.enabled = true;
                    Pano.Instance.ResetPano();
                    // The video is rewound and the mode set to -1 only when the pano was inactive;
                    // finding the target again while the pano is shown resumes the video where it
                    // was.
                    if (Pano.Instance.goPano != null&& !Pano.Instance.goPano.gameObject.activeSelf)
                    {
                        TryActiveGo(Pano.Instance.goPano);
                        player.time = 0;
                        UIControl.Instance.ChangeDixingMode(-1);
                    }

                    player.Play();
                    UIControl.HideBtn(UIControl.Instance.btn_focus, 0.3f);
                    UIControl.ShowCg(UIControl.Instance.cg_dixing, 0.3f);
                    break;
                default:
                    break;
            }

        }
    }
    private void OnMyTrackLost(int idx)
    {
        // Only KongLv reacts to loss; in the other modes the content stays up and isTracking stays
        // true.
        if (nowArScanTargetType == ArScanTargetType.KongLv)
        {
            if (arrTrackEff[idx].type == nowArScanTargetType)
            {
                isTracking = false;
            }
        }
    }

    private void hideAllEff()
    {
        for (int i = 0; i < arrTrackEff.Length; i++)
        { 
            TryActiveGo(arrTrackEff[i].goEff, false);
        }
    }

    /// <summary>
    /// Null-checked activation helpers; the overloads take a GameObject or a Transform.
    /// </summary>
    private void TryActiveGo(GameObject go, bool active=true)
    {
        if (go!=null)
        {
            go.SetActive(active);
        }
    }
    private void TryActiveGo(Transform go, bool active = true)
    {
        if (go != null)
        {
            go.gameObject.SetActive(active);
        }
    }

    private void FollowGo(GameObject go, GameObject target)
    {
        // Moves deltaTime × 10 of the remaining distance and deltaTime × 5 of the rotation gap per
        // frame, about 17% and 8% at 60 fps.
        go.transform.position = Vector3.Lerp(go.transform.position, target.transform.position, Time.deltaTime * 10);
        go.transform.rotation = Quaternion.Lerp(go.transform.rotation, target.transform.rotation, Time.deltaTime * 5);
    }
    private void TrySetPosAndRotBy(GameObject go, GameObject target)
    {
        // Unity's object bool check, so a null or destroyed object skips the copy.
        if (go && target)
        {
            go.transform.position = target.transform.position;
            go.transform.rotation = target.transform.rotation;
        }
    }
}
