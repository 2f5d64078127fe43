// Stand-in for Microsoft SQL Server, which these machines lack: a small TDS listener on 127.0.0.1
// that System.Data.SqlClient (Mono's) can log in to and send batches to. A database is the file
// <name>.mdf in the data folder; it answers SELECT <number> and BACKUP DATABASE … TO DISK='…',
// which copies that file. Every other statement is an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public class TdsServer
    {
        private const byte PacketPreLogin = 0x12, PacketLogin7 = 0x10, PacketSqlBatch = 0x01, PacketReply = 0x04;

        private static readonly Regex SelectNumber = new Regex(@"^\s*SELECT\s+(-?\d+)\s*;?\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex BackupDatabase = new Regex(
            @"^\s*BACKUP\s+DATABASE\s+\[((?:[^\]]|\]\])*)\]\s+TO\s+DISK\s*=\s*'((?:[^']|'')*)'(\s+WITH\s.*)?$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string _dataFolder, _user, _password;
        private readonly TcpListener _listener;

        public TdsServer(int port, string dataFolder, string user, string password)
        {
            _dataFolder = dataFolder;
            _user = user;
            _password = password;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port listened on; with port 0, the one the system chose.
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stop() closes the listener.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] body;
                    bool loggedIn = false;
                    while (ReadMessage(stream, out type, out body))
                    {
                        if (type == PacketPreLogin)
                            Send(stream, PreLoginReply());
                        else if (type == PacketLogin7)
                            Send(stream, Login(body, out loggedIn));
                        else if (type == PacketSqlBatch && loggedIn)
                            Send(stream, Batch(body));
                        else
                            Send(stream, Error(4014, 20, "The stand-in does not take this kind of message"));
                        if (type == PacketLogin7 && !loggedIn)
                            return;
                    }
                }
                catch (IOException)
                {
                    // The client went away.
                }
            }
        }

        private static bool ReadMessage(Stream stream, out byte type, out byte[] body)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            body = null;
            while (true)
            {
                if (!ReadExactly(stream, header, 8))
                    return false;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] data = new byte[length - 8];
                if (!ReadExactly(stream, data, data.Length))
                    return false;
                message.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0)
                    break;
            }
            body = message.ToArray();
            return true;
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// Sends a reply in packets of at most 4096 bytes, the last one marked as the end.
        /// </summary>
        private static void Send(Stream stream, byte[] body)
        {
            const int MaxData = 4096 - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int count = Math.Min(MaxData, body.Length - offset);
                bool last = offset + count == body.Length;
                byte[] packet = new byte[count + 8];
                packet[0] = PacketReply;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                packet[6] = packetId++;
                Array.Copy(body, offset, packet, 8, count);
                stream.Write(packet, 0, packet.Length);
                offset += count;
            } while (offset < body.Length);
            stream.Flush();
        }

        private static byte[] PreLoginReply()
        {
            // VERSION, ENCRYPTION (2: not supported, so no TLS), INSTOPT, THREADID, MARS.
            byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            List<byte> reply = new List<byte>();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                reply.Add((byte)i);
                reply.Add((byte)(offset >> 8));
                reply.Add((byte)offset);
                reply.Add((byte)(options[i].Length >> 8));
                reply.Add((byte)options[i].Length);
                offset += options[i].Length;
            }
            reply.Add(0xFF);
            foreach (byte[] option in options)
                reply.AddRange(option);
            return reply.ToArray();
        }

        private byte[] Login(byte[] body, out bool loggedIn)
        {
            string user = LoginString(body, 40);
            string password = DecodePassword(body, 44);
            string database = LoginString(body, 68);
            loggedIn = false;
            // Only the single user and password given to the constructor can log in. SQL Server
            // checks its own list of logins.
            if (user != _user || password != _password)
                return Error(18456, 14, string.Format("Login failed for user '{0}'.", user));
            // With no database named, the login succeeds without any file. SQL Server would
            // instead use the login's default database.
            if (database.Length > 0 && !File.Exists(DatabaseFile(database)))
                return Error(4060, 11, string.Format("Cannot open database \"{0}\" requested by the login. The login failed.", database));

            loggedIn = true;
            MemoryStream reply = new MemoryStream();
            byte[] programName = Encoding.Unicode.GetBytes("SqlServerStandIn");
            BinaryWriter writer = new BinaryWriter(reply);
            writer.Write((byte)0xAD);
            writer.Write((ushort)(1 + 4 + 1 + programName.Length + 4));
            writer.Write((byte)0x01);
            writer.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.Write((byte)(programName.Length / 2));
            writer.Write(programName);
            writer.Write(new byte[] { 16, 0, 0, 0 });
            writer.Write(Done(0x0000, 0));
            return reply.ToArray();
        }

        private static string LoginString(byte[] body, int at)
        {
            int offset = BitConverter.ToUInt16(body, at);
            int chars = BitConverter.ToUInt16(body, at + 2);
            return Encoding.Unicode.GetString(body, offset, chars * 2);
        }

        /// <summary>
        /// The client swaps each byte's nibbles and XORs it with 0xA5; this undoes both.
        /// </summary>
        private static string DecodePassword(byte[] body, int at)
        {
            int offset = BitConverter.ToUInt16(body, at);
            byte[] bytes = new byte[BitConverter.ToUInt16(body, at + 2) * 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = body[offset + i] ^ 0xA5;
                bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            return Encoding.Unicode.GetString(bytes);
        }

        private byte[] Batch(byte[] body)
        {
            // The header block is skipped unread, so any transaction descriptor the client sends
            // has no effect here.
            int headers = BitConverter.ToInt32(body, 0);
            string sql = Encoding.Unicode.GetString(body, headers, body.Length - headers);

            Match match = SelectNumber.Match(sql);
            if (match.Success)
                return NumberResult(int.Parse(match.Groups[1].Value));

            match = BackupDatabase.Match(sql);
            if (match.Success)
            {
                string database = match.Groups[1].Value.Replace("]]", "]");
                // Backslashes become forward slashes so that Windows-style paths work on this file
                // system. SQL Server uses the path as given.
                string target = match.Groups[2].Value.Replace("''", "'").Replace('\\', '/');
                if (!File.Exists(DatabaseFile(database)))
                    return Error(911, 16, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", database));
                try
                {
                    // The copy overwrites an existing file, and any WITH options are matched but
                    // ignored. By default SQL Server appends a new backup set to an existing file
                    // unless WITH INIT is given.
                    File.Copy(DatabaseFile(database), target, true);
                }
                catch (Exception ex)
                {
                    return Error(3201, 16, string.Format("Cannot open backup device '{0}'. {1}", target, ex.Message));
                }
                return Done(0x0000, 0);
            }
            return Error(102, 15, "The stand-in runs only SELECT <number> and BACKUP DATABASE [name] TO DISK='path'");
        }

        private string DatabaseFile(string database)
        {
            return Path.Combine(_dataFolder, database + ".mdf");
        }

        /// <summary>
        /// One unnamed int column, one row.
        /// </summary>
        private static byte[] NumberResult(int value)
        {
            MemoryStream reply = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(reply);
            writer.Write((byte)0x81);
            writer.Write((ushort)1);
            writer.Write((uint)0);
            writer.Write((ushort)0x0001);
            writer.Write((byte)0x26);
            writer.Write((byte)4);
            writer.Write((byte)0);
            writer.Write((byte)0xD1);
            writer.Write((byte)4);
            writer.Write(value);
            writer.Write(Done(0x0010, 1));
            return reply.ToArray();
        }

        private static byte[] Done(ushort status, long rowCount)
        {
            MemoryStream done = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(done);
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(rowCount);
            return done.ToArray();
        }

        private static byte[] Error(int number, byte severity, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            byte[] server = Encoding.Unicode.GetBytes("SqlServerStandIn");
            MemoryStream reply = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(reply);
            writer.Write((byte)0xAA);
            writer.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            writer.Write(number);
            writer.Write((byte)1);
            writer.Write(severity);
            writer.Write((ushort)(text.Length / 2));
            writer.Write(text);
            writer.Write((byte)(server.Length / 2));
            writer.Write(server);
            writer.Write((byte)0);
            writer.Write(1);
            writer.Write(Done(0x0002, 0));
            return reply.ToArray();
        }
    }
}
