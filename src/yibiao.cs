/*
 * Runs the warning-lamp icon screen. Tapping an icon button pops up its name next to it, and the
 * popup fades after two seconds. Tapping that popup opens an info panel already filled with the
 * same icon's name and sprite. Panels are shown and hidden through UIControl's CanvasGroup
 * helpers, and Start hides all three at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class yibiao : Singleton<yibiao>
{
    public CanvasGroup cg_iconNameBtn;

    public Button btn_backToArScan;
    public Button btn_backToIcons;
    public Text text_iconNameBtn;
    public Button[] btns_icon;
    public Sprite[] sprs_icon;
    public Text text_infoIconName, text_infoIconName2;
    public Image image_infoIcon;
     

    /// <summary>
    /// Names indexed like btns_icon and sprs_icon; it has 27 entries, so icon indices must stay
    /// below 27.
    /// </summary>
    string[] str_iconNames = { "速度控制警告灯", "自动远光灯警告灯", "车灯警告灯", "防抱死制动系统警告灯", "自适应前部照明系统警告灯", "HILL DESCENT CONTROL WARNING LAMP", "前照灯远光灯警告灯", "指示警告灯", "制动警告灯", "制动警告灯", "ECO 停止/启动报警灯", "前向警示警告灯", "机油压力警告灯", "蓄电池充电警告灯", "主警告灯", "驻车制动警告灯", "换档警告灯", "指示警告灯 - 左/右 - 闪烁", "前雾灯警告灯", "胎压监测系统警告灯", "安全带警告灯", "安全气囊警告灯", "故障指示灯", "后雾灯警告灯", "拖车警告灯 - 闪烁", "DYNAMIC STABILITY CONTROL OFF WARNING LAMP", "动态稳定控制警告灯" };
    int _nowBtnIdx = -1;
    float lastIconNameShowTime;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < btns_icon.Length; i++)
        {
            if (btns_icon[i] != null)
            {
                int idx = i;
                // Sprites are assigned by button index, so sprs_icon needs an entry for every
                // non-null button.
                btns_icon[i].image.sprite = sprs_icon[i];
                btns_icon[i].onClick.AddListener(()=> {
                    showIconName(idx);
                });
            }
        }
        var btnIconName = cg_iconNameBtn.GetComponent<Button>();
        if (btnIconName  !=null)
        {
            btnIconName.onClick.AddListener(showIconInfo);
        }
        btn_backToIcons.onClick.AddListener(backToIcons);
        btn_backToArScan.onClick.AddListener(backToArScan);
        UIControl.HideCg(cg_iconNameBtn, 0);
        UIControl.HideCg(UIControl.Instance.cg_icon, 0);
        UIControl.HideCg(UIControl.Instance.cg_iconInfo, 0);
    }

    // Update is called once per frame
    void Update()
    {
        // Auto-hides the popup two seconds after showIconName, once its alpha is exactly 1.
        if (cg_iconNameBtn.alpha == 1)
        {
            if (Time.time - lastIconNameShowTime > 2)
            {
                UIControl.HideCg(cg_iconNameBtn, 0.3f);
            }
        }
    }

    public void showIcon()
    {
        UIControl.ShowCg(UIControl.Instance.cg_icon, 0.3f);
    }
    /// <summary>
    /// True as soon as alpha is above 0, so a panel still fading in or out counts as shown.
    /// </summary>
    public bool isShowIcons { get
        { return UIControl.Instance.cg_icon.alpha > 0; }
    }
    void showIconName(int idx)
    {
        _nowBtnIdx = idx;
        cg_iconNameBtn.transform.position = btns_icon[idx].transform.position;
        text_iconNameBtn.text = str_iconNames[idx];
        UIControl.ShowCg(cg_iconNameBtn, 0.3f);
        // Names longer than 10 characters turn on best fit: a 12-character name is shrunk to fit,
        // while a 6-character one keeps its size.
        if (text_iconNameBtn.text.Length > 10)
        {
            text_iconNameBtn.resizeTextForBestFit = true;
        }
        else
        {
            text_iconNameBtn.resizeTextForBestFit = false;
        }

        // Fills the info panel now, so showIconInfo only has to reveal it.
        text_infoIconName.text = str_iconNames[idx];
        text_infoIconName2.text = str_iconNames[idx];
        image_infoIcon.sprite = sprs_icon[idx];
        lastIconNameShowTime = Time.time;
       
    }

    void showIconInfo()
    {
        UIControl.ShowCg(UIControl.Instance.cg_iconInfo, 0.3f);
    }
    void backToIcons()
    {
        UIControl.HideCg(UIControl.Instance.cg_iconInfo, 0.3f);
        UIControl.ShowCg(UIControl.Instance.cg_icon, 0.3f);
    }
    void backToArScan()
    {
        // The info panel closes instantly while the icon panel fades out.
        UIControl.HideCg(UIControl.Instance.cg_iconInfo, 0);
        UIControl.HideCg(UIControl.Instance.cg_icon, 0.3f);
    }
}
