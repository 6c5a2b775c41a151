/*
 * A TCP client for a device that speaks a slash-separated text protocol. Each constructor opens
 * the connection at once. SendPacket appends a two-digit checksum to a request, reads the reply,
 * checks the reply's trailing checksum, and turns a first field other than "00" into a typed
 * exception. On success it stores the reply body in CitizenIIIResponse. ReceivePacket reads raw
 * text without any checksum or status handling, and Dispose shuts down and releases the socket.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using GreekEcrs.CitizenIII.Exceptions;
using GreeceElbox;
using PublicLib;

namespace GreekEcrs.CitizenIII
{
    public class CitizenIIIProtocal : IDisposable
    {
        Socket socketClient;
        ErrorCodes errorCodes;

        public PublicLib.setting Setting { get; }
        public GreeceElbox.Setting ElboxSetting { get; }
        public string IP { get; }
        public int Port { get; }
        public string CitizenIIIResponse { get; private set; }

        /// <summary>
        /// Connects before returning, so a constructed instance already holds an open socket; if
        /// the connect fails, the constructor throws.
        /// </summary>
        public CitizenIIIProtocal(string IP, int port = 9101)
        {
            socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.IP = IP;
            this.Port = port;

            // Connect to the Citizen III
            socketClient.Connect(IP, Port);
        }

        /// <summary>
        /// Takes the address and port from the elbox settings and keeps both settings objects for
        /// callers to read.
        /// </summary>
        public CitizenIIIProtocal(PublicLib.setting setting, GreeceElbox.Setting elboxSetting)
        {
            Setting = setting;
            ElboxSetting = elboxSetting;

            socketClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IP = elboxSetting.ElboxIP.ToString();
            Port = elboxSetting.ServerPort;

            // Connect to the Citizen III
            socketClient.Connect(IP, Port);
        }

        public string ReceivePacket()
        {
            byte[] bReceive = new byte[1024];
            int recv = 0;
            // Each read method sets its own timeout, so the value left on the socket is whichever
            // method ran last.
            socketClient.ReceiveTimeout = 2000;
            socketClient.ReceiveBufferSize = 1024;
            StringBuilder response = new StringBuilder();

            do
            {
                recv = socketClient.Receive(bReceive);
                response.Append(Encoding.ASCII.GetString(bReceive, 0, recv));
            } while (recv >= 1024 && recv > 0);

            return response.ToString();
        }

        public void SendPacket(string request, bool ChecksumValidation = true)
        {
            // Cleared first, so a call that throws leaves an empty response and not the previous
            // one.
            CitizenIIIResponse = string.Empty;

            // Calculate checksum
            byte checksum = CalcChecksum(Encoding.Default.GetBytes(request));

            // Prepare full packet with checksum
            string fullRequest = request + "/" + checksum.ToString("D2");

            try
            {
                byte[] bReceive = new byte[1024];
                int recv = 0;

                // Set socket timeouts
                socketClient.ReceiveTimeout = 60000;
                socketClient.ReceiveBufferSize = 1024;

                // Send request
                socketClient.Send(Encoding.Default.GetBytes(fullRequest));
                Console.WriteLine("Packet sent: " + fullRequest);

                StringBuilder sb = new StringBuilder();
                // A read under 1024 bytes ends the reply, and so does a Receive that throws:
                // after a full 1024-byte read, the timeout ends the reply with what was read. If
                // the first Receive throws, the loop ends with nothing read.
                do
                {
                    try
                    {
                        recv = socketClient.Receive(bReceive);
                        sb.Append(Encoding.Default.GetString(bReceive, 0, recv));
                        if (recv < 1024)
                        {
                            break;
                        }
                    }
                    catch (Exception ex) // Handle socket timeout
                    {
                        Console.WriteLine("Socket timeout: " + ex.Message);
                        break;
                    }
                } while (recv > 0);

                string[] parts = sb.ToString().Split('/');
                string receivedChecksum = parts.LastOrDefault()?.Trim();
                // Everything before the last slash is the body. For "00/ABC/31" the body is
                // "00/ABC" and the checksum field is "31". An empty reply gives an empty body and
                // an empty checksum field.
                string content = string.Join("/", parts.Take(parts.Length - 1));

                // The reply checksum is taken over the body plus its trailing slash, but the
                // request checksum above is taken over the request without one.
                byte calculatedChecksum = CalcChecksum(Encoding.ASCII.GetBytes(content + "/"));

                // The check is skipped when validation is turned off or the trailing field is
                // empty.
                if (ChecksumValidation && !string.IsNullOrEmpty(receivedChecksum) && receivedChecksum != calculatedChecksum.ToString("D2"))
                {
                    Console.WriteLine("Checksum is invalid. Received: " + receivedChecksum + ", Calculated: " + calculatedChecksum.ToString());
                    Console.WriteLine(sb);
                    // A bad checksum on a "00" reply raises a separate exception that carries the
                    // body.
                    if (parts[0] == "00")
                    {
                        throw new AbnormalCheckSumException(content);
                    }
                    else
                    {
                        throw new InvalidCheckSumException("Checksum is invalid. Received: " + receivedChecksum + ", Calculated: " + calculatedChecksum.ToString("D2"));
                    }
                }

                // An empty reply has an empty first field, which is not "00", so it reaches the
                // default case below.
                if (parts[0] != "00")
                {
                    // The error table is created on the first failing reply and reused after that.
                    if (errorCodes == null)
                    {
                        errorCodes = new ErrorCodes();
                    }
                    string errorDescription = errorCodes.GetErrorDescription(parts[0]);

                    switch (parts[0])
                    {
                        case "14":
                            throw new ZReportTimeLimitException(errorDescription);
                        case "3D":
                            throw new NotTransferFlashMemoryException(errorDescription);
                        case "9E":
                            throw new EftPosPaymentInProgressException(errorDescription);
                        case "0E":
                            throw new DeviceIsBusyException(errorDescription);
                        case "C4":
                            throw new WrongTableStateException(errorDescription);
                        default:
                            Console.WriteLine("Device response:" + sb?.ToString());
                            throw new AbnormalErrocodeException("Device returned error code: " + parts[0] + ", Description: " + errorDescription);
                    }
                }

                CitizenIIIResponse = content;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error sending packet: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Adds the bytes in a byte, so the sum wraps at 256, then keeps the remainder by 100. For
        /// example, 200+100 wraps to 44, giving "44". The result is always 0–99, so "D2" always
        /// gives two digits.
        /// </summary>
        public static byte CalcChecksum(byte[] packet)
        {
            byte crc = 0;
            int size = packet.Length;
            int i = 0;

            while (size-- > 0)
            {
                crc += packet[i++];
            }

            return (byte)(crc % 100);
        }

        public void Dispose()
        {
            // Make sure all data has been sent or received
            socketClient.Shutdown(SocketShutdown.Both);

            socketClient.Close();
            socketClient.Dispose();

        }


    }

}
