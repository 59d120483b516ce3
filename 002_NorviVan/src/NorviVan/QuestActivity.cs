using UnityEngine;
using UnityEngine.Events;

namespace NorviVan {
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
