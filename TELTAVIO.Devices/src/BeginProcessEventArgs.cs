/*
 * Event data holding the IProgressState given to the constructor; the private setter keeps the
 * reference fixed after construction.
 */
using System;
using PELBEZA.ProgressInterface;

namespace TELTAVIO.Devices
{
	public class BeginProcessEventArgs : EventArgs
	{
		private IProgressState state;


		public BeginProcessEventArgs(IProgressState progressState)
		{
			ProgressState = progressState;
		}

		public IProgressState ProgressState
		{
			get { return state; }
			private set { state = value; }
		}
	}
}
