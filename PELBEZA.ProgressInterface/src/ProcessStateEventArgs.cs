/*
 * Event data passing an IProgressState to ProcessStateEventHandler handlers; the state is fixed at
 * construction.
 */
using System;

namespace PELBEZA.ProgressInterface {
	public class ProcessStateEventArgs : EventArgs {
		private IProgressState FpProgressState;

		public ProcessStateEventArgs(IProgressState progressState) {
			ProgressState = progressState;
		}

		public IProgressState ProgressState {
			get { return FpProgressState; }
			private set { FpProgressState = value; }
		}
	}
}
