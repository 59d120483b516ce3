/*
 * Keeps the sibling Interactable disabled until a given quest step finishes. If the step's flag is
 * already above 0 at Start, the component stays enabled and no listener is added.
 */
using UnityEngine;

namespace NorviVan.LevelScripts
{
    [RequireComponent(typeof(Interactable))]
    public class InteractableEnabler : MonoBehaviour
    {
        Interactable interactable;

        public string quest;
        public string step;

        void Awake()
        {
            // RequireComponent guarantees that this lookup finds a component.
            interactable = GetComponent<Interactable>();
        }

        void Start()
        {
            if (QuestRunner.current.States.GetFlag(quest, step) <= 0) {
                interactable.enabled = false;
                SingletonTemplate<ObserverEngine>.instance.AddListener<QuestStepFinished>(OnQuestStepFinished);
            }
        }

        void OnQuestStepFinished(object o, QuestStepFinished ev)
        {
            if (ev.quest.id == quest && ev.step.stepId == step)
            {
                interactable.enabled = true;
            }
        }
    }
}
