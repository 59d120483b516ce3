using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-wide effects: one hint at a time, objects flying to the UI panels, flying texts and
/// particle bursts. Positions of UI objects are screen positions; world objects are converted
/// through the main camera.
/// </summary>
public class EffectDirector : MonoBehaviour
{
    public static EffectDirector activeDirector;

    public GameObject errorHintPrefab;
    public GameObject resourceCostHintPrefab;
    public GameObject flyingFuelPrefab;
    public GameObject flyingTextPrefab;
    public GameObject flyingTicketPrefab;
    public GameObject flyingCoinPrefab;
    public GameObject questEffectPrefab;
    public GameObject gainedResourcePrefab;
    public GameObject heartEffect;
    public GameObject noEffectPrefab;
    public GameObject yesEffectPrefab;
    public GameObject thinkingPrefab;
    public GameObject waterPrefab;
    public GameObject uiBurstParticlePrefabNoGlow;
    public RectTransform uiEffectHolder;
    public GameObject uiGoldPanel;
    public GameObject uiFuelPanel;
    public GameObject uiTicketPanel;
    public Sprite coinResourceIcon;

    GameObject activeHint;
    bool hideOnClick;
    bool waitForRelease;

    const float FLY_INTERVAL = 0.1f;
    const float LOAD_TIME = 0.5f;
    const float QUEST_EFFECT_TIME = 0.75f;
    const float WATER_FLY_TIME = 0.9f;
    const int MAX_WATER_DROPS = 10;
    const int BURST_PARTICLES = 8;

    void Awake()
    {
        activeDirector = this;
    }

    void Update()
    {
        // A hint closed by clicking elsewhere ignores the click that was held when it opened.
        if (activeHint != null && hideOnClick)
        {
            bool mouseDown = ReInput.controllers.Mouse.GetAnyButton();
            if (waitForRelease)
            {
                waitForRelease = mouseDown;
            }
            else if (mouseDown)
            {
                HideHint();
            }
        }
    }

    static Vector3 ScreenPos(GameObject obj)
    {
        return obj.transform is RectTransform ? obj.transform.position : Camera.main.WorldToScreenPoint(obj.transform.position);
    }

    /// <summary>
    /// With showPivot, the hint's showPivotPos point is put on the point of showPivotTransform
    /// given by showPivotTransformPivot (both normalized, 0,0 = bottom left); otherwise it sits at
    /// pos.
    /// </summary>
    public GameObject ShowHint(GameObject prefab, RectTransform parentCanvasTransform, Vector3 pos, string titleText, string descriptionText, bool showPivot, Vector2 showPivotPos, RectTransform showPivotTransform, Vector2 showPivotTransformPivot, bool destroyOnExternalClick = false)
    {
        HideHint();
        activeHint = IxnenexPoolManager.Create(prefab, pos, Quaternion.identity);
        activeHint.transform.SetParent(parentCanvasTransform);
        activeHint.transform.localScale = Vector3.one;
        BasicHint basicHint = activeHint.GetComponent<BasicHint>();
        if (basicHint != null)
        {
            basicHint.ShowHint(titleText, descriptionText);
        }
        if (showPivot)
        {
            RectTransform hintRect = activeHint.transform as RectTransform;
            Rect target = showPivotTransform.rect;
            hintRect.pivot = showPivotPos;
            hintRect.position = showPivotTransform.TransformPoint(new Vector3(target.x + target.width * showPivotTransformPivot.x, target.y + target.height * showPivotTransformPivot.y));
        }
        activeHint.transform.SetAsLastSibling();
        hideOnClick = destroyOnExternalClick;
        waitForRelease = true;
        return activeHint;
    }

    public void HideHint()
    {
        if (activeHint != null)
        {
            IxnenexPoolManager.Return(activeHint);
            activeHint = null;
        }
    }

    void Fly(GameObject prefab, Transform parent, Vector3 start, Vector3 end, float time, Sprite icon, TweenCallback onArrive)
    {
        GameObject flying = IxnenexPoolManager.Create(prefab, start, Quaternion.identity);
        flying.transform.SetParent(parent);
        flying.transform.localScale = Vector3.one;
        if (icon != null)
        {
            flying.GetComponentInChildren<Image>().sprite = icon;
        }
        flying.transform.DOMove(end, time).SetEase(Ease.InQuad).OnComplete(() =>
        {
            IxnenexPoolManager.Return(flying);
            if (onArrive != null)
            {
                onArrive();
            }
        });
    }

    /// <summary>
    /// count objects leave one after another, after delay seconds; sound plays as each arrives.
    /// </summary>
    public void FlyUpObject(GameObject prefab, AudioClip sound, float time, GameObject from, GameObject to, int count, float delay = 0f)
    {
        Vector3 start = ScreenPos(from);
        Vector3 end = ScreenPos(to);
        Sequence sequence = DOTween.Sequence().AppendInterval(delay);
        for (int i = 0; i < count; i++)
        {
            sequence.AppendCallback(() => Fly(prefab, uiEffectHolder, start, end, time, null, () =>
            {
                if (sound != null)
                {
                    MusicHandler.currentHandler.PlayAudio(sound, 0.95f, 1.05f, 0.5f);
                }
            })).AppendInterval(FLY_INTERVAL);
        }
    }

    public void FlyUpCoins(GameObject from, GameObject to, int count, float time)
    {
        FlyUpObject(flyingCoinPrefab, MusicHolder.instance.coinParticleCollisionSound, time, from, to, count);
    }

    public void LoadToShip(GameObject prefab, RectTransform canvas, GameObject from, GameObject to, Sprite icon, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Fly(prefab, canvas, from.transform.position, to.transform.position, LOAD_TIME + i * FLY_INTERVAL, icon, null);
        }
    }

    public void TakeQuestEffect(Vector3 fromScreen, Vector3 to)
    {
        Fly(questEffectPrefab, uiEffectHolder, fromScreen, to, QUEST_EFFECT_TIME, null, null);
    }

    /// <summary>
    /// completed runs when the text has finished flying (see FlyUpText).
    /// </summary>
    public void CreateFlyingText(string text, Sprite icon, Vector3 screenPos, bool fixedSpeed = false, float fontSize = 1f, FlyUpText.OnComplete completed = null, RectTransform parent = null)
    {
        GameObject flyingText = IxnenexPoolManager.Create(flyingTextPrefab, screenPos, Quaternion.identity);
        flyingText.transform.SetParent(parent != null ? parent : uiEffectHolder);
        flyingText.transform.localScale = Vector3.one * fontSize;
        flyingText.GetComponent<FlyUpText>().Init(text, icon, fixedSpeed, completed);
    }

    /// <summary>
    /// The water moves at once; a positive amount goes to the ship, a negative one leaves it. At
    /// most ten drops are shown.
    /// </summary>
    public void TakeWater(int amount, Vector3 from, Vector3 to, ShipData ship)
    {
        ship.AddWater(amount);
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < Mathf.Min(Mathf.Abs(amount), MAX_WATER_DROPS); i++)
        {
            sequence.AppendCallback(() =>
            {
                IxnenexPoolManager.Create(waterPrefab, from, Quaternion.identity).GetComponent<FeedingApple>().Init(to, WATER_FLY_TIME);
            }).AppendInterval(FLY_INTERVAL);
        }
    }

    void SpawnParticle(GameObject prefab, Transform parent, Vector3 screenPos, BurstParticle.ParticleSettings settings)
    {
        GameObject particle = IxnenexPoolManager.Create(prefab, screenPos, Quaternion.identity);
        particle.transform.SetParent(parent);
        particle.GetComponent<BurstParticle>().Init(settings);
        // Init puts the particle on its parent's anchor, so it is moved to its start afterwards.
        particle.transform.position = screenPos;
    }

    public void CreateResourceBurst(Vector3 pos, float scale, Color color)
    {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
        for (int i = 0; i < BURST_PARTICLES; i++)
        {
            BurstParticle.ParticleSettings settings = new BurstParticle.ParticleSettings();
            settings.dx = Random.Range(-60f, 60f) * scale;
            settings.dy = Random.Range(40f, 120f) * scale;
            settings.gravityY = 240f * scale;
            settings.fadeStartTime = 0.3f;
            settings.lifetime = 0.6f;
            settings.scale = scale;
            settings.color = color;
            SpawnParticle(uiBurstParticlePrefabNoGlow, uiEffectHolder, screenPos, settings);
        }
    }

    public void CreateFirework(Vector3 pos)
    {
        CreateResourceBurst(pos, 2f, new Color(Random.Range(0.5f, 1f), Random.Range(0.5f, 1f), Random.Range(0.5f, 1f)));
    }

    /// <summary>
    /// count particles start on a circle of the given radius around screenPos and reach its centre
    /// after time seconds; with fade they fade out over the second half.
    /// </summary>
    public void CreateConvergingUI(GameObject prefab, float time, int count, Transform parent, Color color, bool fade, Vector3 screenPos, float radius)
    {
        for (int i = 0; i < count; i++)
        {
            float angle = Random.Range(0f, 2f * Mathf.PI);
            Vector3 offset = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
            BurstParticle.ParticleSettings settings = new BurstParticle.ParticleSettings();
            settings.dx = -offset.x / time;
            settings.dy = -offset.y / time;
            settings.fadeStartTime = fade ? time / 2f : time;
            settings.lifetime = time;
            settings.scale = 1f;
            settings.color = color;
            SpawnParticle(prefab, parent, screenPos + offset, settings);
        }
    }
}
