// Stand-in for the Windows Installer API (Microsoft.Deployment.WindowsInstaller): the members the
// builder calls, over Debian's libmsi.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// This stub has only two modes, and their values differ from the library's enum, where
    /// ReadOnly is 0 and Transact is 1. The constructor passes these numbers unchanged to libmsi as
    /// its open flags.
    /// </summary>
    public enum DatabaseOpenMode
    {
        ReadOnly = 1,
        Transact = 4
    }

    public class InstallerException : Exception
    {
        public InstallerException(string strMessage) : base(strMessage)
        {
        }
    }

    static class NativeMethods
    {
        const string Msi = "libmsi.so.0";
        const string GObject = "libgobject-2.0.so.0";
        const string GLib = "libglib-2.0.so.0";

        [StructLayout(LayoutKind.Sequential)]
        struct GError
        {
            public uint Domain;
            public int Code;
            public IntPtr Message;
        }

        [DllImport(Msi)] public static extern IntPtr libmsi_database_new(byte[] path, uint flags, byte[] persist, out IntPtr error);
        [DllImport(Msi)] public static extern bool libmsi_database_commit(IntPtr db, out IntPtr error);
        [DllImport(Msi)] public static extern IntPtr libmsi_query_new(IntPtr db, byte[] query, out IntPtr error);
        [DllImport(Msi)] public static extern bool libmsi_query_execute(IntPtr query, IntPtr record, out IntPtr error);
        [DllImport(Msi)] public static extern IntPtr libmsi_query_fetch(IntPtr query, out IntPtr error);
        [DllImport(Msi)] public static extern bool libmsi_query_close(IntPtr query, out IntPtr error);
        [DllImport(Msi)] public static extern IntPtr libmsi_record_new(uint count);
        [DllImport(Msi)] public static extern bool libmsi_record_set_int(IntPtr record, uint field, int value);
        [DllImport(Msi)] public static extern bool libmsi_record_set_string(IntPtr record, uint field, byte[] value);
        [DllImport(Msi)] public static extern IntPtr libmsi_record_get_string(IntPtr record, uint field);
        [DllImport(Msi)] public static extern int libmsi_record_get_int(IntPtr record, uint field);
        [DllImport(Msi)] public static extern uint libmsi_record_get_field_count(IntPtr record);
        [DllImport(Msi)] public static extern bool libmsi_record_load_stream(IntPtr record, uint field, byte[] filename);
        [DllImport(Msi)] public static extern IntPtr libmsi_summary_info_new(IntPtr db, uint updateCount, out IntPtr error);
        [DllImport(Msi)] public static extern void libmsi_summary_info_set_string(IntPtr si, uint property, byte[] value, out IntPtr error);
        [DllImport(Msi)] public static extern bool libmsi_summary_info_persist(IntPtr si, out IntPtr error);
        [DllImport(GObject)] public static extern void g_object_unref(IntPtr obj);
        [DllImport(GLib)] public static extern void g_error_free(IntPtr error);
        [DllImport(GLib)] public static extern void g_free(IntPtr memory);

        public static byte[] Utf8(string strText)
        {
            return strText == null ? null : Encoding.UTF8.GetBytes(strText + "\0");
        }

        /// <summary>
        /// Reads a C string that the caller then frees with g_free.
        /// </summary>
        public static string TakeString(IntPtr Text)
        {
            if (Text == IntPtr.Zero)
                return null;
            string strText = ReadString(Text);
            g_free(Text);
            return strText;
        }

        static string ReadString(IntPtr Text)
        {
            int nLength = 0;
            while (Marshal.ReadByte(Text, nLength) != 0)
                nLength++;
            byte[] Bytes = new byte[nLength];
            Marshal.Copy(Text, Bytes, 0, nLength);
            return Encoding.UTF8.GetString(Bytes);
        }

        /// <summary>
        /// Turns a GError into an exception, or a failure that set none into one naming strWhat.
        /// </summary>
        public static void Check(bool bSucceeded, IntPtr Error, string strWhat)
        {
            if (Error != IntPtr.Zero)
            {
                var Detail = (GError)Marshal.PtrToStructure(Error, typeof(GError));
                string strMessage = Detail.Message == IntPtr.Zero ? string.Empty : ReadString(Detail.Message);
                g_error_free(Error);
                throw new InstallerException(strWhat + ": " + strMessage);
            }
            if (!bSucceeded)
                throw new InstallerException(strWhat + " failed");
        }
    }

    public class Database : IDisposable
    {
        IntPtr m_Handle;

        /// <summary>
        /// Opens an installer database; a transacted one is written back to its file at Commit.
        /// </summary>
        public Database(string strPath, DatabaseOpenMode Mode)
        {
            m_Handle = NativeMethods.libmsi_database_new(NativeMethods.Utf8(strPath), (uint)Mode, Mode == DatabaseOpenMode.Transact ? NativeMethods.Utf8(strPath) : null, out IntPtr Error);
            NativeMethods.Check(m_Handle != IntPtr.Zero, Error, "Opening '" + strPath + "'");
            SummaryInfo = new SummaryInfo(this);
        }

        internal IntPtr Handle => m_Handle != IntPtr.Zero ? m_Handle : throw new ObjectDisposedException(nameof(Database));

        public SummaryInfo SummaryInfo { get; }

        public void Execute(string strSql)
        {
            Execute(strSql, null);
        }

        public void Execute(string strSql, Record Parameters)
        {
            using (View Query = OpenView(strSql))
            {
                Query.Execute(Parameters);
            }
        }

        /// <summary>
        /// Every field of every row, in order.
        /// </summary>
        public IList<string> ExecuteStringQuery(string strSql)
        {
            var Values = new List<string>();
            using (View Query = OpenView(strSql))
            {
                Query.Execute(null);
                Query.ForEachField((Row, nField) => Values.Add(NativeMethods.TakeString(NativeMethods.libmsi_record_get_string(Row, nField))));
            }
            return Values;
        }

        public IList<int> ExecuteIntegerQuery(string strSql)
        {
            var Values = new List<int>();
            using (View Query = OpenView(strSql))
            {
                Query.Execute(null);
                Query.ForEachField((Row, nField) => Values.Add(NativeMethods.libmsi_record_get_int(Row, nField)));
            }
            return Values;
        }

        public View OpenView(string strSql)
        {
            IntPtr Query = NativeMethods.libmsi_query_new(Handle, NativeMethods.Utf8(strSql), out IntPtr Error);
            NativeMethods.Check(Query != IntPtr.Zero, Error, strSql);
            return new View(Query, strSql);
        }

        public void Commit()
        {
            bool bDone = NativeMethods.libmsi_database_commit(Handle, out IntPtr Error);
            NativeMethods.Check(bDone, Error, "Commit");
        }

        public void Close()
        {
            if (m_Handle != IntPtr.Zero)
            {
                NativeMethods.g_object_unref(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class SummaryInfo
    {
        const uint RevisionNumberProperty = 9;
        readonly Database m_Database;

        internal SummaryInfo(Database Owner)
        {
            m_Database = Owner;
        }

        /// <summary>
        /// The package code. Set, it is stored in the database's summary information.
        /// </summary>
        public string RevisionNumber
        {
            // Settable only in this stub, and it writes to the database as soon as it is set. In
            // the library, the property can also be read, and a change is stored only when
            // SummaryInfo.Persist is called.
            set
            {
                IntPtr Info = NativeMethods.libmsi_summary_info_new(m_Database.Handle, uint.MaxValue, out IntPtr Error);
                NativeMethods.Check(Info != IntPtr.Zero, Error, "Summary information");
                try
                {
                    NativeMethods.libmsi_summary_info_set_string(Info, RevisionNumberProperty, NativeMethods.Utf8(value), out Error);
                    NativeMethods.Check(true, Error, "Revision number");
                    bool bDone = NativeMethods.libmsi_summary_info_persist(Info, out Error);
                    NativeMethods.Check(bDone, Error, "Summary information");
                }
                finally
                {
                    NativeMethods.g_object_unref(Info);
                }
            }
        }
    }

    public class View : IDisposable
    {
        readonly string m_strSql;
        IntPtr m_Handle;

        internal View(IntPtr Handle, string strSql)
        {
            m_Handle = Handle;
            m_strSql = strSql;
        }

        public void Execute(Record Parameters)
        {
            bool bDone = NativeMethods.libmsi_query_execute(m_Handle, Parameters?.Handle ?? IntPtr.Zero, out IntPtr Error);
            NativeMethods.Check(bDone, Error, m_strSql);
        }

        /// <summary>
        /// Hands each field number (from 1) of each fetched row to Read, with its row.
        /// </summary>
        internal void ForEachField(Action<IntPtr, uint> Read)
        {
            IntPtr Row;
            while ((Row = NativeMethods.libmsi_query_fetch(m_Handle, out IntPtr Error)) != IntPtr.Zero)
            {
                try
                {
                    for (uint nField = 1; nField <= NativeMethods.libmsi_record_get_field_count(Row); nField++)
                        Read(Row, nField);
                }
                finally
                {
                    NativeMethods.g_object_unref(Row);
                }
            }
        }

        public void Dispose()
        {
            if (m_Handle != IntPtr.Zero)
            {
                NativeMethods.libmsi_query_close(m_Handle, out IntPtr Error);
                NativeMethods.g_object_unref(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }
    }

    public class Record : IDisposable
    {
        IntPtr m_Handle;

        public Record(int nFieldCount)
        {
            m_Handle = NativeMethods.libmsi_record_new((uint)nFieldCount);
        }

        internal IntPtr Handle => m_Handle;

        /// <summary>
        /// Integral values are stored as integers, anything else as its text.
        /// </summary>
        public object this[int nField]
        {
            // Settable only in this stub, unlike the library's Record indexer, which can also read
            // a field back.
            set
            {
                bool bDone;
                switch (value)
                {
                    case int _:
                    case long _:
                    case short _:
                    case byte _:
                    case uint _:
                    case ushort _:
                        bDone = NativeMethods.libmsi_record_set_int(m_Handle, (uint)nField, Convert.ToInt32(value));
                        break;
                    default:
                        bDone = NativeMethods.libmsi_record_set_string(m_Handle, (uint)nField, NativeMethods.Utf8(value?.ToString()));
                        break;
                }
                NativeMethods.Check(bDone, IntPtr.Zero, "Setting field " + nField);
            }
        }

        /// <summary>
        /// Loads the file's content into the field.
        /// </summary>
        public void SetStream(int nField, string strFilePath)
        {
            NativeMethods.Check(NativeMethods.libmsi_record_load_stream(m_Handle, (uint)nField, NativeMethods.Utf8(strFilePath)), IntPtr.Zero, "Loading '" + strFilePath + "'");
        }

        public void Dispose()
        {
            if (m_Handle != IntPtr.Zero)
            {
                NativeMethods.g_object_unref(m_Handle);
                m_Handle = IntPtr.Zero;
            }
        }
    }
}
