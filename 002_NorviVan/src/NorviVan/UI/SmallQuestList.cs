/*
 * Shows a compact list of the active quest steps and slides it in or out with DOTween. Refresh
 * asks the QuestRunner for active steps, keeps the visible steps of started quests and passes them
 * as rows to a DataItemContainer. While no runner exists, it retries through Util.RunNext. A
 * step-finished event plays a sound for visible steps, redraws the rows at once and schedules a
 * full Refresh after RefreshDelay; a flag update only redraws the rows.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class SmallQuestList : MonoBehaviour
    {
        /// <summary>
        /// Seconds between a step-finished event and the full rebuild; each further event in that
        /// time restarts the wait.
        /// </summary>
        public float RefreshDelay = 0.3f;

        public DataItemContainer itemList;

        public float CollapsedOffset = -40f;
        public float RightSidePadding = 20f;
        public Image button;
        public QuestWindow bigWindow;

        private List<ActiveStepDescription> allActiveSteps = new List<ActiveStepDescription>();

        public void Refresh()
        {
            // Cleared before the runner check, so a deferred retry also starts from an empty list.
            allActiveSteps.Clear();

            var runner = QuestRunner.current;
            if (runner == null)
            {
                Util.RunNext(this, () => Refresh());
                return;
            }

            runner.GetActiveSteps(allActiveSteps, true);

            var items = new List<object>();
            var i = -1;
            foreach (var stepData in allActiveSteps)
            {
                i++;
                var quest = stepData.quest;
                var step = stepData.step;
                var depth = stepData.depth;
                if (!step.visible)
                {
                    continue;
                }

                var state = runner.States.GetOrAddQuestState(quest);

                if (state.progress == QuestState.State.Unlocked)
                {
                    continue;
                }

                // A top-level step (no parrent) is listed only if a later entry of the same quest,
                // found before another quest's entries begin, is visible; a quest header with no
                // visible step below it is dropped.
                if (stepData.parrent == null)
                {
                    var hasVisibleIndicator = false;
                    for (int j = i + 1; j < allActiveSteps.Count; j++)
                    {
                        if (allActiveSteps[j].quest != quest)
                        {
                            break;
                        }

                        if (allActiveSteps[j].step.visible)
                        {
                            hasVisibleIndicator = true;
                            break;
                        }
                    }

                    if (!hasVisibleIndicator)
                    {
                        continue;
                    }
                }
                
                // Same style rule as in QuestWindow, except that here NestedQuestStep is the step
                // type forced to a check.
                QuestProgressDisplayStyle progress =
                    step.CountNeeded > 1 ? QuestProgressDisplayStyle.Progress : QuestProgressDisplayStyle.Check;
                if (step is NestedQuestStep)
                {
                    progress = QuestProgressDisplayStyle.Check;
                }

                if (step.displayStyleOverride.HasValue)
                {
                    progress = step.displayStyleOverride.Value;
                }

                items.Add(new QuestListData()
                {
                    quest = quest,
                    step = step,
                    depth = depth,
                    state = state,
                    progressStyle = progress,
                });
            }

            itemList.SetData(items);
            // With the big window hidden the list stays where it is and the button shakes;
            // otherwise the list expands when it has rows and collapses when it is empty.
            if (bigWindow.CurrentDisplayMode == QuestWindow.DisplayMode.None)
            {
                button.transform.DOShakePosition(0.7f, 3, 10, 90);
            }
            else
            {
                Expand(items.Count > 0);
            }
        }

        private void UpdateProgress()
        {
            itemList.RefreshItemViews();
        }

        private Coroutine delayedUpdate;

        private void MakePendingRefresh()
        {
            // An inactive object cannot start coroutines, and OnEnable refreshes anyway.
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Stopping the earlier pending run means a burst of events ends in a single Refresh,
            // RefreshDelay after the last event.
            if (delayedUpdate != null)
            {
                StopCoroutine(delayedUpdate);
                delayedUpdate = null;
            }

            delayedUpdate = Util.RunAfter(this, RefreshDelay, () => Refresh());
        }

        private CanvasGroup group;

        private void Awake()
        {
            group = GetComponent<CanvasGroup>();

            // Listeners are added in Awake, so row redraws still happen while the list is
            // disabled.
            SingletonTemplate<ObserverEngine>.instance.AddListener<QuestStepFinished>(OnQuestStepFinished);
            SingletonTemplate<ObserverEngine>.instance.AddListener<QuestFlagsUdated>(OnFlagsUpdated);
        }

        private void OnQuestStepFinished(object o, QuestStepFinished info)
        {
            if (info.step.visible)
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questPartComplete, 1, 1, 1, true, false, false, false, 0.1f);
            }

            UpdateProgress();
            MakePendingRefresh();
        }

        public void ButtonClicked()
        {
            ObserverEngine.SendEventG(this,
                new SceneControls.WindowRequestEvent(SceneControls.MenuId.QuestMenu, MenuManager.OpenEventKind.Show));
        }

        private void OnFlagsUpdated(object o, QuestFlagsUdated ev)
        {
            itemList.RefreshItemViews();
        }

        private void OnEnable()
        {
            Refresh();
        }

        public void Expand(bool expand)
        {
            var rect = transform as RectTransform;

            if (expand)
            {
                // Expanded, the list slides to RightSidePadding. Collapsed, it moves to its own
                // width plus CollapsedOffset: a list 300 wide ends at x = 260 with the default
                // -40.
                rect.DOAnchorPosX(RightSidePadding, 0.4f)
                    .SetEase(Ease.OutBack, 2);
            }
            else
            {
                rect.DOAnchorPosX(rect.rect.width + CollapsedOffset, 0.4f)
                    .SetEase(Ease.OutBack, 1);
            }
        }
    }
}
