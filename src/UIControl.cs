/*
 * Runs the app's UI panels: fades CanvasGroups and Buttons in and out, switches the layout per
 * scan state, labels the icon name button, and sets the terrain mode text, sprite and animator
 * value. Start instantly hides most panels and wires the icon name and back buttons. changUiState
 * picks which groups show for each state, all through the static ShowCg, HideCg, ShowBtn and
 * HideBtn helpers, which pair each fade with activation and interactivity changes. IconInfo
 * supplies the names and the flash reset.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIControl : Singleton<UIControl>
{
    /// <summary>
    /// When set, cg_start is shown at launch and on returning to the start state.
    /// </summary>
    public bool hrDebugMenu;
    /// <summary>
    /// Hidden on every state change.
    /// </summary>
    public Text hrDebugTipTxt;
    #region  公共控件、组件
    public CanvasGroup cg_start;
    public CanvasGroup cg_chufengkou;
    public CanvasGroup cg_icon;
    public CanvasGroup cg_iconNameBtn;
    public CanvasGroup cg_iconInfo;
    public CanvasGroup cg_topPartTitle;
    public CanvasGroup cg_slider;
    public CanvasGroup cg_dixing;
    public Slider slider;
    public Text textScanTip;
    public CanvasGroup cg_scanTip;
    public Button btn_retry;
    public Button btnIconName;
    Text btnIconNameText;
    public Button btn_bookBack;
    public Text bookTextIconName;
    public Button btn_focus;
    #endregion

    #region  地形部分


    public Sprite[] arr_sprDixingMode;
    public Image img_dixingMode;
    public Text txt_dixingMode;
    public Animator animator_dixing;
    #endregion
    // Use this for initialization

    void Start()
    {

        // Duration 0 snaps each element to its final state.
        HideCg(cg_chufengkou, 0);
        HideCg(cg_icon, 0);
        HideCg(cg_iconInfo, 0);
        HideBtn(btn_retry, 0);
        HideCg(cg_dixing, 0);
        if (hrDebugMenu)
        {
            ShowCg(cg_start, 0);
        }
        else
        {
            HideCg(cg_start, 0f, 0);
        }
        ShowCg(cg_topPartTitle, 0);
        ShowCg(cg_scanTip, 0);
        ShowBtn(btn_focus);
        // Replaces any inspector value with the Button on cg_iconNameBtn; relies on Instance
        // already set in Awake.
        btnIconName = UIControl.Instance.cg_iconNameBtn.GetComponent<Button>();
        btnIconName.onClick.AddListener(showIconInfo);
        btnIconNameText = UIControl.Instance.cg_iconNameBtn.GetComponentInChildren<Text>();
        btn_bookBack.onClick.AddListener(bookBack);
    }
    void showIconInfo()
    {
        // Hidden instantly so it does not sit over the info panel as it fades in.
        HideCg(cg_iconNameBtn, 0);
        ShowCg(cg_iconInfo);
    }
    void bookBack()
    {
        HideCg(cg_iconInfo);
        IconInfo.Instance.hideFlash();
    }

    /// <summary>
    /// The sprite name is the dicNames key, so a sprite not named after an icon field throws
    /// KeyNotFoundException. Texts longer than 10 characters switch on best fit, and the name
    /// button moves onto the pressed button.
    /// </summary>
    public void ShowIconNameBtn(Button btn)
    {
        btnIconNameText.text = IconInfo.Instance.dicNames[btn.image.sprite.name];
        if (btnIconNameText.text.Length > 10)
        {
            btnIconNameText.resizeTextForBestFit = true;
        }
        else
        {
            btnIconNameText.resizeTextForBestFit = false;
        }
        bookTextIconName.text = IconInfo.Instance.dicNames[btn.image.sprite.name];
        cg_iconNameBtn.transform.position = btn.transform.position;

        ShowCg(cg_iconNameBtn);
    }


    public void ChangeDixingMode(int idx)
    {
        // -1 only resets the animator; text and sprite keep the last mode.
        if (idx == -1)
        {
            animator_dixing.SetInteger("mode", idx);
        }
        // Values other than -1 outside the four names are ignored; arr_sprDixingMode needs an
        // entry for each mode index.
        if (idx >= 0 && idx < str_modeNames.Length)
        {
            animator_dixing.SetInteger("mode", idx);

            txt_dixingMode.text = str_modeNames[idx];
            img_dixingMode.sprite = arr_sprDixingMode[idx];
        }


    }
    public int DixingModeIdx
    {
        get
        {
            // Reads back the animator parameter, so it reports the last value set there.
            return animator_dixing.GetInteger("mode");
        }
    }
    public void changUiState(UiState newState,float time=0.4f)
    {
        hrDebugTipTxt.gameObject.SetActive(false);
        // The start state leaves orientation, scan tip and focus button untouched.
        if (newState == UiState.start)
        {
            HideCg(cg_chufengkou, time);
            HideCg(cg_icon, time);
            HideCg(cg_iconInfo, time);
            HideCg(cg_topPartTitle, time);
            if (hrDebugMenu)
            {
                ShowCg(cg_start, time);
            }
            HideCg(cg_dixing, time);
            HideBtn(btn_retry, time);
        }
        else if (newState == UiState.scanBiao)
        {
            ShowBtn(btn_focus);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            // Each scan state sets the title from str_partNames, index 0, 1 or 2.
            text_partName.text =str_partNames [0];
            HideCg(cg_chufengkou, time);
            HideCg(cg_icon, time);
            HideCg(cg_iconInfo, time);
            ShowCg(cg_topPartTitle, time);
            HideCg(cg_start, time);
            HideCg(cg_dixing, time);
            ShowCg(cg_scanTip, time);
            HideBtn(btn_retry, time);
        }
        else if (newState == UiState.scanShan)
        {
            ShowBtn(btn_focus);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            text_partName.text =str_partNames [1];
            ShowCg(cg_chufengkou, time);
            HideCg(cg_icon, time);
            HideCg(cg_iconInfo, time);
            ShowCg(cg_topPartTitle, time);
            HideCg(cg_start, time);
            HideCg(cg_dixing, time);
            // Only the scanShan state hides the slider, instantly.
            HideCg(cg_slider, 0);
            ShowCg(cg_scanTip, time);
            HideBtn(btn_retry, time);
        }
        else if (newState == UiState.scanRoad)
        {
            ShowBtn(btn_focus);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            text_partName.text = str_partNames[2];
            HideCg(cg_chufengkou, time);
            HideCg(cg_icon, time);
            HideCg(cg_iconInfo, time);
            ShowCg(cg_topPartTitle, time);
            HideCg(cg_start, time);
            HideCg(cg_dixing, time);
            ShowCg(cg_scanTip, time);
            HideBtn(btn_retry, time);
            // Resets the terrain animator for a new scan.
            ChangeDixingMode(-1);
        }

    }
    public enum UiState
    {
        start,
        scanBiao,
        scanShan,
        scanRoad
    }
    string[] str_partNames = new string[] { "仪表盘指示", "空气过滤器", "全地形模式" };
    string[] str_modeNames = new string[] { "普通驾驶模式", "草地/砂砾/雪地模式", "泥沼/车辙模式", "沙地模式" };
    public Text text_partName;

    /// <summary>
    /// Killing first stops a pending hide from later deactivating the group. The object turns on
    /// when the fade starts, after any delay, and takes input only when the fade completes.
    /// </summary>
    public static Tweener ShowCg(CanvasGroup cg, float time = 0.3f, float delay = 0)
    {
        cg.DOKill();
        return cg.DOFade(1, time).SetDelay(delay).OnStart(() => { cg.gameObject.SetActive(true); }).OnComplete(() => { Enable(cg); });
    }
    /// <summary>
    /// Input is cut as the fade starts, so a fading group cannot be clicked; the object turns off
    /// after the fade.
    /// </summary>
    public static Tweener HideCg(CanvasGroup cg, float time = 0.3f, float delay = 0)
    {
        cg.DOKill();
        return cg.DOFade(0, time).SetDelay(delay).OnStart(() => { Disable(cg); }).OnComplete(() => { cg.gameObject.SetActive(false); });
    }
    /// <summary>
    /// Fades only the button's image, not its child graphics.
    /// </summary>
    public static Tweener ShowBtn(Button btn, float time = 0.3f,float delay=0f)
    {
        btn.image.DOKill();
      return  btn.image.DOFade(1, time).SetDelay(delay).OnStart(() => { btn.gameObject.SetActive(true); }).OnComplete(() => { Enable(btn); });
    }

    public static Tweener HideBtn(Button btn, float time = 0.3f, float delay = 0)
    {
        btn.image.DOKill();
        return btn.image.DOFade(0, time).SetDelay(delay).OnStart(() => { Disable(btn); }).OnComplete(() => { btn.gameObject.SetActive(false); });
    }

    /// <summary>
    /// Only CanvasGroup and Button are handled; any other component is left unchanged.
    /// </summary>
    public static void Enable(Component obj)
    {
        if (obj is CanvasGroup)
        {
            (obj as CanvasGroup).blocksRaycasts = true;
            (obj as CanvasGroup).interactable = true;
        }
        else if (obj is Button)
        {
            (obj as Button).image.raycastTarget = true;
            (obj as Button).interactable = true;
        }
    }

    public static void Disable(Component obj)
    {
        if (obj is CanvasGroup)
        {
            (obj as CanvasGroup).blocksRaycasts = false;
            (obj as CanvasGroup).interactable = false;
        }
        else if(obj is Button)
        {
            (obj as Button).image.raycastTarget =false;
            (obj as Button).interactable = false;
        }
    }
}
