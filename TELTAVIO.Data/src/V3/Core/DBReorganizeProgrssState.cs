/*
 * Tracks database reorganization as a sequence of named steps held in one array that can be
 * rebuilt. The constructor and InitCreateIndex set up the three index-building steps, and
 * InitDataReorganization sets up the full nine-step run. Steps are found by the name constants,
 * and each nested ProcessStep, on reaching its maximum, moves the owner's ProgressStepItems_Index
 * forward. Calling an Init method discards the old steps and their progress and restarts the index
 * at 0.
 */
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V3.Core
{
     public  class DBReorganizeProgrssState : BaseProgressState
    {
        /// <summary>
        /// These names are the keys that SetMaximumStep, ResetActualProgressStep and
        /// SetFinishActualProgressStep compare against, without regard to case. Passing a name that
        /// is not in the current array does nothing.
        /// </summary>
        public const string Step_ReorganizationDataLoggerInfo = "ReorganizationDataLoggerInfo";/*DataLoggerInfo => %ROOTDIRECORY%/DataLoggerInfo.MDat*/
        public const string Step_ReorganizationRecords = "ReorganizationRecords";/*Records => %ROOTDIRECORY%/Records.MDat*/
        public const string Step_ReorganizationPreDatLog = "ReorganizationPreDatLog";/*PreDatLog => %ROOTDIRECORY%/PreDatLog.MDat*/
        public const string Step_ReorganizationHyDatLog = "ReorganizationHyDatLog";/*HyDatLog => %ROOTDIRECORY%/HyDatLog.MDat*/

        public const string Step_ImportHyDatLogV1Data = "ImportHyDatLogV1Data";/*конвертация в HyDatLog раннего формата*/

        public const string Step_ReorganizationGPS = "ReorganizationGPS"; /*GPS_Log => %ROOTDIRECORY%/GPS_Log.MDat*/
        public const string Step_CreatePreDatLogIndex = "CreatePreDatLogIndex";
        public const string Step_CreateHyDatLogIndex = "CreateHyDatLogIndex";
        public const string Step_Finish = "Finish";

        /// <summary>
        /// Each Init method replaces this array as a whole; ProcessStep reads its Length through
        /// the owner to bound the index.
        /// </summary>
        private IProgressStepState[] pProgressStepItems = null;

        public DBReorganizeProgrssState()
        {
            // The default layout is the short index-only sequence; the full reorganization needs a
            // later call to InitDataReorganization.
            InitCreateIndex();
        }

        /// <summary>
        /// Создаём шаги для построения индексов
        /// </summary>
        public void InitCreateIndex()
        {
            this.pProgressStepItems = new ProcessStep[] 
            {
                new ProcessStep(this, Step_CreatePreDatLogIndex, (float)1.0 ),
                new ProcessStep(this, Step_CreateHyDatLogIndex, (float)1.0 ),
                new ProcessStep(this, Step_Finish, (float)1.0)
            };

            this.ProgressStepItems_Index = 0;
        }

        /// <summary>
        /// The last three entries repeat the InitCreateIndex sequence, so this layout adds six
        /// reorganization and import steps in front of the index-building steps.
        /// </summary>
        public void InitDataReorganization()
        {
            this.pProgressStepItems = new ProcessStep[]
            {
                new ProcessStep( this, Step_ReorganizationDataLoggerInfo, (float)1.0 ),
                new ProcessStep( this, Step_ReorganizationRecords, (float)1.0 ),
                new ProcessStep( this, Step_ReorganizationPreDatLog, (float)1.0 ),
                new ProcessStep( this, Step_ReorganizationHyDatLog, (float)1.0 ),
                new ProcessStep( this, Step_ImportHyDatLogV1Data, (float)1.0 ),
                new ProcessStep( this, Step_ReorganizationGPS, (float)1.0 ),
                new ProcessStep( this, Step_CreatePreDatLogIndex, (float)1.0 ),
                new ProcessStep( this, Step_CreateHyDatLogIndex, (float)1.0 ),
                new ProcessStep( this, Step_Finish, (float)1.0 )
            };

            // Resetting here keeps the index inside the new nine-element array and pointing at its
            // first step.
            this.ProgressStepItems_Index = 0;
        }

        /// <summary>
        /// Sets how many units NextStep or AddStep must accumulate before the step counts as
        /// finished. For example, a value of 200 needs 200 NextStep calls.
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
        /// Completes the step without calling DoFinishStep, so ProgressStepItems_Index is not
        /// advanced.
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
        public class ProcessStep: IProgressStepState
        {
            DBReorganizeProgrssState owner;          

            /// <summary>
            /// maximumStep is a float here and is widened to the double MaximumStep property.
            /// </summary>
            public ProcessStep(DBReorganizeProgrssState owner, string name, float maximumStep)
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
                    // For example, MaximumStep 200 and ActualStep 50 give (100 / 200) * 50 = 25
                    // percent.
                    return (100 / MaximumStep) * ActualStep;
                }
            }

            public double ActualStep { get; protected internal set; }

            public double MaximumStep { get; internal set ; }

            public bool IsFinish
            {
                get
                {
                    return this.ActualStep == this.MaximumStep;
                }
            }

            /// <summary>
            /// Adds one unit. On reaching or passing the maximum, it first advances the owner's
            /// index and then clamps ActualStep, which the exact comparison in IsFinish depends on.
            /// </summary>
            public void NextStep()
            {
                this.ActualStep += 1;

                if (this.ActualStep >= this.MaximumStep)
                {
                    DoFinishStep();
                    this.ActualStep = this.MaximumStep;
                }
            }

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
                // The bound Length - 1 keeps the index on the last step, Step_Finish, once the
                // sequence is done. For example, three steps stop at index 2.
                if (this.owner.ProgressStepItems_Index < this.owner.pProgressStepItems.Length - 1)
                {
                    this.owner.ProgressStepItems_Index++;
                }
            }
        }
        #endregion
    }
}
