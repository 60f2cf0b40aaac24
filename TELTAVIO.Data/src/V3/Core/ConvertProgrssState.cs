/*
 * Tracks a conversion run as eight named steps kept in one array, each starting at 0 of a maximum
 * of 1. Callers find steps by name to resize, reset or complete them. Each nested ProcessStep
 * counts its own progress and, on reaching its maximum, moves the owner's ProgressStepItems_Index
 * to the next array entry, so the index follows the steps in declaration order.
 */
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
    public class ConvertProgrssState : BaseProgressState
    {
        private IProgressStepState[] pProgressStepItems = null;

        public ConvertProgrssState()
        {
            this.pProgressStepItems = new ProcessStep[] 
            {
                new ProcessStep(this, "CreateOutput",  (float)1.0 ),
                new ProcessStep(this, "MakeBakeupt",  (float)1.0 ),
                new ProcessStep(this, "CreateEmpty",  (float)1.0 ),
                new ProcessStep(this, "ConvertDataLoggerInfo",  (float)1.0 ),
                new ProcessStep(this, "ConvertRecord",  (float)1.0 ),
                new ProcessStep(this, "ConvertPreDatLog",  (float)1.0 ),
                new ProcessStep(this, "ConvertHyDatLog",  (float)1.0 ),
                new ProcessStep(this, "Finish",  (float)1.0)
            };

            // Starts at the first step, "CreateOutput"; ProcessStep only ever moves this index
            // forward.
            this.ProgressStepItems_Index = 0;
        }


        /// <summary>
        /// Names match without regard to case, and only the first match changes. An unknown name is
        /// ignored silently, and the new maximum is not checked against the current ActualStep.
        /// </summary>
        public override void SetMaximumStep(string name, double value)
        {
            foreach (ProcessStep item in this.pProgressStepItems)
                if (string.Compare(name, item.Name, true) == 0)
                {
                    item.MaximumStep = value;
                    return;
                }
        }

        public override void ResetActualProgressStep(string name)
        {
            foreach (ProcessStep item in this.pProgressStepItems)
                if (string.Compare(name, item.Name, true) == 0)
                {
                    item.ActualStep = 0;
                    return;
                }
        }

        /// <summary>
        /// Sets the counter straight to its maximum without calling DoFinishStep, so
        /// ProgressStepItems_Index stays where it is.
        /// </summary>
        public override void SetFinishActualProgressStep(string name)
        {
            foreach (ProcessStep item in this.pProgressStepItems)
                if (string.Compare(name, item.Name, true) == 0)
                {
                    item.ActualStep = item.MaximumStep;
                    return;
                }
        }


        protected override IProgressStepState[] ProgressStepItems
        {
            get
            {
                return this.pProgressStepItems;
            }
        }

        #region ProcessStep
        public class ProcessStep : IProgressStepState
        {
            ConvertProgrssState owner;

            public ProcessStep(ConvertProgrssState owner, string name, double maximumStep)
            {
                this.Name = name;
                this.ActualStep = 0;
                this.MaximumStep = maximumStep ;
                this.owner = owner;

            }

            public string Name { get; private set; }

            public double ActualStatePercent
            {
                get
                {
                    // Percent of the step done, e.g. MaximumStep 4 and ActualStep 1 give (100 / 4)
                    // * 1 = 25.
                    return (100 / MaximumStep) * ActualStep;
                }
            }

            public double ActualStep { get; protected internal set; }

            public double MaximumStep { get; internal set; }

            public bool IsFinish
            {
                get
                {
                    // Exact equality works because NextStep and AddStep clamp ActualStep to
                    // MaximumStep once it is reached or passed.
                    return this.ActualStep == this.MaximumStep;
                }
            }

            public void NextStep()
            {
                this.ActualStep += 1;

                if (this.ActualStep >= this.MaximumStep)
                {
                    DoFinishStep();
                    this.ActualStep = this.MaximumStep;
                }
            }

            /// <summary>
            /// Example: with MaximumStep 3, AddStep(2.5) leaves 2.5; a second AddStep(2.5) gives 5,
            /// which calls DoFinishStep and is then clamped to 3.
            /// </summary>
            public void AddStep(double value)
            {
                this.ActualStep += value;

                if (this.ActualStep >= this.MaximumStep)
                {
                    DoFinishStep();
                    this.ActualStep = this.MaximumStep;
                }
            }

            protected void DoFinishStep()
            {
                // Advances only while the index is below the last position, so with eight steps it
                // stops at 7 ("Finish") and never runs past the array.
                if (this.owner.ProgressStepItems_Index < this.owner.pProgressStepItems.Length - 1)
                {
                    this.owner.ProgressStepItems_Index++;
                }
            }
        }
        #endregion
    }
}
