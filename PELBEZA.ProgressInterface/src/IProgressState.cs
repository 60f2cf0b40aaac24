/*
 * Contract for a multi-step progress tracker: callers pick the current step by name, query overall
 * and per-step progress, and set an info message.
 */
using System;

namespace PELBEZA.ProgressInterface {
	public interface IProgressState {
		IProgressStepState ActualProgressStep { get; }
		double ActualStatePercent { get; }
		double ActualProgressStepNumber { get; }
		double ProgressStepMaximum { get; }

		bool IsFinish { get; }

		#region Info_Item

		String InfoMessage { get; }

		#endregion Info_Item

		void SetProgressStep(String name);

		bool SupportProgressStep(String name);

		void SetInfoMessage(String value);

		void SetMaximumStep(String name, double Value);

		void ResetActualProgressStep(String name);

		void SetFinishActualProgressStep(String name);
	}
}
