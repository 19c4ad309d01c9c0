using System;
using System.Windows.Forms;
using System.Threading;

namespace HDKConfigurator
{
	/// <summary>
	/// A progress bar class that will step the progress bar between its min and max
	/// values unless told to wait by its parent. Cuts down on the interface code
	/// when no better indication of progress is possible.
	/// </summary>
	class ArbitaryProgress
	{
		private ProgressBar _progBar;
		private bool _stop;
		private Thread _thread;
		private Delegate _stepDel;

		private delegate void Step();

		public ArbitaryProgress( ProgressBar progBar )
		{
			_stop = false;
			_progBar = progBar;
			_stepDel = new Step( progBar.PerformStep );
		}

		public void Progress()
		{
			// Loops until Stop sets _stop; the loop has no sleep, so it steps as fast as Invoke
			// returns.
			while( !_stop )
			{
				if( _progBar.Value < _progBar.Maximum )
				{
					// PerformStep is marshalled to the UI thread through Invoke, as is the reset
					// below.
					_progBar.Invoke( _stepDel );
				}
				else
					_progBar.Invoke( new Step( ResetToMinimum ) );
			}
		}

		private void ResetToMinimum()
		{
			_progBar.Value = _progBar.Minimum;
		}

		public void Start()
		{
			_thread	= new Thread( new ThreadStart( Progress ) );
			_thread.Start();
			// spin around waiting for progress thread to wake up
			while( !_thread.IsAlive );
		}

		public void Stop()
		{
			_stop = true;
			_progBar.Value = 0;
		}
	}
}
