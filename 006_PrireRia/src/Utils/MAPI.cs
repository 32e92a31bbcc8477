namespace PrireRia.Utils
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sends e-mail through the Simple MAPI of the installed mail program (MAPISendMail), showing
    /// the program's send dialog with recipients, subject, body and attachments filled in.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_BCC = 3;

        private readonly List<MapiRecipDesc> mRecipients = new List<MapiRecipDesc>();
        private readonly List<string> mAttachments = new List<string>();

        /// <summary>Result code of the last send (0 = success).</summary>
        public int LastError { get; private set; }

        public bool AddRecipientTo(string email)
        {
            return AddRecipient(email, MAPI_TO);
        }

        public bool AddRecipientCC(string email)
        {
            return AddRecipient(email, MAPI_CC);
        }

        public bool AddRecipientBCC(string email)
        {
            return AddRecipient(email, MAPI_BCC);
        }

        public void AddAttachment(string path)
        {
            mAttachments.Add(path);
        }

        /// <summary>Opens the mail program's send dialog; returns the MAPI result (0 = sent or queued).</summary>
        public int SendMailPopup(string subject, string body)
        {
            return SendMail(subject, body, MAPI_LOGON_UI | MAPI_DIALOG);
        }

        private bool AddRecipient(string email, int type)
        {
            if (string.IsNullOrEmpty(email))
                return false;
            mRecipients.Add(new MapiRecipDesc { recipClass = type, name = email });
            return true;
        }

        private int SendMail(string subject, string body, int how)
        {
            var msg = new MapiMessage { subject = subject, noteText = body };
            IntPtr recips = IntPtr.Zero, files = IntPtr.Zero;
            try
            {
                msg.recips = recips = Alloc(mRecipients, out msg.recipCount);
                var fileDescs = new List<MapiFileDesc>();
                foreach (string path in mAttachments)
                    fileDescs.Add(new MapiFileDesc { position = -1, path = path, name = Path.GetFileName(path) });
                msg.files = files = Alloc(fileDescs, out msg.fileCount);
                LastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, how, 0);
            }
            catch (DllNotFoundException)
            {
                LastError = -1;
            }
            catch (EntryPointNotFoundException)
            {
                LastError = -1;
            }
            finally
            {
                Free<MapiRecipDesc>(recips, mRecipients.Count);
                Free<MapiFileDesc>(files, mAttachments.Count);
            }
            return LastError;
        }

        private static IntPtr Alloc<T>(List<T> items, out int count)
        {
            count = items.Count;
            if (count == 0)
                return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr block = Marshal.AllocHGlobal(size * count);
            for (int i = 0; i < count; i++)
                Marshal.StructureToPtr(items[i], new IntPtr(block.ToInt64() + i * size), false);
            return block;
        }

        private static void Free<T>(IntPtr block, int count)
        {
            if (block == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(typeof(T));
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(new IntPtr(block.ToInt64() + i * size), typeof(T));
            Marshal.FreeHGlobal(block);
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }
    }
}
