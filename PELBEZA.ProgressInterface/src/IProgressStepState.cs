/*
 * Progress of one named step, advanced by NextStep or AddStep toward MaximumStep.
 */
using System;

namespace PELBEZA.ProgressInterface {
	public interface IProgressStepState {
		String Name { get; }
		double ActualStatePercent { get; }
		double ActualStep { get; }
		double MaximumStep { get; }
		bool IsFinish { get; }

		void NextStep();

		void AddStep(double value);
	}
}
