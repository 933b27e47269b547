using UnityEngine;
using UnityEngine.UI;

// The focus part of CombatScene (FocusTests, FocusElementsTests), as a level's scene file holds
// it: the focus managers, the following camera, the focus HUD and interface (tap circle, swipe
// arrow, full-screen input) and the resource meter, whose buttons the inspector wires to their
// handlers. Both meters fill, Multi Punch is learnt, the enemy fights one volley.
public sealed class Focus
{
    public FocusModeBar Bar;
    public EnemyFocusController Enemy;
    public ShuyanFocusController Shuyan;
    public Shuyan Hero;
    public FocusInterfaceManager Ui;

    public Focus(CombatScene s)
    {
        new GameObject("FocusModeManager").AddComponent<FocusModeManager>();
        new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
        // The transitions' auras, prefabs the feedback manager spawns on Shuyan.
        var feedback = Object.FindObjectOfType<FeedbackManager>();
        feedback.FocusLoop = EngineHost.CreatePrefab("FocusLoop");
        feedback.FrenzyLoop = EngineHost.CreatePrefab("FrenzyLoop");
        var cam = GameObject.Find("Main Camera");
        var follow = cam.AddComponent<FollowCamera>();
        var shake = follow.CameraShake = cam.AddComponent<CameraShake>();
        shake.xCurve = shake.yCurve = new AnimationCurve[0];
        // The arena view looks at the enemy, so a tap at the screen centre lands on it.
        follow.ArenaTargetOffset = s.Enemy.transform.position;

        var hud = new GameObject("FocusHUD").AddComponent<FocusHUDController>();
        hud.EnemyHealthBarRef = Child("EnemyHealthBar", hud.transform);
        hud.EnemyHealthBarRef.AddComponent<Slider>();
        hud.EnemyHealthBarRef.AddComponent<EnemyHealthBar>();
        hud.EnemyPowerImage = Child("EnemyPower", hud.transform, false).AddComponent<Image>();
        new GameObject("FocusInputManager").AddComponent<FocusInputManager>();
        var ui = Ui = new GameObject("FocusInterface").AddComponent<FocusInterfaceManager>();
        ui.FocusInput = Child("FocusInput", ui.transform);
        ui.FocusInput.AddComponent<FocusInput>();
        ui.TapCircle = Child("TapCircle", ui.transform, false).AddComponent<FocusTapCircleUIElement>();
        ui.TapCircle.UIRectTransform = ui.TapCircle.gameObject.AddComponent<RectTransform>();
        ui.TapCircle.gameObject.AddComponent<Button>().onClick.AddListener(ui.TapCircleClicked);
        ui.SwipeArrow = Child("SwipeArrow", ui.transform, false).AddComponent<FocusArrowUIElement>();
        ui.SwipeArrow.HardArrowImage = Child("HardArrow", ui.SwipeArrow.transform).AddComponent<Image>();
        ui.SwipeArrow.SoftArrowImage = Child("SoftArrow", ui.SwipeArrow.transform).AddComponent<Image>();

        // The meter sits on the HUD in both modes.
        Bar = ui.FocusBar = new GameObject("FocusModeBar").AddComponent<FocusModeBar>();
        Bar.FocusSlider = Child("FocusSlider", Bar.transform).AddComponent<Slider>();
        Bar.FrenzySlider = Child("FrenzySlider", Bar.transform).AddComponent<Slider>();
        Bar.ResourceButton = Child("FocusMeterUI", Bar.transform).AddComponent<Button>();
        Bar.ResourceButton.onClick.AddListener(Bar.ResourceButtonClicked);
        Bar.FocusMeterGlow = Child("FocusMeterGlow", Bar.transform, false);
        Bar.FrenzyMeterGlow = Child("FrenzyMeterGlow", Bar.transform, false);

        Hero = s.Shuyan.GetComponent<Shuyan>();
        Hero.FocusGain = Hero.FrenzyGain = true;
        Shuyan = s.Shuyan.GetComponent<ShuyanFocusController>();
        Shuyan.MultiPunchEnabled = true;
        Enemy = s.Enemy.GetComponent<EnemyFocusController>();
        Enemy.Volley = 1;
    }

    public static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }
}
