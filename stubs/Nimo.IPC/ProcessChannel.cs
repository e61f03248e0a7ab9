// Stand-in for the channel of the maker's Nimo.IPC library, which is not to be had: it starts
// the browser process and talks to it one message a line over its standard input and output.
using System;
using System.Diagnostics;
using System.Threading;

namespace Nimo.IPC
{
    /// <summary>
    /// A line channel to a browser process.
    /// </summary>
    public class ProcessChannel
    {
        #region Private Members

        private readonly string _fileName;

        private Process _process;

        private volatile bool _bIsClosed;

        #endregion

        #region Interface

        /// <summary>
        /// Raised on the channel's thread for each line that the process writes.
        /// </summary>
        public event EventHandler<string> OnMessageReceived;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileName">Browser process to start.</param>
        public ProcessChannel(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Start the process; throws when it can't start.
        /// </summary>
        public void Start()
        {
            _process = Process.Start(new ProcessStartInfo(_fileName)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            new Thread(ReadLines) { IsBackground = true, Name = "Nimo.IPC channel" }.Start(_process);
        }

        /// <summary>
        /// Send one message.
        /// </summary>
        /// <param name="message">One line.</param>
        public void Send(string message)
        {
            _process.StandardInput.WriteLine(message);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Close the process's input and raise no more events; the process ends at the end of its input.
        /// </summary>
        public void Close()
        {
            _bIsClosed = true;
            _process.StandardInput.Close();
        }

        #endregion

        private void ReadLines(object process)
        {
            using (var reader = ((Process)process).StandardOutput)
            {
                string line;
                // After Close the lines are still read, so the process never blocks on a full pipe.
                while ((line = reader.ReadLine()) != null)
                {
                    if (!_bIsClosed)
                    {
                        OnMessageReceived?.Invoke(this, line);
                    }
                }
            }
            ((Process)process).Dispose();
        }
    }
}
