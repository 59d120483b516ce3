using UnityEngine;
using DG.Tweening;

namespace NorviVan.LevelScripts
{
    public class BoatEnable : MonoBehaviour
    {
        public GameObject boat;
        public Interactable dockInteractable;

        public string quest;
        public string step;

        /// <summary>
        /// The dock is only locked while the flag is 0 or below. If the step is already done at
        /// load time, no listener is added, and the boat is placed at this object's X at once.
        /// </summary>
        void Start()
        {
            if (QuestRunner.current.States.GetFlag(quest, step) <= 0) {
                dockInteractable.enabled = false;
                SingletonTemplate<ObserverEngine>.instance.AddListener<QuestStepFinished>(OnQuestStepFinished);
            } else {
                Vector3 boatPosition = boat.transform.position;
                boatPosition.x = transform.position.x;
                boat.transform.position = boatPosition;
            }
        }

        void OnQuestStepFinished(object o, QuestStepFinished ev)
        {
            if (ev.quest.id == quest && ev.step.stepId == step)
            {
                dockInteractable.enabled = true;
                // Slides the boat along X to this object's X over 0.8 seconds, so the boat comes
                // in when the step finishes.
                boat.transform.DOMoveX(transform.position.x, 0.8f);
                // Unsubscribes after the first match, so the boat moves only once.
                SingletonTemplate<ObserverEngine>.instance.RemoveListener<QuestStepFinished>(OnQuestStepFinished);
            }
        }
    }
}
