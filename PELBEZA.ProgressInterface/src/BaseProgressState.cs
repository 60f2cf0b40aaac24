/*
 * Computes overall progress across an ordered array of step states that a derived class supplies,
 * with the current step held as an index into that array. SetProgressStep picks the step by
 * case-insensitive name, and the overall percent splits 100 evenly among the steps, adding the
 * current step's own fraction. Until a step is selected the index is -1, so the getters return
 * null, -1 or 0.
 */
using System;

namespace PELBEZA.ProgressInterface {
	public abstract class BaseProgressState : IProgressState {
		protected readonly object SyncRoot = new object();
		/// <summary>
		/// -1 means no step is selected; the getters treat any out-of-range index the same way.
		/// </summary>
		protected volatile int ProgressStepItems_Index = -1;
		private volatile string pInfoMessage = String.Empty;

		#region abstract

		public abstract void SetMaximumStep(string name, double Value);

		public abstract void ResetActualProgressStep(string name);

		public abstract void SetFinishActualProgressStep(string name);


		protected abstract IProgressStepState[] ProgressStepItems { get; }

		#endregion abstract

		#region properties

		public IProgressStepState ActualProgressStep {
			get {
				if (ProgressStepItems == null || ProgressStepItems.Length == 0)
					return null;
				if (ProgressStepItems_Index < 0 ||
					ProgressStepItems_Index >= ProgressStepItems.Length)
					return null;
				return ProgressStepItems[ProgressStepItems_Index];
			}
		}

		public double ActualStatePercent {
			get {
				if (ActualProgressStep != null)
					return (100.0 / (ProgressStepMaximum + 1.0)) * (ActualProgressStepNumber + (ActualProgressStep.ActualStatePercent / 100.0));
				// With no valid step there is no progress to report, so this yields zero.
				return 0.0;
			}
		}


		public double ActualProgressStepNumber {
			get { return ProgressStepItems_Index; }
		}

		public double ProgressStepMaximum {
			get {
				if (ProgressStepItems == null || ProgressStepItems.Length == 0)
					return -1.0;
				if (ProgressStepItems_Index < 0 || 
					ProgressStepItems_Index >= ProgressStepItems.Length)
					return -1.0;
				return ProgressStepItems.Length - 1.0;
			}
		}

		public bool IsFinish {
			// True as soon as the last step is selected, whatever that step's own percent is.
			get { return ActualProgressStepNumber >= 0 && ActualProgressStepNumber == ProgressStepMaximum; }
		}

		public string InfoMessage {
			get { return pInfoMessage; }
		}

		#endregion


		/// <summary>
		/// Names are compared ignoring case; if none matches, the current index stays as it was.
		/// </summary>
		public void SetProgressStep(string name) {
			Int32 item_index = 0;
			foreach (IProgressStepState item in ProgressStepItems) {
				if (String.Compare(name, item.Name, true) == 0) {
					ProgressStepItems_Index = item_index;
					return;
				}
				item_index++;
			}
		}

		public bool SupportProgressStep(string name) {
			foreach (IProgressStepState item in ProgressStepItems) {
				if (String.Compare(name, item.Name, true) == 0)
					return true;
			}
			return false;
		}

		#region ProgressStepItems_Info_Item

		public void SetInfoMessage(string value) {
			lock (SyncRoot) {
				pInfoMessage = value;
			}
		}

		#endregion ProgressStepItems_Info_Item
	}

	public delegate void ProcessStateEventHandler(object sender, ProcessStateEventArgs e);

}
