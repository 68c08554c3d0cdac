// The host's part: builds the scene in code with the scripts of src/, wired as the scene's inspector would,
// runs the frames and takes the input that the phone app, the AR camera and the player's touches would give.
// Blank sprites and materials stand for the art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;

public class Scene
{
    /// <summary>
    /// Every frame run by the host advances time by this fixed step, so "wait 1" runs 1 / (1/30) =
    /// 30 frames.
    /// </summary>
    const float Step = 1f / 30;
    /// <summary>
    /// Returned for an unknown command, and for a command whose words are missing or are not
    /// numbers.
    /// </summary>
    const string Usage = "commands: send OBJECT METHOD [ARG] | see TARGET [X Y Z] | lose TARGET | click NAME | slide NAME VALUE"
        + " | release NAME | drag DX DY | gyro X Y Z | wait SECONDS | show";
    /// <summary>
    /// For these commands the second word names an object, and Run resolves it with Find before the
    /// switch, so a name that matches no active object is answered without running a frame.
    /// </summary>
    static readonly string[] Named = { "send", "click", "slide", "release" };
    /// <summary>
    /// Every GameObject made through Go, in creation order. The indexer, Find and Show search only
    /// this list, so an object created elsewhere, such as the [DOTween] updater, is never found or
    /// shown.
    /// </summary>
    readonly List<GameObject> objects = new List<GameObject>();

    public Scene()
    {
        PlayerLoop.UnloadScene();
        // The Device stub starts at LinuxPlayer. It is set to Android here, before the first frame
        // runs, so every script sees Android from its first frame on.
        Application.platform = RuntimePlatform.Android;
        var arCamera = Add<Camera>("Camera").gameObject;
        // Camera.main finds a camera by this tag.
        arCamera.tag = "MainCamera";
        arCamera.AddComponent<VuforiaBehaviour>();

        var canvas = Go("Canvas");
        var ui = Add<UIControl>("UIControl");
        ui.hrDebugTipTxt = Add<Text>("hrDebugTipTxt", canvas);
        ui.cg_start = Add<CanvasGroup>("cg_start", canvas);
        ui.cg_chufengkou = Add<CanvasGroup>("cg_chufengkou", canvas);
        ui.cg_topPartTitle = Add<CanvasGroup>("cg_topPartTitle", canvas);
        ui.text_partName = Add<Text>("text_partName", ui.cg_topPartTitle.gameObject);
        ui.cg_scanTip = Add<CanvasGroup>("cg_scanTip", canvas);
        ui.textScanTip = Add<Text>("textScanTip", ui.cg_scanTip.gameObject);
        ui.cg_icon = Add<CanvasGroup>("cg_icon", canvas);
        ui.cg_iconNameBtn = Popup(canvas);
        Add<Text>("Text", ui.cg_iconNameBtn.gameObject);
        ui.cg_iconInfo = Add<CanvasGroup>("cg_iconInfo", canvas);
        ui.bookTextIconName = Add<Text>("bookTextIconName", ui.cg_iconInfo.gameObject);
        ui.btn_bookBack = Btn("btn_bookBack", ui.cg_iconInfo.gameObject);
        // cg_slider starts inactive and fully transparent, so Find cannot reach the slider under
        // it: "slide slider 0.5" answers "no active object slider" until something activates
        // cg_slider.
        ui.cg_slider = Hide(Add<CanvasGroup>("cg_slider", canvas));
        ui.slider = Add<Slider>("slider", ui.cg_slider.gameObject);
        ui.cg_dixing = Add<CanvasGroup>("cg_dixing", canvas);
        ui.img_dixingMode = Add<Image>("img_dixingMode", ui.cg_dixing.gameObject);
        ui.txt_dixingMode = Add<Text>("txt_dixingMode", ui.cg_dixing.gameObject);
        ui.animator_dixing = Add<Animator>("animator_dixing", ui.cg_dixing.gameObject);
        // Four blank sprites, arr_sprDixingMode0 to arr_sprDixingMode3.
        ui.arr_sprDixingMode = Enumerable.Range(0, 4).Select(i => new Sprite { name = "arr_sprDixingMode" + i }).ToArray();
        ui.btn_retry = Btn("btn_retry", canvas);
        ui.btn_focus = Btn("btn_focus", canvas);

        var info = Add<IconInfo>("IconInfo");
        // Each public field of IconInfo whose name begins with icon_ gets an empty object of the
        // same name under cg_iconInfo. A field with that prefix whose type is not GameObject would
        // make SetValue throw.
        foreach (var field in typeof(IconInfo).GetFields().Where(f => f.Name.StartsWith("icon_")))
        {
            field.SetValue(info, Go(field.Name, ui.cg_iconInfo.gameObject));
        }
        info.arrCgFlash = new[] { Add<CanvasGroup>("arrCgFlash0", ui.cg_iconInfo.gameObject), Add<CanvasGroup>("arrCgFlash1", ui.cg_iconInfo.gameObject) };

        var lamps = Add<yibiao>("yibiao", canvas);
        lamps.cg_iconNameBtn = Popup(lamps.gameObject);
        lamps.text_iconNameBtn = Add<Text>("text_iconNameBtn", lamps.cg_iconNameBtn.gameObject);
        lamps.btn_backToArScan = Btn("btn_backToArScan", lamps.gameObject);
        lamps.btn_backToIcons = Btn("btn_backToIcons", lamps.gameObject);
        lamps.sprs_icon = Enumerable.Range(0, 27).Select(i => new Sprite { name = "sprs_icon" + i }).ToArray();
        // 27 buttons are laid out 9 to a row: button i sits at (i % 9, i / 9), so btns_icon10 is
        // at (1, 1, 0).
        lamps.btns_icon = Enumerable.Range(0, 27).Select(i => At(Btn("btns_icon" + i, lamps.gameObject), new Vector3(i % 9, i / 9, 0))).ToArray();
        lamps.text_infoIconName = Add<Text>("text_infoIconName", lamps.gameObject);
        lamps.text_infoIconName2 = Add<Text>("text_infoIconName2", lamps.gameObject);
        lamps.image_infoIcon = Add<Image>("image_infoIcon", lamps.gameObject);

        var panel = Btn("BtnControlCgVisible", canvas).gameObject.AddComponent<BtnControlCgVisible>();
        panel.cg_control = Hide(Add<CanvasGroup>("cg_control", canvas));

        var scenes = Add<main>("main");
        scenes.player = Add<VideoPlayer>("player");
        scenes.btns_backStart = new[] { Btn("btns_backStart0", canvas) };
        string[] icons = { "icon_abs_yellow", "icon_highdecent", "icon_seatbelt", "icon_engine" };
        // Each button's sprite takes its name from the icons list rather than from the button:
        // arrBtnIcon2 shows icon_seatbelt and sits at (2, 1, 0).
        scenes.arrBtnIcon = icons.Select((icon, i) => At(Btn("arrBtnIcon" + i, ui.cg_icon.gameObject, icon), new Vector3(i, 1, 0))).ToArray();
        // These listeners are added in code, where the scene's inspector would otherwise wire the
        // buttons.
        ui.btn_retry.onClick.AddListener(scenes.RetryScan);
        ui.btn_focus.onClick.AddListener(scenes.SetFocusMode);
        scenes.TrackEffHandler = Go("TrackEffHandler");
        // The single TrackEffHandler object gets one hrTrackEff for each of the three types. The
        // type's name (for example KongLv) serves both as the target object's name and as its
        // TrackableName, and the effect object is named goEff plus that type.
        foreach (var type in new[] { Config.ArScanTargetType.YiBiao, Config.ArScanTargetType.KongLv, Config.ArScanTargetType.DiXing })
        {
            var trackEff = scenes.TrackEffHandler.AddComponent<hrTrackEff>();
            trackEff.type = type;
            var target = Add<ImageTargetBehaviour>(type.ToString());
            target.TrackableName = type.ToString();
            trackEff.hrEvent = target.gameObject.AddComponent<hrTrackableEventHandler>();
            trackEff.goEff = Go("goEff" + type);
        }

        // The lookup depends on the loop above having made the KongLv target already. Otherwise
        // the indexer gives null and AddComponent throws.
        var vent = this["KongLv"];
        vent.AddComponent<WireframeTrackableEventHandler>();
        var wireframe = Add<Renderer>("wireframe", vent).gameObject;
        wireframe.AddComponent<Collider>();
        wireframe.AddComponent<WireframeBehaviour>();
        // goEffKongLv also exists only because of the loop above.
        var filter = this["goEffKongLv"].AddComponent<LvWang>();
        filter.feng = Add<ParticleSystem>("feng", filter.gameObject);
        // The two dust systems get constant start lifetimes of 2 and 3 seconds, and show prints
        // them as "lifetime 2" and "lifetime 3".
        filter.keli = new[] { Dust("keli0", filter, 2), Dust("keli1", filter, 3) };
        filter.lvwang = Enumerable.Range(0, 3).Select(i => Add<Renderer>("lvwang" + i, filter.gameObject)).ToArray();
        filter.gradColor.SetKeys(new[] { new GradientColorKey(new Color(0.4f, 0.3f, 0.2f), 0), new GradientColorKey(new Color(0.6f, 0.9f, 1), 1) },
            new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) });
        // The same Slider is shared with UIControl.
        filter.slider = ui.slider;
        Add<autoRotate>("fan", filter.gameObject);

        var pano = Add<Pano>("Pano");
        pano.goPano = Go("goPano").transform;
        var terrain = Add<effCarRun>("effCarRun", pano.goPano.gameObject);
        var root = terrain.gameObject;
        terrain.allCarEff = Go("car", root);
        terrain.car = terrain.allCarEff.transform;
        // The four lunPos points are spread along x at -1.5, -0.5, 0.5 and 1.5, all at height 0.4.
        terrain.lunPos = Enumerable.Range(0, 4).Select(i => At(Go("lunPos" + i, root).transform, new Vector3(i - 1.5f, 0.4f, 0))).ToArray();
        terrain.lun = Enumerable.Range(0, 4).Select(i => Go("lun" + i, root).transform).ToArray();
        terrain.earth = Go("earth", root).transform;
        terrain.road = Enumerable.Range(0, 4).Select(i => Add<Renderer>("road" + i, root).gameObject).ToArray();
        // Each collider sits on a child object of its road, so a road's transform also moves and
        // turns its collider. Every collider is 6 by 0.2 by 2.
        terrain.roadCollider = terrain.road.Select((road, i) => Add<Collider>("roadCollider" + i, road)).ToArray();
        foreach (var road in terrain.roadCollider)
        {
            road.size = new Vector3(6, 0.2f, 2);
        }
        // Road 0 lies within the wheels' reach, road 1 below it, road 2 slopes, road 3 lies higher.
        At(terrain.road[1].transform, new Vector3(0, -0.5f, 0));
        terrain.road[2].transform.localEulerAngles = new Vector3(0, 0, 5);
        At(terrain.road[3].transform, new Vector3(0, 0.2f, 0));
        terrain.btn_modes = Enumerable.Range(0, 4).Select(i => At(Btn("btn_modes" + i, root), new Vector3(i, -2, 0))).ToArray();
        terrain.img_modeHightlight = Add<Image>("img_modeHightlight", root);
        terrain.txt_modeName = Add<Text>("txt_modeName", root);
        terrain.frontCamRot = Go("frontCamRot", root);
        // frontCam sits 1 up and 5 back from frontCamRot, so turning frontCamRot swings the camera
        // around it.
        terrain.frontCam = At(Add<Camera>("frontCam", terrain.frontCamRot), new Vector3(0, 1, -5));

        // The scene has already run one frame when the first command arrives.
        PlayerLoop.RunFrame(Step);
    }

    /// <summary>
    /// The object at that name or path (its end, as "yibiao/cg_iconNameBtn"), active or not.
    /// </summary>
    public GameObject this[string path]
    {
        // Only the end of the path is matched. Because of the leading slash, "Btn" cannot match an
        // object named "xBtn". When two paths end the same way, the first one created wins:
        // "cg_iconNameBtn" gives the popup under Canvas, and only "yibiao/cg_iconNameBtn" reaches
        // the second one.
        get { return objects.FirstOrDefault(go => Path(go.transform).EndsWith("/" + path)); }
    }

    /// <summary>
    /// Runs one command, then one frame (a wait runs its frames); returns what to print.
    /// </summary>
    public string Run(string line)
    {
        // Extra spaces give no empty words. A blank line returns "" and runs no frame.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return "";
        }
        int frames = 1;
        string reply = "";
        try
        {
            // If a named command has no second word, words[1] throws IndexOutOfRangeException,
            // which is answered with Usage.
            var named = Named.Contains(words[0]) ? Find(words[1]) : null;
            if (Named.Contains(words[0]) && named == null)
            {
                return "no active object " + words[1];
            }
            switch (words[0])
            {
                case "send":
                    // The optional fourth word is passed to the method as a string, without being
                    // parsed.
                    named.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "see":
                    // A position is read only when a third word is present. "see KongLv 1 2" lacks
                    // Z and gets Usage.
                    CameraDevice.Instance.See(words[1], words.Length > 2 ? new Vector3(Number(words[2]), Number(words[3]), Number(words[4])) : (Vector3?)null);
                    break;
                case "lose":
                    CameraDevice.Instance.Lose(words[1]);
                    break;
                case "click":
                    reply = Click(named);
                    break;
                case "slide":
                    // Number reads the value with a dot as the decimal sign, whatever the
                    // machine's culture.
                    named.GetComponent<Slider>().value = Number(words[2]);
                    break;
                case "release":
                    named.GetComponent<EventTrigger>().OnPointerUp(new PointerEventData());
                    break;
                case "drag":
                    // The touch lasts only for this command's frame, because it is cleared after
                    // the frames have run.
                    Input.touches = new[] { new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(Number(words[1]), Number(words[2])) } };
                    break;
                case "gyro":
                    // Unlike a touch, the rotation rate is not cleared and stays until the next
                    // gyro command.
                    Input.gyro.rotationRate = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                    break;
                case "wait":
                    // The count is rounded from the number of steps: "wait 0.5" runs 15 frames,
                    // while "wait 0.01" rounds 0.3 down to 0 and runs none.
                    frames = (int)Math.Round(Number(words[1]) / Step);
                    break;
                case "show":
                    // Show only reports state and runs no frame.
                    return Show();
                default:
                    return Usage;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            // A malformed command runs no frame.
            return Usage;
        }
        catch (Exception e)
        {
            // A script's exception in a tap is logged, as the event system does.
            Debug.LogException(e);
        }
        // Frames still run after a script's exception has been logged, just as after a command
        // that succeeds.
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.RunFrame(Step);
        }
        // Touches from a drag are cleared here, so a later wait runs its frames with no touch.
        Input.touches = new Touch[0];
        return reply;
    }

    // A tap reaches an active, interactable button under no CanvasGroup that blocks it.
    static string Click(GameObject go)
    {
        var button = go.GetComponent<Button>();
        for (var node = go.transform; node != null; node = node.parent)
        {
            var group = node.GetComponent<CanvasGroup>();
            if (group && (!group.blocksRaycasts || !group.interactable))
            {
                button = null;
            }
        }
        if (!button || !button.interactable)
        {
            return go.name + " can't be tapped now";
        }
        button.onClick.Invoke();
        return "";
    }

    /// <summary>
    /// Prints a header line with the AR camera, the tracker and the focus mode, then the tree of
    /// every active root object in creation order. Trailing newlines are trimmed.
    /// </summary>
    string Show()
    {
        var camera = CameraDevice.Instance;
        var text = new StringBuilder().AppendFormat("AR camera: {0}, tracker {1}, focus {2}\n", camera.started ? "started" : "stopped",
            TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive ? "running" : "stopped", camera.focusMode);
        foreach (var go in objects.Where(go => go.transform.parent == null))
        {
            Show(go.transform, 0, text);
        }
        return text.ToString().TrimEnd();
    }

    static void Show(Transform node, int depth, StringBuilder text)
    {
        // An inactive object is skipped together with its whole subtree, even children that are
        // themselves active.
        if (node.gameObject.activeSelf)
        {
            text.Append(' ', depth * 2).Append(node.name).AppendLine(Describe(node));
            foreach (Transform child in node)
            {
                Show(child, depth + 1, text);
            }
        }
    }

    /// <summary>
    /// Adds one entry per recognised component, in component order, and ignores any other component
    /// type. A node with no recognised component, such as lunPos0, shows its world position and
    /// angles instead, but only when its local position or angles are not all zero. With unmoved
    /// parents that reads "at (-1.50, 0.40, 0.00) angles (0.00, 0.00, 0.00)".
    /// </summary>
    static string Describe(Transform node)
    {
        var seen = new List<string>();
        foreach (var component in node.gameObject.GetComponents<Component>())
        {
            switch (component)
            {
                case CanvasGroup group:
                    seen.Add("panel alpha " + N(group.alpha));
                    break;
                case Text text:
                    seen.Add("\"" + text.text + "\"");
                    break;
                case Image image:
                    // An Image without a sprite prints an empty name.
                    seen.Add("sprite " + image.sprite?.name + " alpha " + N(image.color.a));
                    break;
                case Slider slider:
                    seen.Add("value " + N(slider.value));
                    break;
                case Renderer renderer:
                    seen.Add("renderer " + (renderer.enabled ? "on" : "off") + " alpha " + N(renderer.material.color.a));
                    break;
                case ParticleSystem particles:
                    var lifetime = particles.main.startLifetime;
                    // A constant lifetime prints one number. Any other mode prints min..max.
                    seen.Add("lifetime " + (lifetime.mode == ParticleSystemCurveMode.Constant ? N(lifetime.constant) : N(lifetime.constantMin) + ".." + N(lifetime.constantMax)));
                    break;
                case Animator animator:
                    seen.Add("mode " + animator.GetInteger("mode"));
                    break;
                case VideoPlayer video:
                    seen.Add("video " + N((float)video.time) + " s " + (video.isPlaying ? "playing" : "paused"));
                    break;
            }
        }
        if (seen.Count == 0 && node.localPosition.magnitude + node.localEulerAngles.magnitude > 0)
        {
            seen.Add("at " + node.position + " angles " + node.rotation.eulerAngles);
        }
        return seen.Count == 0 ? "" : ": " + string.Join(", ", seen);
    }

    GameObject Find(string path)
    {
        // Unlike the indexer, only objects active in the hierarchy match. The slider is not found
        // while cg_slider is inactive, even though the slider itself is active.
        return objects.FirstOrDefault(go => go.activeInHierarchy && Path(go.transform).EndsWith("/" + path));
    }

    static string Path(Transform node)
    {
        // Recursion from the root gives, for example, "/Canvas/cg_slider/slider". Each part starts
        // with a slash, so matching with "/" + name only ever compares whole names.
        return (node.parent == null ? "" : Path(node.parent)) + "/" + node.name;
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static string N(float value)
    {
        // Keeps at most two decimals and drops trailing zeros: 0.456 prints "0.46", 1 prints "1"
        // and 0.999 prints "1".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    GameObject Go(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root.
        go.transform.parent = parent?.transform;
        // Only objects registered here can be reached by the indexer, Find and Show.
        objects.Add(go);
        return go;
    }

    T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    Button Btn(string name, GameObject parent, string sprite = null)
    {
        var go = Go(name, parent);
        // The sprite takes the given name, or the button's own name when none is given. That is
        // the name show prints after "sprite".
        go.AddComponent<Image>().sprite = new Sprite { name = sprite ?? name };
        return go.AddComponent<Button>();
    }

    // Active, so that UIControl finds its Text, but unseen and not in the way.
    CanvasGroup Popup(GameObject parent)
    {
        // Both popups get the same name, so path endings tell them apart.
        var popup = Btn("cg_iconNameBtn", parent).gameObject.AddComponent<CanvasGroup>();
        popup.alpha = 0;
        popup.blocksRaycasts = false;
        return popup;
    }

    /// <summary>
    /// The group ends up both transparent and inactive. Find cannot reach it or its children until
    /// it is activated.
    /// </summary>
    static CanvasGroup Hide(CanvasGroup group)
    {
        group.alpha = 0;
        group.gameObject.SetActive(false);
        return group;
    }

    /// <summary>
    /// Returns the same component, so it can be chained inside Select when building arrays.
    /// </summary>
    static T At<T>(T component, Vector3 localPosition) where T : Component
    {
        component.transform.localPosition = localPosition;
        return component;
    }

    ParticleSystem Dust(string name, LvWang filter, float lifetime)
    {
        var dust = Add<ParticleSystem>(name, filter.gameObject);
        // main is a struct in Unity, and its setters write through to the particle system. So
        // setting startLifetime on this local copy changes dust.
        var main = dust.main;
        main.startLifetime = new ParticleSystem.MinMaxCurve(lifetime);
        return dust;
    }
}
