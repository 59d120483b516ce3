/*
 * A one-shot wind gust that boosts the ship as soon as the event is enabled and then requests its
 * own removal. Each gust adds BOOST_TIME seconds to the window's boost timer. It replaces the
 * bonus percentage with a value rolled between minBoost and maxBoost on enable. The static
 * tip_shown shows the tip only until it is set, and lastWindSound limits the wind sound to once
 * per 10 real seconds across all gusts.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class WindEvent : MapRandomEvent {

    public static bool tip_shown;
    public float minBoost;
    public float maxBoost;
    private float boost;
    private const float BOOST_TIME = 2.5f;
    private bool boostApplied;
    public static float lastWindSound;

    public void OnEnable() {
        boost = Random.Range(minBoost, maxBoost);
        base.OnEnable();
    }

    public void Init(MapWindow _window, EventInteraction _deleteRequest) {
        base.Init(_window, RandomEventType.Wind, _deleteRequest);
    }

    public override string GetInteractionName() {
        return "event_wind";
    }

    public override void OnEventEnabled() {
        if (!finished) {
            finished = true;
            if (!tip_shown) {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("wind_speed_up"), true);
                tip_shown = true;
            }

           if (Time.realtimeSinceStartup - lastWindSound > 10) {
                lastWindSound = Time.realtimeSinceStartup;
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.mapEventWind);
            }
            window.shipIcreasePercentageTime += BOOST_TIME;
            window.bonusShipSpeedIncreasePercentage = boost;


            finished = true;
            removalRequest(this);
        }
    }
    public override void OnEventDisabled() {

    }

}
