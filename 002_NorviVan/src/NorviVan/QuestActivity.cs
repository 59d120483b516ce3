using UnityEngine;
using UnityEngine.Events;

namespace NorviVan {
	/// <summary>
	/// The live part of an active quest step: created by the runner when the step becomes active,
	/// cleaned up when it stops being active.
	/// </summary>
	public class QuestActivity {
		protected readonly QuestRunner runner;
		protected readonly Quest quest;
		protected readonly QuestStep step;

		public QuestActivity(QuestRunner runner, ActiveStepDescription step) {
			this.runner = runner;
			this.quest = step.quest;
			this.step = step.step;
		}

		public QuestStep Step => step;

		/// <summary>
		/// previousDone is true when the step became active because an earlier one just finished,
		/// false when it is restored as the scene starts.
		/// </summary>
		public virtual void OnActivated(bool previousDone) {
		}

		public virtual void OnCleanup() {
		}

		public void FinishSimpleStep() {
			runner.SetFlag(quest, step.stepId, 1);
		}
	}

	/// <summary>
	/// Runs a callback when the step activates, then finishes the step unless keepActive is set;
	/// finished is called when the step is cleaned up done.
	/// </summary>
	public class CallbackQuestActivity : QuestActivity {
		public delegate void ActivatedDelegate(QuestRunner r, bool previousDone);
		public delegate void FinishedDelegate(QuestRunner r);

		private readonly ActivatedDelegate activated;
		private readonly FinishedDelegate finished;
		private readonly bool keepActive;

		public CallbackQuestActivity(QuestRunner runner, ActiveStepDescription step, ActivatedDelegate activated,
			FinishedDelegate finished = null, bool keepActive = false) : base(runner, step) {
			this.activated = activated;
			this.finished = finished;
			this.keepActive = keepActive;
		}

		public override void OnActivated(bool previousDone) {
			base.OnActivated(previousDone);
			activated?.Invoke(runner, previousDone);
			if (!keepActive) {
				FinishSimpleStep();
			}
		}

		public override void OnCleanup() {
			if (finished != null && step.IsFinished(runner.States.GetOrAddQuestState(quest))) {
				finished(runner);
			}
			base.OnCleanup();
		}
	}

	public class QuestActivityWithStep<StepType> : QuestActivity where StepType : QuestStep {
		public QuestActivityWithStep(QuestRunner runner, ActiveStepDescription step) : base(runner, step) {
		}

		/// <summary>
		/// The cast goes through object because StepType cannot be converted directly; a mismatched
		/// step type throws InvalidCastException.
		/// </summary>
		protected new StepType Step => (StepType)(object)step;
	}

	public class EffectOnlyActivity : QuestActivity {
		public EffectOnlyActivity(QuestRunner runner, ActiveStepDescription step) : base(runner, step) {
		}

		// these steps don't do anything in particular; they only have an effect on other steps.
		public override void OnActivated(bool previousDone) {
			base.OnActivated(previousDone);
            // Setting the flag to 1 marks the step done as soon as it activates.
            runner.SetFlag(this.quest, this.step.stepId, 1);
		}
	}
}
