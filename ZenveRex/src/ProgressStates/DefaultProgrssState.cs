/*
 * Tracks progress over a named, ordered list of steps, each with its own maximum. Init builds one
 * ProcessStep per name/maximum pair and starts the base class's current index at 0. Each
 * ProcessStep keeps a reference to its owner: when NextStep or AddStep reaches the maximum, the
 * step clamps its count and moves the owner's index forward, stopping at the last step. Name
 * lookups ignore case and act on the first match only.
 */
using System.Collections.Generic;
using PELBEZA.ProgressInterface;

namespace ZenveRex.ProgressStates
{
    public class DefaultProgrssState : BaseProgressState
    {
        /// <summary>
        /// Null until Init runs; the name-based methods below go through it with foreach, so they
        /// need Init first.
        /// </summary>
        private IProgressStepState[] pProgressStepItems = null;
        /// <summary>
        /// Liefert die Anzahl aller Fortschrittsschritte
        /// </summary>
        public int ProgressStepCount
        {
            get
            {
                if (pProgressStepItems == null) return 0;
                return pProgressStepItems.Length;
            }
        }

        public int ActualProgressStepIndex
        {
            get
            {
                return ProgressStepItems_Index;
            }
        }

        public DefaultProgrssState() { }

        public DefaultProgrssState(KeyValuePair<string, double>[] steps)
        {
            Init(steps);
        }

        /// <summary>
        /// Initialisiert die Fortschrittsschritte.
        /// </summary>
        /// <param name="steps"></param>
        public void Init(params KeyValuePair<string, double>[] steps)
        {
            // Calling Init again replaces every step and moves the current index back to 0; an
            // empty array gives zero steps.
            pProgressStepItems = new ProcessStep[steps.Length];
            for (int i = 0; i < steps.Length; i++)
            {
                pProgressStepItems[i] = new ProcessStep(this, steps[i].Key, steps[i].Value);
            }
            ProgressStepItems_Index = 0;
        }

        public string GetProgressStepName(int index)
        {
            // No range check, so an index outside 0 to ProgressStepCount - 1 throws.
            return pProgressStepItems[index].Name;
        }

        /// <summary>
        /// A new maximum does not clamp an ActualStep that is already larger.
        /// </summary>
        public override void SetMaximumStep(string name, double value)
        {
            foreach (ProcessStep item in pProgressStepItems)
            {
                if (string.Compare(name, item.Name, true) == 0)
                {
                    item.MaximumStep = value;
                    break;
                }
            }
        }

        public override void ResetActualProgressStep(string name)
        {
            foreach (ProcessStep item in pProgressStepItems)
            {
                if (string.Compare(name, item.Name, true) == 0)
                {
                    item.ActualStep = 0;
                    break;
                }
            }
        }

        public override void SetFinishActualProgressStep(string name)
        {
            foreach (ProcessStep item in pProgressStepItems)
            {
                if (string.Compare(name, item.Name, true) == 0)
                {
                    // Jumps straight to the maximum without calling DoFinishStep, so the owner's
                    // current index does not move.
                    item.ActualStep = item.MaximumStep;
                    break;
                }
            }
        }

        protected override IProgressStepState[] ProgressStepItems
        {
            get { return pProgressStepItems; }
        }

        public class ProcessStep : IProgressStepState
        {
            private DefaultProgrssState owner;

            public ProcessStep(DefaultProgrssState owner, string name, double maximumStep)
            {
                Name = name;
                ActualStep = 0;
                MaximumStep = maximumStep;
                this.owner = owner;
            }

            public string Name { get; private set; }

            public double ActualStatePercent
            {
                get
                {
                    // For example, 3 of 12 gives 25. With MaximumStep 0, the result is NaN or
                    // infinity.
                    return ((ActualStep / MaximumStep) * 100);
                }
            }

            public double ActualStep { get; protected internal set; }

            public double MaximumStep { get; internal set; }

            public bool IsFinish
            {
                get
                {
                    // Uses exact equality. NextStep and AddStep clamp to MaximumStep, so equality
                    // holds after they finish.
                    return (ActualStep == MaximumStep);
                }
            }

            public void NextStep()
            {
                // With a maximum of 2.5, three calls give 1, 2 and then 3, which is clamped to 2.5
                // and advances the owner.
                ActualStep +=1;
                if (ActualStep >= MaximumStep)
                {
                    DoFinishStep();
                    ActualStep = MaximumStep;
                }
            }
            
            public void AddStep(double value)
            {
                ActualStep += value;
                if (ActualStep >= MaximumStep)
                {
                    DoFinishStep();
                    ActualStep = MaximumStep;
                }
            }

            protected void DoFinishStep()
            {
                // Moves the owner's current index by one, whichever step finished, and never past
                // the last step.
                if (owner.ProgressStepItems_Index < owner.pProgressStepItems.Length - 1)
                {
                    owner.ProgressStepItems_Index++;
                }
            }
        }
    }
}
