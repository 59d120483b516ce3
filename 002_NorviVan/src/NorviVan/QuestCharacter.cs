using UnityEngine;
using UnityEngine.Events;
using NorviVan.UI;

namespace NorviVan
{
    /// <summary>
    /// A character the player talks to. Interacting announces the talk (which starts the
    /// character's unlocked quests), then plays the forced actions and offers the menu actions
    /// gathered from the providers on this object and those registered with the quest runner.
    /// </summary>
    [RequireComponent(typeof(Interactable))]
    public class QuestCharacter : MonoBehaviour, IInteractableConsumer
    {
        public string character;

        public void OnInteract(InteractionEvent eventData)
        {
            ObserverEngine.SendEventG(this, new QuestCharacterInteraction() { target = this });

            var actions = new DialogActions();
            foreach (var provider in GetComponents<DialogActionProvider>())
                provider.GetDialogActions(character, actions);
            QuestRunner.current.GetDialogActions(character, actions);
            RunForced(actions, 0);
        }

        private void RunForced(DialogActions actions, int index)
        {
            if (index < actions.forcedActions.Count)
            {
                RunAction(actions.forcedActions[index], () => RunForced(actions, index + 1));
                return;
            }
            UIFlyingEffects.instance.ShowChoice(character,
                "<b><color=orange>" + TranslationHandler.Translate("character.header." + character) + "</color></b> ",
                TranslationHandler.Translate("character.greeting." + character), actions, (int choice) => {
                    // -1 when the choice was cancelled.
                    if (choice >= 0)
                        RunAction(actions.menuActions[choice], null);
                }, true);
        }

        /// <summary>
        /// An action with a dialog runs when its dialog closes.
        /// </summary>
        private void RunAction(DialogActions.DialogAction action, UnityAction then)
        {
            UnityAction done = () => {
                action.action?.Invoke();
                then?.Invoke();
            };
            if (action.dialog != null)
                UIFlyingEffects.instance.ShowDialog(action.dialog, done, action.keepOpened);
            else
                done();
        }
    }
}
