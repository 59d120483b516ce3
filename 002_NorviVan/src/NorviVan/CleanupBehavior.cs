/*
 * Subscribes to EarlyCleanupEvent on enable and unsubscribes once, on whichever comes first: the
 * event firing or the component being disabled. The needCleanup flag turns later Cleanup calls
 * into no-ops until the next OnEnable.
 */
using UnityEngine;

namespace NorviVan
{
    public class CleanupBehavior : MonoBehaviour
    {
        protected bool needCleanup;

        protected virtual void OnEnable()
        {
            needCleanup = true;
            SingletonTemplate<ObserverEngine>.instance.AddListener<EarlyCleanupEvent>(CallCleanup);
        }

        protected void OnDisable()
        {
            this.Cleanup();
        }

        void CallCleanup(object o, EarlyCleanupEvent ev)
        {
            this.Cleanup();
        }

        protected virtual void Cleanup()
        {
            if (needCleanup)
            {
                // Removal tolerates a null ObserverEngine instance.
                SingletonTemplate<ObserverEngine>.instance?.RemoveListener<EarlyCleanupEvent>(CallCleanup);
                needCleanup = false;
            }
        }
    }
}
