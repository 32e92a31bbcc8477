/*
 * Collects recipients and attachment paths in two lists. SendMailPopup copies them into unmanaged
 * arrays of Simple MAPI descriptors, passes a message pointing at those arrays to MAPISendMail,
 * and frees the arrays afterwards. The lists are never cleared, so each send marshals everything
 * added so far.
 */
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
        /// <summary>
        /// Flag bits for MAPISendMail; SendMailPopup ORs them to 0x9, so the mail program may ask
        /// for a logon and shows its compose dialog.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        /// <summary>
        /// Recipient class values written into MapiRecipDesc.recipClass.
        /// </summary>
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_BCC = 3;

        private readonly List<MapiRecipDesc> mRecipients = new List<MapiRecipDesc>();
        private readonly List<string> mAttachments = new List<string>();

        public void AddRecipientTo(string email)
        {
            AddRecipient(email, MAPI_TO);
        }

        public void AddRecipientCC(string email)
        {
            AddRecipient(email, MAPI_CC);
        }

        public void AddRecipientBCC(string email)
        {
            AddRecipient(email, MAPI_BCC);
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

        private void AddRecipient(string email, int type)
        {
            // The e-mail text goes into the name field, and the address field stays null.
            mRecipients.Add(new MapiRecipDesc { recipClass = type, name = email });
        }

        private int SendMail(string subject, string body, int how)
        {
            var msg = new MapiMessage { subject = subject, noteText = body };
            // Both pointers start at zero so the finally block can tell what was allocated; a
            // pointer whose Alloc never returned stays zero and Free skips it.
            IntPtr recips = IntPtr.Zero, files = IntPtr.Zero;
            try
            {
                msg.recips = recips = Alloc(mRecipients, out msg.recipCount);
                var fileDescs = new List<MapiFileDesc>();
                foreach (string path in mAttachments)
                    fileDescs.Add(new MapiFileDesc { position = -1, path = path, name = Path.GetFileName(path) });
                msg.files = files = Alloc(fileDescs, out msg.fileCount);
                // The message object is marshalled as a pointer to its sequential fields, whose
                // recips and files point at the blocks built above.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, how, 0);
            }
            finally
            {
                // Runs even when MAPISendMail throws; the counts match those Alloc used, since
                // fileDescs has one entry per attachment.
                Free<MapiRecipDesc>(recips, mRecipients.Count);
                Free<MapiFileDesc>(files, mAttachments.Count);
            }
        }

        /// <summary>
        /// Copies the items side by side into one unmanaged block: with 3 items of size S the block
        /// has 3*S bytes and item i sits at offset i*S. An empty list gives a null pointer and
        /// count 0.
        /// </summary>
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
            // Frees the ANSI strings StructureToPtr allocated for each element before the block
            // itself goes.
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
