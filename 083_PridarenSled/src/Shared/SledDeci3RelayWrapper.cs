/*
 * Runs a TCP relay that takes connections on TcpPort and copies bytes both ways between each one
 * and Deci3Host:Deci3Port. Start creates the listener and a background accept thread. For each
 * accepted client, that thread opens a link to the DECI3 side and starts two background pipe
 * threads, one per direction. Stop closes the listener, which ends the accept loop; pipes already
 * running carry on until either side closes. s_listener being non-null is the only record that the
 * relay runs.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Pridaren.Utilities;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// The DECI3 relay: listens on TcpPort on this machine and passes each connection on to
    /// Deci3Host:Deci3Port, both ways, so a debugger can reach a target that is only reachable
    /// through the machine running SLED.
    /// </summary>
    public static class SledDeci3RelayWrapper
    {
        /// <summary>
        /// Non-null exactly while the relay is started; Deci3RelayRunning reads it, and Start and
        /// Stop set it.
        /// </summary>
        private static TcpListener s_listener;

        /// <summary>
        /// The settings are strings. TcpPort is parsed when the relay starts. Deci3Host and
        /// Deci3Port are read on each new connection, so changing them affects later connections
        /// without a restart.
        /// </summary>
        public static string TcpPort = "11111";
        public static string Deci3Host = "localhost";
        public static string Deci3Port = "11112";

        public static bool Deci3RelayRunning
        {
            get { return s_listener != null; }
        }

        public static void StartDeci3Relay()
        {
            if (Deci3RelayRunning)
                return;
            try
            {
                // A TcpPort that is not a number, or a port already in use, throws here. The catch
                // then leaves the relay stopped and reports a GuiError line.
                s_listener = new TcpListener(IPAddress.Any, int.Parse(TcpPort));
                s_listener.Start();
            }
            catch (Exception ex)
            {
                s_listener = null;
                OutDevice.OutLine(MessageType.GuiError, "DECI3 Relay: " + ex.Message);
                return;
            }
            // The thread gets its own reference, so the accept loop still holds this listener
            // after Stop sets the field to null or a later Start replaces it.
            TcpListener listener = s_listener;
            Thread accept = new Thread(() => Accept(listener));
            // Background threads do not keep the process alive when the IDE exits.
            accept.IsBackground = true;
            accept.Start();
            OutDevice.OutLine(MessageType.Info, "DECI3 Relay: relaying port " + TcpPort + " to " + Deci3Host + ":" + Deci3Port);
        }

        public static void StopDeci3Relay()
        {
            StopDeci3Relay(false);
        }

        /// <summary>Stops listening; quiet leaves no message (when the IDE closes).</summary>
        public static void StopDeci3Relay(bool quiet)
        {
            if (!Deci3RelayRunning)
                return;
            // Stopping the listener makes the blocked AcceptTcpClient throw a SocketException,
            // which ends the accept thread.
            s_listener.Stop();
            s_listener = null;
            if (!quiet)
                OutDevice.OutLine(MessageType.Info, "DECI3 Relay: stopped");
        }

        private static void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    TcpClient target = new TcpClient();
                    try
                    {
                        // If the DECI3 side cannot be reached, only this incoming client is
                        // dropped and the loop waits for the next one.
                        target.Connect(Deci3Host, int.Parse(Deci3Port));
                    }
                    catch (SocketException)
                    {
                        client.Close();
                        continue;
                    }
                    // Two pipes, one per direction, so each side's data flows independently of the
                    // other.
                    Pipe(client, target);
                    Pipe(target, client);
                }
            }
            catch (SocketException)
            {
                // the listener was stopped
            }
        }

        private static void Pipe(TcpClient from, TcpClient to)
        {
            Thread thread = new Thread(() =>
            {
                byte[] buffer = new byte[4096];
                int read;
                try
                {
                    // Read returns 0 once the sender closes, and any error ends the loop as well.
                    // Closing both clients afterwards makes the opposite pipe's Read fail, so both
                    // threads of a pair finish.
                    while ((read = from.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                        to.GetStream().Write(buffer, 0, read);
                }
                catch (Exception)
                {
                }
                from.Close();
                to.Close();
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
