//it's quite unfortunate that there are two implementations, but it is what is.
using TMPro;
using UnityEngine;
using NorviVan.UI;

namespace NorviVan.UI
{
    /// <summary>
    /// Compact quest row. It shows either a quest header (no step) or a single step, indented by
    /// depth, with an optional check mark. In Count style it also shows a progress fraction, which
    /// can be prefixed with pending progress in green.
    /// </summary>
    public class CompactQuestListItem : DataItemDisplayBase<QuestListData>
    {
        public TextMeshProUGUI text;
        public TextMeshProUGUI progress;
        public UnityEngine.UI.Image check;
        public float indentation = 0f;
        private UnityEngine.UI.LayoutGroup layout;

        private void Awake()
        {
            layout = GetComponent<UnityEngine.UI.LayoutGroup>();
        }

        public override void SetData(object newData)
        {
            base.SetData(newData);
            // Padding grows linearly with depth. With the default indentation of 0 every row is
            // flush left; an indentation of 12 at depth 2 gives 24 px.
            layout.padding.left = (int)(indentation * data.depth);
            // A null step means the row stands for the quest itself. Its description is revealed
            // only once the whole quest is finished; until then a translated placeholder is shown.
            if (data.step == null)
            {
                progress.gameObject.SetActive(false);
                if (data.state.progress == QuestState.State.Finished)
                {
                    text.text = data.quest.steps.ShortDescription;
                    // The check image is optional in this compact variant, hence the
                    // null checks.
                    if (check != null) check.gameObject.SetActive(true);
                } else
                {
                    text.text = TranslationHandler.Translate("quest.unknown");
                    if (check != null) check.gameObject.SetActive(false);
                }
            }
            else
            {
                if (data.progressStyle == QuestProgressDisplayStyle.OnlyCheckMark ||
                            data.progressStyle == QuestProgressDisplayStyle.Count)
                {
                    if (check != null) check.gameObject.SetActive(data.step.IsFinished(data.state));
                }
                if (data.progressStyle == QuestProgressDisplayStyle.Count)
                {
                    // Pending progress appears in green before the counted progress while the step
                    // is unfinished: pending 2, flag 3 and 5 needed reads (2)3/5. The zero-width
                    // space lets the text wrap after the slash.
                    var startAt = data.state.GetPendingFlag(data.step.stepId);
                    if (startAt > 0 && !data.step.IsFinished(data.state)) {
                        progress.text = string.Format("<color=#15ad4b>({0})</color>{1}/\u200B{2}", startAt, data.state.GetFlag(data.step), data.step.CountNeeded);
                    } else
                    {
                        progress.text = string.Format("{0}/\u200B{1}", data.state.GetFlag(data.step), data.step.CountNeeded);
                    }
                    progress.gameObject.SetActive(true);
                }
                else
                {
                    progress.gameObject.SetActive(false);
                }
                text.text = data.step.ShortDescription;
            }
        }
    }

    /// <summary>
    /// Full quest row. It works like the compact row but uses long descriptions, needs the check
    /// image and indents 2 per depth level by default. Completed entries are struck through, and
    /// there is no pending-progress prefix.
    /// </summary>
    public class QuestListItem : DataItemDisplayBase<QuestListData>
    {
        public TextMeshProUGUI text;
        public TextMeshProUGUI progress;
        public UnityEngine.UI.Image check;
        public float indentation = 2f;
        private UnityEngine.UI.LayoutGroup layout;

        private void Awake()
        {
            layout = GetComponent<UnityEngine.UI.LayoutGroup>();
        }

        /// <summary>
        /// Flips only the strikethrough bit of the font style, keeping bold, italic or any other
        /// flags already set.
        /// </summary>
        private void SetStrikeThrough(TextMeshProUGUI text, bool enabled)
        {
            if (enabled)
            {
                text.fontStyle |= TMPro.FontStyles.Strikethrough;
            }
            else
            {
                text.fontStyle &= ~TMPro.FontStyles.Strikethrough;
            }
        }
        public override void SetData(object newData)
        {
            base.SetData(newData);
            layout.padding.left = (int)(indentation * data.depth);
            if (data.step == null)
            {
                progress.gameObject.SetActive(false);
                // A finished quest shows its long description, checked and struck through. An
                // unfinished quest shows the placeholder with both cleared.
                bool visibleChecked = data.state.progress == QuestState.State.Finished;
                if (visibleChecked) {
                    text.text = data.quest.steps.LongDescription;
                } else
                {
                    text.text = TranslationHandler.Translate("quest.unknown");
                }
                check.gameObject.SetActive(visibleChecked);
                SetStrikeThrough(text, visibleChecked);
            }
            else
            {
                // With OnlyCheckMark or Count, the check and strikethrough follow the step's
                // finished state. Other styles don't touch either one.
                if (data.progressStyle == QuestProgressDisplayStyle.OnlyCheckMark ||
                    data.progressStyle == QuestProgressDisplayStyle.Count)
                {
                    bool visibleChecked = data.step.IsFinished(data.state);
                    check.gameObject.SetActive(visibleChecked);
                    SetStrikeThrough(text, visibleChecked);
                }
                if (data.progressStyle == QuestProgressDisplayStyle.Count)
                {
                    // Shows counted progress against the amount the step needs: 3 of 5 reads 3/5.
                    progress.text = string.Format("{0}/\u200B{1}", data.state.GetFlag(data.step), data.step.CountNeeded);
                    progress.gameObject.SetActive(true);
                }
                else
                {
                    progress.gameObject.SetActive(false);
                }
                text.text = data.step.LongDescription;
            }
        }
    }
}
