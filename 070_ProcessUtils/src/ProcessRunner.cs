/*
 * Runs an external program with its standard output and error redirected, passes each line to
 * subscribers of two events, and blocks until the program exits, returning its exit code. Run
 * starts one reader thread per stream, then a thread that starts the process and waits for it, and
 * joins all three. A failure in starting or waiting is stored in a shared field, which also stops
 * the readers, and Run rethrows it wrapped in an InvalidOperationException.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ProcessUtils
{
    public class ProcessRunner
    {
    	public delegate void ProcessOutputMessageDelegate(String msg);
    	private event ProcessOutputMessageDelegate m_OnStandardOutMsgReceived;

    	public event ProcessOutputMessageDelegate OnStandardOutMsgReceived
    	{
    		// Synchronized locks on this instance, so handlers added or removed from several
    		// threads at once are not lost.
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		add
    		{
    			m_OnStandardOutMsgReceived += value;
    		}
    		[MethodImpl(MethodImplOptions.Synchronized)]
    		remove
    		{
    			m_OnStandardOutMsgReceived -= value;
    		}
    	}

    	private String m_ExeName;
    	private String m_Args;
    	private Process m_TheProcess;
    	private Thread m_RunProcessThread;
    	private Thread m_ReadStdOutThread;
    	private Thread m_ReadStdErrThread;
    	/// <summary>
    	/// Volatile so the reader threads see a failure written by the run thread and can leave
    	/// their retry loops.
    	/// </summary>
    	private volatile Exception m_RunException;

    	private event ProcessOutputMessageDelegate m_OnStandardErrMsgReceived;
    	public event ProcessOutputMessageDelegate OnStandardErrMsgReceived
    	{
    		[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add
			{
				m_OnStandardErrMsgReceived += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnStandardErrMsgReceived -= value;
			}
		}
    	public ProcessRunner(String exeName, String args)
    	{
    		m_ExeName = exeName;
    		m_Args = args;
    	}

		public int Run()
		{
			m_TheProcess = new Process();
			m_TheProcess.StartInfo.FileName = m_ExeName;
			m_TheProcess.StartInfo.Arguments = m_Args;
			// Process only allows redirected streams when shell execution is off.
			m_TheProcess.StartInfo.UseShellExecute = false;
		    m_TheProcess.StartInfo.CreateNoWindow = true;
                   m_TheProcess.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
			m_TheProcess.StartInfo.RedirectStandardOutput = true;
			m_TheProcess.StartInfo.RedirectStandardError = true;

            // The readers start before the process does, so they keep retrying until the run
            // thread has called Start.
            m_ReadStdOutThread = new Thread(ReadStdOut);
            m_ReadStdOutThread.Start();
            m_ReadStdErrThread = new Thread(ReadStdErr);
            m_ReadStdErrThread.Start();
            
            m_RunProcessThread = new Thread(RunProcess);
            m_RunProcessThread.Start();
            // Each reader ends only when ReadLine returns null at end of stream, so Run returns
            // after every line has been passed to the handlers.
            m_RunProcessThread.Join();
            m_ReadStdOutThread.Join();
            m_ReadStdErrThread.Join();
            if (m_RunException != null)
                throw new InvalidOperationException("The process could not be run.", m_RunException);
                        
            // ExitCode is readable here because WaitForExit has returned.
            return m_TheProcess.ExitCode;

		}
        
        void RunProcess()
        {

            try
            {
                m_TheProcess.Start();
                // This goes to this program's console, not to the child process.
                Console.WriteLine("Process started");
                m_TheProcess.WaitForExit();
            }
            catch (Exception ex)
            {
                m_RunException = ex;
                try
                {
                    // Kill covers a start that succeeded before WaitForExit threw; its own
                    // exceptions are ignored because the process may never have started.
                    m_TheProcess.Kill();
                }
                catch
                {
                }
            }
        }

        void ReadStdOut()
        {
            while (true)
            {
                try
                {
                    String line = m_TheProcess.StandardOutput.ReadLine();
                    if (line == null)
                        break;
                    
                    // Handlers run on this reader thread; if one throws, the catch below drops
                    // that line and reading goes on while no run failure is recorded.
                    if (m_OnStandardOutMsgReceived != null)
                        m_OnStandardOutMsgReceived.Invoke(line);
                    
                }
                catch
                {
                    // The streams throw until the process has started; a failed start ends the
                    // reader.
                    if (m_RunException != null)
                        break;
                }

            }
        }
        void ReadStdErr()
        {
            while (true)
            {
                try
                {
                    String line = m_TheProcess.StandardError.ReadLine();
                    if (line == null)
                        break;
                    
                    if (m_OnStandardErrMsgReceived != null)
                        m_OnStandardErrMsgReceived.Invoke(line);
                    
                }
                catch
                {
                    // The streams throw until the process has started; a failed start ends the
                    // reader.
                    if (m_RunException != null)
                        break;
                }

            }
        }
    	/// <summary>
    	/// Leaves the executable name and arguments null, so Run needs them set some other way
    	/// before it can start a process.
    	/// </summary>
    	protected ProcessRunner() {}

    }
}
