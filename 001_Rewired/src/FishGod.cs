/*
 * Drives a fish creature that rises when a "ship_info" message arrives, opens its mouth and takes
 * a feeding. Feed starts a loop in which Update throws one item every FEED_INTERVAL. After the
 * last throw, chained DOTween delays play the close, blush and happy effects. The fish then sinks,
 * sends an "apples" message to "monster" and calls the DoneFeed callback. While the fish is up and
 * not feeding, the eye bobs.
 */
using UnityEngine;
using DG.Tweening;

public class FishGod : MonoBehaviour, ObserverEngine.ObserverListener
{
  public GameObject mouthPos;
  public GameObject[] applePrefab;
  public GameObject happyPrefab;

  public delegate void DoneFeed();

  public BuildingInteractionIcon icon;

  public GameObject eyeLooks;
  public GameObject eyeNormal;
  public GameObject blush;

  public GameObject overlay;

  public BasicAnimation openAnimation;
  public BasicAnimation closeAnimation;

  private void Awake()
  {
    baseEyeY = eyeNormal.transform.position.y;
    baseFishY = transform.position.y;

    // The fish starts 200 units below its scene height, and Receive raises it back to that height.
    transform.position = new Vector3(transform.position.x, baseFishY - 200, transform.position.z);

    blush.gameObject.SetActive(false);
    SingletonTemplate<ObserverEngine>.instance.AddListener("ship_info", this);
  }

  private void Start()
  {
    icon.gameObject.SetActive(false);
    transform.position = new Vector3(transform.position.x, baseFishY - 200, transform.position.z);
  }

  const float FEED_INTERVAL = 0.3f;
  private float lastFeed;

  private int doneAmount;

  private float baseEyeY;
  private float baseFishY;

  private Vector3 fromPos;

  DoneFeed doneFeed;

  bool feeding;
  bool appeared;
  bool eyeMoveEnabled;

  int amount;

  const float FISH_APPEAR_TIME = 2f;

  void Update()
  {
    if (feeding)
    {
      if (amount > 0)
      {
        // lastFeed is zero before the first feed, so the first item flies on the first frame. Each
        // throw then leaves it at FEED_INTERVAL, so a later feed waits 0.3 seconds before its
        // first throw.
        lastFeed -= Time.deltaTime;

        if (lastFeed <= 0)
        {
          lastFeed = FEED_INTERVAL;
          amount--;
          GameObject gobj = IxnenexPoolManager.Create(EffectDirector.activeDirector.waterPrefab, fromPos, Quaternion.identity);
          // Each item reaches the mouth in 0.9 seconds, matching the 0.9-second wait before the
          // closing steps below.
          gobj.GetComponent<FeedingApple>().Init(mouthPos.transform.position, 0.9f);
          MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.throwSound, 0.95f, 1.05f, 1f);

          if (amount == 0)
          {
            feeding = false;

            DOTween.Sequence().AppendInterval(0.9f).OnComplete(() =>
            {
              eyeLooks.transform.DOMoveY(eyeLooks.transform.position.y - 2f, 0.5f);
              MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.openMouth); // quit audio
              overlay.gameObject.SetActive(false);
              closeAnimation.enabled = true;

              // The wait is the close animation's frame time multiplied by the open animation's
              // frame count.
              DOTween.Sequence().AppendInterval(closeAnimation.animTime * openAnimation.animationParts.Length).OnComplete(() =>
              {
                DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
                {
                  blush.gameObject.SetActive(true);
                  MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound); // success audio
                  DOTween.Sequence().AppendInterval(0.25f).AppendCallback(() =>
                  {
                    Sequence enem = DOTween.Sequence();

                    for (int i = 0; i < 8; i++)
                    {
                      // Eight bursts 0.1 seconds apart spawn two happy effects each, 16 in all,
                      // inside the 2-second pause that follows.
                      enem.AppendInterval(0.1f).AppendCallback(() =>
                      {
                        for (int j = 0; j < 2; j++)
                        {
                          // The integer Random.Range gives -90 to 89 degrees. Sine for x and
                          // cosine for y place each effect on an upper half-circle 80 to 120 units
                          // from the mouth; angle 0 is straight up. This local amount is that
                          // radius and hides the field.
                          float angle = Random.Range(-90, 90) * Mathf.Deg2Rad;
                          float amount = Random.Range(80f, 120f);
                          float xg = Mathf.Sin(angle) * amount;
                          float yg = Mathf.Cos(angle) * amount;
                          GameObject ggg = IxnenexPoolManager.Create(happyPrefab, mouthPos.transform.position + new Vector3(xg, yg), Quaternion.identity);
                        }
                      });
                    }
                  }).AppendInterval(2f /*happy time*/).OnComplete(() =>
                  {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.disappearRumble); // disappear audio

                    transform.DOMoveY(baseFishY - 200, 2f).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                      // send the info that the fish is picked
                      ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage("apples");
                      // Reports the full requested amount, not the number of items thrown.
                      message.data.Add(0, doneAmount);
                      SingletonTemplate<ObserverEngine>.instance.SendGameMessage("monster", message);

                      if (doneFeed != null)
                        doneFeed();
                    });
                  });
                });

              });
            }); // one move complete    
          }
        }
      }
    }
    else
    {
      if (appeared)
      {
        // Bobs the eye one unit up and down around baseEyeY, using the unscaled real-time clock.
        eyeNormal.transform.position = new Vector3(eyeNormal.transform.position.x, baseEyeY + Mathf.Sin(Time.realtimeSinceStartup * 2f));
      }
    }
  }

  public void Feed(Vector3 _from, int _amount, DoneFeed _doneFeed)
  {
    doneFeed = _doneFeed;

    doneAmount = _amount;

    icon.gameObject.SetActive(false);

    // Only the visuals are capped: a feed of 25 throws 10 items, while doneAmount keeps 25 for the
    // final message.
    amount = Mathf.Min(_amount, 10);
    feeding = true;

    fromPos = _from;

    eyeNormal.gameObject.SetActive(false);
    eyeLooks.gameObject.SetActive(true);
    eyeLooks.transform.DOMoveY(eyeLooks.transform.position.y + 2f, 0.5f).OnComplete(() =>
    {
      eyeMoveEnabled = true;
      // From here on, baseEyeY holds the raised height of the looking eye, not the normal eye.
      baseEyeY = eyeLooks.transform.position.y;
    });
  }

  public void Receive(ObserverEngine.ObserverMessage message)
  {
    DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
    {
      MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.appearRumble); // appear audio
    });

    transform.DOMoveY(baseFishY, 2f).OnComplete(() =>
    {
      DOTween.Sequence().AppendInterval(1f).OnComplete(() =>
      {
        icon.gameObject.SetActive(true);
        icon.FadeIn();
        openAnimation.enabled = true;
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.openMouth);

        DOTween.Sequence().AppendInterval(openAnimation.animTime * openAnimation.animationParts.Length).OnComplete(() =>
        {
          openAnimation.enabled = false;
          overlay.gameObject.SetActive(true);
          // appeared turns on only after the open animation has played through, so the eye bob
          // starts together with the overlay.
          appeared = true;
        }
        );
      }
      );
    }).SetEase(Ease.InSine);
  }
}
