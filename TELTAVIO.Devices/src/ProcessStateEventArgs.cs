/*
 * Progress event data with a current step and a step count, both doubles; State derives a
 * percentage from them.
 */
using System;

namespace TELTAVIO.Devices
{
	public class ProcessStateEventArgs:EventArgs
	{

		private double processStep;
		private double stepCount;

		public ProcessStateEventArgs(double actualStep, double stepCount)
		{
			ActualStep = actualStep;
			StepCount = stepCount;
		}

		/// <summary>
		/// Example: step 3 of 12 gives 25; a step count of 0 does not throw but yields an infinity,
		/// or NaN when the step is also 0.
		/// </summary>
		public double State 
		{
			get { return ((ActualStep / StepCount) * 100); }
		}

		public double ActualStep 
		{
			get { return processStep; }
			private set { processStep = value; }
		}

		public double StepCount 
		{
			get { return stepCount; }
			private set { stepCount = value; }
		}
	}
}
