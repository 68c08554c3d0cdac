// One test a job of shared/jobs.md, each on a fresh copy of the example's scene and driven by its commands,
// then the rules the jobs rest on. The stand-ins hold static state, so the tests run one after another.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;
using Xunit;
using static Vuforia.CameraDevice.FocusMode;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own log and scene.
/// </summary>
public class Jobs
{
    readonly StringWriter log = new StringWriter();
    readonly Scene scene;

    public Jobs()
    {
        // Console output goes to the log so that tests can search it for the scripts' messages.
        Console.SetOut(log);
        scene = new Scene();
    }

    void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            // Every command must answer with an empty string; any other answer fails the test
            // there and shows it.
            Assert.Equal("", scene.Run(line));
        }
    }

    T Get<T>(string name)
    {
        return scene[name].GetComponent<T>();
    }

    string Text(string name)
    {
        return Get<Text>(name).text;
    }

    float Alpha(string name)
    {
        var group = Get<CanvasGroup>(name);
        // A name with a CanvasGroup is read by the group's alpha, and any other name by its Image
        // colour.
        return group ? group.alpha : Get<Image>(name).color.a;
    }

    void Shown(params string[] names)
    {
        // Shown needs the object active and fully opaque, so a panel still fading in does not
        // count.
        Assert.All(names, name => Assert.True(scene[name].activeSelf && Alpha(name) == 1, name + " is not shown"));
    }

    void Hidden(params string[] names)
    {
        Assert.All(names, name => Assert.True(!scene[name].activeSelf && Alpha(name) == 0, name + " is not hidden"));
    }

    void Active(bool active, params string[] names)
    {
        Assert.All(names, name => Assert.Equal(active, scene[name].activeSelf));
    }

    static bool Tracking()
    {
        // Scanning counts only while both the camera runs and the object tracker is active.
        return CameraDevice.Instance.started && TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive;
    }

    static void Near(Vector3 expected, Vector3 actual, int precision = 2)
    {
        Assert.Equal(expected.x, actual.x, precision);
        Assert.Equal(expected.y, actual.y, precision);
        Assert.Equal(expected.z, actual.z, precision);
    }

    [Fact]
    public void Start_stops_the_camera_and_shows_only_the_scan_title()
    {
        Run("wait 1");
        Assert.Contains("get eff handler:3", log.ToString());
        Assert.False(CameraDevice.Instance.started || TrackerManager.Instance.GetTracker<ObjectTracker>().IsActive);
        Assert.Equal(FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.focusMode);
        Active(false, "goEffYiBiao", "goEffKongLv", "goEffDiXing", "goPano");
        Assert.False(Pano.Instance.enabled);
        Hidden("cg_chufengkou", "cg_icon", "cg_iconInfo", "cg_dixing", "btn_retry", "cg_start");
        Shown("cg_topPartTitle", "cg_scanTip", "btn_focus");

        // With the debug menu on, leaving a mode with -1 brings back the start panel.
        UIControl.Instance.hrDebugMenu = true;
        Run("send main ShowScene 0", "send main ShowScene -1", "wait 1");
        Shown("cg_start");
    }

    [Fact]
    public void ShowScene_switches_the_scan_mode()
    {
        Run("send main ShowScene 0", "wait 1");
        Assert.True(Tracking());
        Assert.Equal("仪表盘指示", Text("text_partName"));
        Assert.Equal("请对准仪表盘位置扫描", Text("textScanTip"));
        Active(true, "YiBiao");
        Active(false, "KongLv", "DiXing");

        Run("send main ShowScene 1", "see KongLv", "wait 1");
        Assert.Equal("空气过滤器", Text("text_partName"));
        Shown("cg_chufengkou", "cg_slider");
        Run("lose KongLv", "send main ShowScene 1");
        Hidden("cg_slider");

        Run("send main ShowScene 2", "wait 1");
        Assert.Equal("全地形模式", Text("text_partName"));
        Run("send main ShowScene -1", "wait 1");
        Assert.False(Tracking());
        Hidden("cg_topPartTitle", "cg_chufengkou");
    }

    [Fact]
    public void Dashboard_scan_shows_the_icons_while_tracked()
    {
        Run("send main ShowScene 0", "see KongLv", "wait 0.5");
        // A target of another mode gives no find.
        Assert.DoesNotContain("found", log.ToString());

        Run("see YiBiao", "wait 1");
        Assert.Contains("found:YiBiao", log.ToString());
        Assert.False(CameraDevice.Instance.started);
        Active(true, "goEffYiBiao");
        Shown("cg_icon");
        Hidden("btn_focus", "cg_scanTip", "btn_retry");

        Run("click btn_backToArScan", "wait 1");
        Shown("cg_icon");
    }

    [Fact]
    public void Icon_button_names_the_warning_light_and_opens_its_info()
    {
        Run("send main ShowScene 0", "see YiBiao", "wait 1", "click arrBtnIcon0", "wait 0.5");
        Assert.Equal(new[] { "icon_abs_yellow" }, IconInfo.Instance.arrGo.Where(go => go.activeSelf).Select(go => go.name));
        Hidden("arrCgFlash0", "arrCgFlash1");
        Assert.Equal(scene["arrBtnIcon0"].transform.position, scene["Canvas/cg_iconNameBtn"].transform.position);
        Assert.Equal("防抱死制动系统警告灯", Text("Canvas/cg_iconNameBtn/Text"));
        Assert.Equal("防抱死制动系统警告灯", Text("bookTextIconName"));
        // The short name fits as it is, and the longer name at 546 switches best fit on.
        Assert.False(Get<Text>("Canvas/cg_iconNameBtn/Text").resizeTextForBestFit);

        // The name button is still up 1.9 s after this click and gone by 2.4 s.
        Run("click arrBtnIcon1", "wait 1.9");
        Assert.Equal("陡坡缓降控制报警灯 - 点亮或闪烁", Text("Canvas/cg_iconNameBtn/Text"));
        Assert.True(Get<Text>("Canvas/cg_iconNameBtn/Text").resizeTextForBestFit);
        Shown("Canvas/cg_iconNameBtn");
        Run("wait 0.5");
        Hidden("Canvas/cg_iconNameBtn");

        Run("click arrBtnIcon0", "wait 0.5", "click Canvas/cg_iconNameBtn", "wait 0.5");
        Hidden("Canvas/cg_iconNameBtn");
        Shown("cg_iconInfo");
        Run("click btn_bookBack", "wait 0.5");
        Hidden("cg_iconInfo", "arrCgFlash0", "arrCgFlash1");
        Assert.Equal("防抱死制动系统警告灯", IconInfo.Instance.getIconName("icon_abs_yellow"));
        // An unknown icon name gives an empty string, not an exception.
        Assert.Equal("", IconInfo.Instance.getIconName("icon_unknown"));
    }

    [Fact]
    public void Lamp_screen_names_a_lamp_and_opens_its_info()
    {
        Assert.Equal("sprs_icon3", Get<Image>("btns_icon3").sprite.name);
        Run("click btns_icon3", "wait 0.5");
        Assert.Equal(scene["btns_icon3"].transform.position, scene["yibiao/cg_iconNameBtn"].transform.position);
        Assert.All(new[] { "text_iconNameBtn", "text_infoIconName", "text_infoIconName2" }, name => Assert.Equal("防抱死制动系统警告灯", Text(name)));
        Assert.Equal("sprs_icon3", Get<Image>("image_infoIcon").sprite.name);
        // 2.5 s after the click the name button has faded out.
        Run("wait 2");
        Hidden("yibiao/cg_iconNameBtn");

        Run("click btns_icon3", "wait 0.5", "click yibiao/cg_iconNameBtn", "wait 0.5");
        Shown("cg_iconInfo");
        Run("click btn_backToIcons", "wait 0.5");
        Hidden("cg_iconInfo");
        Shown("cg_icon");
        Run("click btn_backToArScan", "wait 0.5");
        Hidden("cg_iconInfo", "cg_icon");
    }

    [Fact]
    public void Air_vent_effect_follows_the_target_and_gives_up_12_s_after_the_find()
    {
        // The effect starts where the target is first seen, and the slider starts at its top
        // value.
        Run("send main ShowScene 1", "see KongLv 1 2 3", "wait 0.5");
        var effect = scene["goEffKongLv"].transform;
        Active(true, "goEffKongLv");
        Assert.Equal(new Vector3(1, 2, 3), effect.position);
        Assert.Equal(1, Get<Slider>("slider").value);
        Shown("cg_slider");

        Run("see KongLv 4 2 3");
        Assert.InRange(effect.position.x, 1.5f, 3.5f);
        Run("wait 1");
        Assert.Equal(4, effect.position.x, 2);

        // The find was 10.5 s ago after this wait (0.5 + 1 + 9), so the effect is still up; at
        // 12.5 s it has gone.
        Run("lose KongLv", "wait 9");
        Active(true, "goEffKongLv");
        Run("wait 2");
        Active(false, "goEffKongLv");
        Hidden("cg_slider");
        Shown("btn_retry");
    }

    [Fact]
    public void Filter_slider_sets_dust_airflow_and_layers_and_snaps_on_release()
    {
        Run("send main ShowScene 1", "see KongLv", "wait 0.5", "slide slider 0.45");
        var filter = Get<LvWang>("goEffKongLv");
        Assert.Equal(ParticleSystemCurveMode.Constant, filter.keli[0].main.startLifetime.mode);
        Assert.Equal(2, filter.keli[0].main.startLifetime.constant);
        Assert.Equal(3, filter.keli[1].main.startLifetime.constantMin);
        Assert.Equal(8, filter.keli[1].main.startLifetime.constantMax);
        Color expected = filter.gradColor.Evaluate(0.45f), airflow = filter.feng.colorOverLifetime.color.gradient.Evaluate(1);
        Near(new Vector3(expected.r, expected.g, expected.b), new Vector3(airflow.r, airflow.g, airflow.b));
        Assert.Equal(new[] { 1, 1, 0.35f }, filter.lvwang.Select(layer => (float)Math.Round(layer.material.color.a, 2)));

        // Release snaps the slider toward 1/3; it is between values at once and there 0.3 s later.
        Run("release slider");
        Assert.InRange(Get<Slider>("slider").value, 0.34f, 0.44f);
        Run("wait 0.3");
        Assert.Equal(1 / 3f, Get<Slider>("slider").value, 4);
        Assert.Equal(new[] { 1, 1, 0f }, filter.lvwang.Select(layer => (float)Math.Round(layer.material.color.a, 2)));

        // Once mode 7 is sent the slider no longer reaches the layers, so the third layer stays
        // clear.
        Run("lose KongLv", "send main ShowScene 7", "slide slider 0.9");
        Assert.Equal(0, filter.lvwang[2].material.color.a, 2);
    }

    [Fact]
    public void Terrain_scan_plays_the_video_and_names_the_modes_by_its_time()
    {
        Run("send main ShowScene 2", "see DiXing", "wait 1");
        var player = Get<VideoPlayer>("player");
        Assert.False(CameraDevice.Instance.started);
        Assert.True(Pano.Instance.enabled && player.isPlaying);
        Active(true, "goPano");
        Assert.InRange(player.time, 0.9, 1.1);
        Hidden("btn_focus");
        Shown("cg_dixing");
        Assert.Equal("普通驾驶模式", Text("txt_dixingMode"));
        Assert.Equal("arr_sprDixingMode0", Get<Image>("img_dixingMode").sprite.name);

        var animator = Get<Animator>("animator_dixing");
        Run("wait 2.5");
        Assert.Equal(-1, animator.GetInteger("mode"));
        // The waits put the video at 23.5, 45 and 52 s, with each mode name checked at that time.
        foreach (var (wait, name) in new[] { (20f, "草地/砂砾/雪地模式"), (21.5f, "泥沼/车辙模式"), (7, "沙地模式") })
        {
            Run("wait " + wait);
            Assert.Equal(name, Text("txt_dixingMode"));
        }
    }

    [Fact]
    public void Gyro_tilts_the_pano_within_its_limits()
    {
        Run("send main ShowScene 2", "see DiXing", "wait 0.5", "gyro 3 4 0");
        var pano = scene["goPano"].transform;
        Near(new Vector3(3, 4, 0), pano.localEulerAngles);
        Run("wait 1");
        // After a second the tilt has stopped at 10 about x and 25 about y.
        Near(new Vector3(10, 25, 0), pano.localEulerAngles);
        Run("gyro -30 -60 0");
        // The lower limits -10 and -25 read as 350 and 335, since localEulerAngles lies in 0..360.
        Near(new Vector3(350, 335, 0), pano.localEulerAngles);
    }

    [Fact]
    public void Car_takes_the_chosen_road_and_the_camera_orbits_it()
    {
        Run("send main ShowScene 2", "see DiXing", "wait 1");
        var terrain = Get<effCarRun>("effCarRun");
        Assert.Equal("普通驾驶模式", Text("txt_modeName"));

        Run("click btn_modes2");
        Assert.Equal("沙地模式", Text("txt_modeName"));
        Assert.Equal(scene["btn_modes2"].transform.position, scene["img_modeHightlight"].transform.position);
        Run("wait 0.3");
        Active(true, "road0", "road2");
        Run("wait 2");
        Active(false, "road0", "road1", "road3");
        Assert.Equal(1, terrain.road[2].GetComponent<Renderer>().material.color.a);
        // Road 2 slopes up by 5 degrees about z: each wheel sits 1 (lunOffset) above its surface.
        float slope = (float)Math.Tan(5 * Math.PI / 180), top = 0.1f / (float)Math.Cos(5 * Math.PI / 180);
        // tan 5° ≈ 0.0875 and top ≈ 0.1004, so a wheel at x = 2 should sit at about 0.175 + 0.1004
        // + 1 = 1.275.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(terrain.lunPos[i].position.x * slope + top + 1, terrain.lun[i].position.y, 3));
        // The wheels lie along x, so the slope leaves the heading at 0: the car does not swing.
        Assert.Equal(0, terrain.frontR, 1);
        // Precision 0 here, since only a whole-degree swing should fail this check.
        Near(new Vector3(0, 0, 0), terrain.car.rotation.eulerAngles, 0);

        Run("click btn_modes1", "wait 1");
        // On the flat road each wheel goes back to its own rest point.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(terrain.lunPos[i].position, terrain.lun[i].position));

        var earth = terrain.earth.localEulerAngles;
        Run("drag 10 -5");
        Assert.NotEqual(earth, terrain.earth.localEulerAngles);
        // The drag turns both the earth and the camera pivot.
        Near(new Vector3(19, 340, 0), terrain.frontCamRot.transform.localEulerAngles);
        Run("drag 0 -200");
        // A long downward drag leaves the pivot's x at 0.
        Assert.Equal(0, terrain.frontCamRot.transform.localEulerAngles.x, 2);
        var camera = terrain.frontCam.transform;
        var toCar = terrain.car.position - camera.position;
        // The camera's forward axis points at the car whatever the drag did.
        Near(toCar.normalized, camera.rotation * new Vector3(0, 0, 1));
    }

    [Fact]
    public void Retry_comes_12_s_after_the_mode_or_the_last_retry()
    {
        // 11.5 s into the mode the retry button is not yet up; at 12.5 s it is.
        Run("send main ShowScene 0", "wait 11.5");
        Active(false, "btn_retry");
        Run("wait 1");
        Shown("btn_retry");

        // Without continuous auto the retry must fall back to infinity, the next mode tried.
        CameraDevice.Instance.supportedFocusModes.Remove(FOCUS_MODE_CONTINUOUSAUTO);
        Run("click btn_retry", "wait 0.5");
        Hidden("btn_retry");
        Shown("cg_scanTip");
        Assert.Equal(FOCUS_MODE_INFINITY, CameraDevice.Instance.focusMode);
        // The 12 s count restarts at the retry: 11.5 s after it nothing shows, and at 12.5 s the
        // button is back.
        Run("wait 11");
        Active(false, "btn_retry");
        Run("wait 1");
        Shown("btn_retry");
    }

    [Fact]
    public void Back_button_returns_to_the_start_and_to_the_phone_app()
    {
        Run("send main ShowScene 2", "see DiXing", "wait 1", "click btns_backStart0", "wait 1");
        Assert.False(Tracking());
        Assert.False(Get<hrTrackableEventHandler>("DiXing").IsTraceking);
        Active(false, "YiBiao", "KongLv", "DiXing", "goEffDiXing", "goPano");
        Assert.False(Pano.Instance.enabled);
        Assert.False(Get<VideoPlayer>("player").isPlaying);
        // Going back rewinds the video to 0 as well as pausing it.
        Assert.Equal(0, Get<VideoPlayer>("player").time);
        Hidden("cg_topPartTitle", "cg_dixing");
        Assert.Contains("currentActivity.UnityBackToAndroid(\"msg\")", log.ToString());
    }

    [Fact]
    public void Focus_button_takes_the_first_mode_the_camera_accepts()
    {
        // Continuous auto, infinity and trigger auto are tried in that order, so only trigger auto
        // is left to take.
        CameraDevice.Instance.supportedFocusModes.ExceptWith(new[] { FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY });
        Run("wait 0.5", "click btn_focus");
        Assert.Equal(FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.focusMode);
    }

    [Fact]
    public void Panel_button_shows_its_panel()
    {
        Hidden("cg_control");
        Run("click BtnControlCgVisible", "wait 0.2");
        Shown("cg_control");
    }

    [Fact]
    public void Fan_turns_each_frame()
    {
        Run("send main ShowScene 1", "see KongLv");
        float angle = scene["fan"].transform.localEulerAngles.y;
        Run("wait 1");
        // One second of waiting adds 9 degrees about y.
        Assert.Equal(angle + 9, scene["fan"].transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void Wireframe_follows_its_target()
    {
        var wireframe = scene["KongLv/wireframe"];
        Run("send main ShowScene 1", "see KongLv", "lose KongLv");
        // The wireframe's renderer, collider and behaviour all follow the tracking state of their
        // target.
        Assert.Contains("Trackable KongLv lost", log.ToString());
        Assert.False(wireframe.GetComponent<Renderer>().enabled || wireframe.GetComponent<Collider>().enabled || wireframe.GetComponent<WireframeBehaviour>().enabled);
        Run("see KongLv");
        Assert.Contains("Trackable KongLv found", log.ToString());
        Assert.True(wireframe.GetComponent<Renderer>().enabled && wireframe.GetComponent<Collider>().enabled && wireframe.GetComponent<WireframeBehaviour>().enabled);
    }

    [Fact]
    public void ShowScene_with_no_mode_hides_targets_and_effects_and_keeps_the_mode()
    {
        Run("send main ShowScene 1", "see KongLv", "lose KongLv", "send main ShowScene 7");
        // The mode number outlives the unknown mode: the retry timer still runs and fires after 13
        // s.
        Active(false, "KongLv", "goEffKongLv");
        Run("wait 13");
        Shown("btn_retry");

        Run("send main ShowScene abc", "send main ShowScene 0");
        // A mode that is not a number is logged as a FormatException and does not stop the next
        // command.
        Assert.Contains("FormatException", log.ToString());
        Assert.Equal("仪表盘指示", Text("text_partName"));
    }

    [Fact]
    public void Terrain_mode_stays_past_the_end_of_the_video_table()
    {
        Run("send main ShowScene 2", "see DiXing", "wait 60");
        // Past the last time in the table the mode stays on the last entry instead of going back.
        Assert.Equal(-1, Get<Animator>("animator_dixing").GetInteger("mode"));
        Assert.Equal("沙地模式", Text("txt_dixingMode"));
    }

    [Fact]
    public void Panel_hidden_before_its_fade_in_ends_stays_hidden()
    {
        UIControl.ShowCg(UIControl.Instance.cg_start, 0.3f);
        // A hide given before the 0.3 s fade-in ends must win over that fade.
        UIControl.HideCg(UIControl.Instance.cg_start, 0);
        Run("wait 0.5");
        Hidden("cg_start");
    }

    [Fact]
    public void Second_singleton_leaves_the_first_in_place()
    {
        var first = UIControl.Instance;
        new GameObject("second").AddComponent<UIControl>();
        // The second UIControl logs a message and Instance still points at the first.
        Assert.Same(first, UIControl.Instance);
        Assert.Contains("second instance of singleton class UIControl", log.ToString());
    }
}
