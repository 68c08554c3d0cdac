/*
 * On a click of the Button on this object, activates the assigned CanvasGroup and fades it in over
 * 0.1 seconds through UIControl.ShowCg.
 */
using UnityEngine;
using UnityEngine.UI;

public class BtnControlCgVisible : MonoBehaviour
{
    public CanvasGroup cg_control;
    // Use this for initialization
    void Start()
    {
        Button btn = GetComponent<Button>();
        if (btn)
        {
            btn.onClick.AddListener(btnFun);
        }
    }

    void btnFun()
    {
        if (cg_control)
        {
            cg_control.gameObject.SetActive(true);

            UIControl.ShowCg(cg_control,0.1f);
        }
    }

}
