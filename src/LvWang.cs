/*
 * Drives an air-filter style effect from a slider: as the value rises, filter renderers fade in
 * step by step, particle lifetimes widen, and the airflow particle color follows a gradient. Start
 * caches the particle modules and original constant lifetimes, then hooks value changes and a
 * pointer-up event. On release, the slider is tweened to the nearest of its steps, and each tween
 * frame re-enters the value handler.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class LvWang : MonoBehaviour
{
    /// <summary>
    /// Sampled at the slider value, so a slider range of 0 to 1 covers the whole gradient.
    /// </summary>
    public Gradient gradColor=new Gradient();
    public Color color = Color.white;
    public ParticleSystem feng;
     private ParticleSystem.ColorOverLifetimeModule colorLifeFeng;
    public Slider slider;
    public ParticleSystem[] keli;
    public Renderer[] lvwang;


    private Gradient particleGrad = new Gradient();
    private ParticleSystem.MainModule fengMain;
    private ParticleSystem.MainModule[] keliMain;
    private float[] lifeTime;
    private ParticleSystem.Particle[] m_particles;
    private float step;
    // Use this for initialization
    void Start()
    {
        fengMain = feng.main;
        keliMain = new ParticleSystem.MainModule[keli.Length];
        lifeTime = new float[keli.Length];
        for (int i = 0; i < keli.Length; i++)
        {

            keliMain[i] = keli[i].main;
            // Reads only the constant part of the start lifetime, so these systems are expected to
            // use a constant curve.
            lifeTime[i] = keli[i].main.startLifetime.constant;
        }
        slider.onValueChanged.AddListener(onSliderValueChange);
        EventTrigger trigger = slider.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = slider.gameObject.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerUp;
        entry.callback.AddListener(data => onSliderUp((PointerEventData)data));
        trigger.triggers.Add(entry);
        colorLifeFeng = feng.colorOverLifetime;
        // Gives stops at 0, 1/3, 2/3 and 1.
        step = 1.0f / 3;
    }
    void onSliderUp(PointerEventData eventData)
    {
        if(!gameObject.activeInHierarchy)
        {
            return;
        }
        // Example: value 0.45 divided by 0.333 is 1.35, rounds to 1, target 0.333; duration is
        // 0.117 times 2, about 0.23 seconds.
        float targetValue = Mathf.Round(slider.value / step) * step;
        DOVirtual.Float(slider.value, targetValue, Mathf.Abs(targetValue - slider.value)*2, ChangeSliderValue);
    }
    void ChangeSliderValue(float value)
    {
        slider.value = value;
    }
    void onSliderValueChange(float value)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        for (int i = 0; i < keliMain.Length; i++)
        {
            // Equivalent to value/step + 1 reaching lifeTime[i]; at value 1/3 this is 2, so a
            // system with lifetime 2 keeps constant 2 while one with lifetime 3 gets random 3 to
            // 8.
            if ((value + step) / step - lifeTime[i] > -0.01f)
            {
                keliMain[i].startLifetime = new ParticleSystem.MinMaxCurve(lifeTime[i]);
            }
            else
            {
                keliMain[i].startLifetime = new  ParticleSystem.MinMaxCurve(lifeTime[i],8);
            }

        }
        color = gradColor.Evaluate(value);
        changColor();

        for(int i = 0; i < lvwang.Length; i++){
            // Alpha is clamp01(value/step + 1 - i); at value 1/3, renderers 0 and 1 are opaque and
            // renderer 2 is transparent. Duration 0 applies it at once.
            lvwang[i].material.DOFade(Mathf.Clamp01((step + value - i * step) / step), 0);
        }
        




    }

    void changColor()
    {
        // Color runs from the gradient's start to the current color while alpha fades from 1 to 0
        // over each particle's life.
        particleGrad.SetKeys(new GradientColorKey[] { new GradientColorKey(  gradColor.Evaluate(0), 0.0f), new GradientColorKey(color, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
        colorLifeFeng.color =new  ParticleSystem.MinMaxGradient (particleGrad);
        

    }
   
}
