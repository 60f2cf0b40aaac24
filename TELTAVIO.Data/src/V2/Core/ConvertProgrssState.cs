using System;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Data.V2.Core
{
    /// <summary>
    /// Fixed list of eight conversion steps; completing one moves the owner's index to the next.
    /// </summary>
    public class ConvertProgrssState : BaseProgressState
    {
        #region ProgressStepItems
        /// <summary>
        /// Progress of one step; reaching MaximumStep advances the owner once.
        /// </summary>
        public class ProcessStep : IProgressStepState
        {
            private ConvertProgrssState owner = null;

            public ProcessStep(ConvertProgrssState owner, String name, double maximumStep)
            {
                this.Name = name;
                this.ActualStep = 0.0;
                this.MaximumStep = maximumStep;
                this.owner = owner;
            }

            /// <summary>
            /// Name des Schrittes.
            /// </summary>
            public string Name
            {
                get { return this.pName; }
                private set { this.pName = value; }
            }
            private string pName = null;

            /// <summary>
            /// Ausgabe des akutell erreichten fortschrittes in Prozent des 
            /// Aktuellen Prozessschrittes.
            /// </summary>
            public double ActualStatePercent
            {
                // With MaximumStep 0 this divides by zero, giving NaN or infinity.
                get { return (100.0 / this.MaximumStep) * this.ActualStep; }
            }
            
            /// <summary>
            /// Aktuell erreichter Wert. Der Prozesschritt wird automatisch auf den nächsten
            /// Schritt geschaltet so das fortschritt auch in zwei Prozessschritten geteilt
            /// erfolgen kann.
            /// </summary>
            public double ActualStep
            {
                get { return this.pActualStep; }
                protected internal set { this.pActualStep = value; }
            }
            private double pActualStep = 0;

            /// <summary>
            /// Gesamtanzahl der Wert, welche ein Schritt benötigt um den Schritt
            /// zu vollenden und den Prozesschritt auf den nächsten Schritt zu schalten.
            /// </summary>
            public double MaximumStep
            {
                get { return this.pMaximumStep; }
                internal set { this.pMaximumStep = value; }
            }
            private double pMaximumStep = 0;

            /// <summary>
            /// Zeigt an ob der Schritt abgeschlossen ist.
            /// </summary>
            public Boolean IsFinish
            {
                // Exact double compare; AddStep clamps to MaximumStep so overshoot still reads
                // finished.
                get { return this.ActualStep == this.MaximumStep; }
            }
            /// <summary>
            /// Setzt denn aktuellen Wert um 1 Hoch.
            /// </summary>
            public void NextStep()
            {
                // Each call at or past the maximum advances the owner again.
                this.ActualStep += 1.0;
                // Fortschritt auf nächste Stufe schalten.
                if (this.ActualStep >= this.MaximumStep)
                {
                    // Notifikation.
                    this.DoFinishStep();
                    // Aktuellen Status korrigieren.
                    this.ActualStep = this.MaximumStep;
                }
            }

            /// <summary>
            /// Setzt denn aktuellen Wert um Value Hoch.
            /// </summary>
            public void AddStep(Double value)
            {
                // Negative values lower the progress without any check.
                this.ActualStep += value;
                // Fortschritt auf nächste Stufe schalten.
                if (this.ActualStep >= this.MaximumStep)
                {
                    // Notifikation.
                    this.DoFinishStep();
                    // Aktuellen Status korrigieren.
                    this.ActualStep = this.MaximumStep;
                }
            }

            /// <summary>
            /// Stops at the last step so the index never runs past the array.
            /// </summary>
            protected void DoFinishStep()
            {
                // Prüfung.
                if (this.owner.ProgressStepItems_Index < this.owner.pProgressStepItems.Length - 1)
                {
                    // Auf nächsten Schritt Springen.
                    this.owner.ProgressStepItems_Index += 1;
                }
            }
        }
        #endregion
        #region Private Properties
        private IProgressStepState[] pProgressStepItems = null;
        #endregion

        #region ProtectedProperties
        protected override IProgressStepState[] ProgressStepItems
        {
            get { return this.pProgressStepItems; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Each step starts with maximum 1 until SetMaximumStep changes it.
        /// </summary>
        public ConvertProgrssState()
        {
            // Aufgabensatz laden.
            this.pProgressStepItems = new IProgressStepState[]{
                new ProcessStep(this,"CreateOutput",1),
                new ProcessStep(this,"MakeBakeupt",1),
                new ProcessStep(this,"CreateEmpty",1),
                new ProcessStep(this,"ConvertDataLoggerInfo",1),
                new ProcessStep(this,"ConvertRecord",1),
                new ProcessStep(this,"ConvertPreDatLog",1),
                new ProcessStep(this,"ConvertHyDatLog",1),
                new ProcessStep(this,"Finish",1)
            };
            // Zurücksetzen.
            this.ProgressStepItems_Index = 0;
        }

        /// <summary>
        /// Case-insensitive; an unknown name is ignored.
        /// </summary>
        public override void SetMaximumStep(string name, double value)
        {
            foreach (ProcessStep b in this.pProgressStepItems)
            {
                if (String.Compare(name, b.Name, true) == 0)
                {
                    b.MaximumStep = value;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets only the value; the owner's index is not moved back.
        /// </summary>
        public override void ResetActualProgressStep(string name)
        {
            foreach (ProcessStep b in this.pProgressStepItems)
            {
                if (String.Compare(name, b.Name, true) == 0)
                {
                    b.ActualStep = 0;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the value directly, so the owner's index is not advanced.
        /// </summary>
        public override void SetFinishActualProgressStep(string name)
        {
            foreach (ProcessStep b in this.pProgressStepItems)
            {
                if (String.Compare(name, b.Name, true) == 0)
                {
                    b.ActualStep = b.MaximumStep;
                    break;
                }
            }
        }
        #endregion
    }
}
