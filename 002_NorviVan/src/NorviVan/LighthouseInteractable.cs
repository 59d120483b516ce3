/*
 * Shows the translated lighthouse_demo_purpose message in the assigned message window each time
 * the object is interacted with.
 */
using UnityEngine;

namespace NorviVan
{
    [RequireComponent(typeof(Interactable))]
    public class LighthouseInteractable : MonoBehaviour, IInteractableConsumer
    {
        public NorviVan.UI.MessageWindow messageWindow;

        // Start is called before the first frame update
        void Start()
        {

        }

        public void OnInteract(InteractionEvent eventData)
        {
            messageWindow.Show(TranslationHandler.Translate("lighthouse_demo_purpose"));
        }
    }
}
