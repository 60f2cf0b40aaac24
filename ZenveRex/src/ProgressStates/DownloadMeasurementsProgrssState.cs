/*
 * Tracks download progress as six fixed steps, each with a current and a maximum count, and a
 * current-step index kept by the base class. The download code sets each step's maximum by name,
 * and step objects advance themselves. When a step reaches its maximum it moves the owner's index
 * to the next step, stopping at the last one. The percent and step data exposed through the base
 * class are read by the progress poller.
 */
using System;
using PELBEZA.ProgressInterface;
using SK.UserMessage;

namespace ZenveRex.ProgressStates
{
	public class DownloadMeasurementsProgrssState : BaseProgressState
    {

        private IProgressStepState[] pProgressStepItems = null;

        public DownloadMeasurementsProgrssState()
        {
            // Order matters, because finishing a step advances the index to the next array entry.
            // Finish is last, so the index never moves past it. Every maximum starts at 1 until
            // SetMaximumStep changes it.
            pProgressStepItems = new ProcessStep[] {
                        new ProcessStep(this, "LoadLoggerInfoID", 1),
                        new ProcessStep(this, "DownloadRecordDescriptions", 1),
                        new ProcessStep(this, "DownloadMeasurementsInfo", 1),
                        new ProcessStep(this, "DownloadMeasurementData", 1),
                        new ProcessStep(this, "DownloadMeasurements", 1),
                        new ProcessStep(this, "Finish",1)
                    };
            // Starts at the first step, LoadLoggerInfoID.
            ProgressStepItems_Index = 0;
        }

        /// <summary>
        /// Step names are matched ignoring case, and only the first match is changed. An unknown
        /// name does nothing. The current count is not clamped to the new maximum.
        /// </summary>
        public override void SetMaximumStep(String name, double value)
        {
            foreach (ProcessStep _item in pProgressStepItems)
            {
                if (String.Compare(name, _item.Name, true) == 0)
                {
                    _item.MaximumStep = value;
                    return;
                }
            }
        }

        public override void ResetActualProgressStep(String name)
        {
            foreach (ProcessStep _item in pProgressStepItems)
            {
                if (String.Compare(name, _item.Name, true) == 0)
                {
                    _item.ActualStep = 0;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the step's count to its maximum without calling the finish logic, so the
        /// current-step index does not move.
        /// </summary>
        public override void SetFinishActualProgressStep(String name)
        {
            foreach (ProcessStep _item in pProgressStepItems)
            {
                if (String.Compare(name, _item.Name, true) == 0)
                {
                    _item.ActualStep = _item.MaximumStep;
                    return;
                }
            }
        }

        /// <summary>
        /// Konvertierunssschritte ...
        /// </summary>
        public class ProcessStep : IProgressStepState
        {

            private DownloadMeasurementsProgrssState owner;
            #region [Construction ...]

            public ProcessStep(DownloadMeasurementsProgrssState owner, String name, double maximumStep)
            {
                Name = name;
                ActualStep = 0;
                MaximumStep = maximumStep;
                this.owner = owner;
            }
            #endregion

            #region [Properties ...]
            public String Name { get; private set; }
            public double ActualStatePercent
            {
                // For example, maximum 4 and current step 1 gives (100 / 4) * 1 = 25.
                get { return ((100 / MaximumStep) * ActualStep); }
            }


            /// <summary>
            /// Momentaner Step im aktuellen Prozessschritt...
            /// </summary>
            public double ActualStep { get; protected internal set; }


            /// <summary>
            /// Gesamtstep im aktuellen Prozessschritt...
            /// </summary>
            public double MaximumStep { get; internal set; }


            public bool IsFinish
            {
                get { return ActualStep == MaximumStep; }
            }
            #endregion

            #region [Methods ...]
            /// <summary>
            /// Any call that leaves the count at or above the maximum advances the owner's index,
            /// even if this step was already finished. Calling it again on a completed step
            /// therefore skips the index ahead.
            /// </summary>
            public void NextStep()
            {
                ActualStep++;
                if (ActualStep >= MaximumStep)
                {
                    DoFinishStep();
                    ActualStep = MaximumStep;
                }
            }
            /// <summary>
            /// Adds fractional or bulk progress. With maximum 4 and current step 3, AddStep(2)
            /// reaches 5, advances the owner's index and clamps the count to 4, so IsFinish becomes
            /// true.
            /// </summary>
            public void AddStep(double value)
            {
                ActualStep += value;
                if (ActualStep >= MaximumStep)
                {
                    DoFinishStep();
                    ActualStep = MaximumStep;
                }
            }

            /// <summary>
            /// Uses the owner's private array length to keep the index within the array. At the
            /// last step, Finish, the index stays where it is.
            /// </summary>
            protected void DoFinishStep()
            {
                if (owner.ProgressStepItems_Index < owner.pProgressStepItems.Length - 1)
                {
                    owner.ProgressStepItems_Index++;
                }
            }
            #endregion
        }
        #region [override ...]
        #region [override: BaseProgressState]
        protected override IProgressStepState[] ProgressStepItems
        {
            get { return pProgressStepItems; }
        }
        #endregion
        #endregion
    }
}
