/*
 * Reads the handset's manufacturer, model, revision, serial number and subscriber number once, at
 * construction, through native telephony calls on line device 0, and exposes them as read-only
 * properties. The sequence is initialize, negotiate a version, open the line, and query general
 * info twice: once to learn the needed buffer size, then to fetch the data. Five UTF-16 strings
 * are then decoded from size/offset pairs in the returned buffer, and the line and telephony
 * session are closed. A failing step returns at once, leaving the remaining properties null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AllaVo
{
    public class DeviceInfo
    {
        /// <summary>
        /// Thirteen Int32 fields make 52 bytes. The struct is used only for Marshal.SizeOf, and its
        /// fields are read by hand from byte offsets, each field index times 4. Each string is a
        /// byte size plus a byte offset from the start of the buffer.
        /// </summary>
        private struct LINEGENERALINFO
        {
            public Int32 dwTotalSize;
            public Int32 dwNeededSize;
            public Int32 dwUsedSize;
            public Int32 dwManufacturerSize;
            public Int32 dwManufacturerOffset;
            public Int32 dwModelSize;
            public Int32 dwModelOffset;
            public Int32 dwRevisionSize;
            public Int32 dwRevisionOffset;
            public Int32 dwSerialNumberSize;
            public Int32 dwSerialNumberOffset;
            public Int32 dwSubscriberNumberSize;
            public Int32 dwSubscriberNumberOffset;
        }

        /// <summary>
        /// Passed by reference to lineInitializeEx, with dwTotalSize telling the callee how large
        /// it is.
        /// </summary>
        private struct LINEINITIALIZEEXPARAMS
        {
            public UInt32 dwTotalSize;
            public UInt32 dwNeededSize;
            public UInt32 dwUsedSize;
            public UInt32 dwOptions;
            public IntPtr hEvent;
            public IntPtr hCompletionPort;
            public UInt32 dwCompletionKey;
        }
        /// <summary>
        /// Receives the extension identifier from version negotiation.
        /// </summary>
        private struct LINEEXTENSIONID
        {
            public IntPtr dwExtensionID0;
            public IntPtr dwExtensionID1;
            public IntPtr dwExtensionID2;
            public IntPtr dwExtensionID3;
        }

        /// <summary>
        /// Native declarations; lineGetGeneralInfo comes from cellcore, the rest from coredll, and
        /// each returns 0 on success.
        /// </summary>
        private class NativeTapi
        {
            [DllImport("coredll", EntryPoint = "lineClose")]
            public static extern Int32 lineClose(IntPtr hLine);
            [DllImport("cellcore", EntryPoint = "lineGetGeneralInfo")]
            public static extern Int32 lineGetGeneralInfo(IntPtr hLine, Byte[] bytes);
            [DllImport("coredll", EntryPoint = "lineGetAddressCaps")]
            public static extern Int32 lineGetAddressCaps(IntPtr hLineApp, Int32 dwDeviceID, Int32 dwAddressID, Int32 dwAPIVersion, Int32 dwExtVersion, Byte[] lpAddressCaps);
            [DllImport("coredll", EntryPoint = "lineInitializeEx")]
            public static extern Int32 lineInitializeEx(out IntPtr lpm_hLineApp, IntPtr hInstance, IntPtr lpfnCallback, string lpszFriendlyAppName, out Int32 lpdwNumDevs, ref Int32 lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);
            [DllImport("coredll", EntryPoint = "lineNegotiateAPIVersion")]
            public static extern Int32 lineNegotiateAPIVersion(IntPtr m_hLineApp, Int32 dwDeviceID, Int32 dwAPILowVersion, Int32 dwAPIHighVersion, out Int32 lpdwAPIVersion, out LINEEXTENSIONID lpExtensionID);
            [DllImport("coredll", EntryPoint = "lineOpen")]
            public static extern Int32 lineOpen(IntPtr m_hLineApp, Int32 dwDeviceID, out IntPtr lphLine, Int32 dwAPIVersion, Int32 dwExtVersion, IntPtr dwCallbackInstance, Int32 dwPrivileges, Int32 dwMediaModes, IntPtr lpCallParams);
            [DllImport("coredll", EntryPoint = "lineShutdown")]
            public static extern Int32 lineShutdown(IntPtr m_hLineApp);
        }

        //members
        private string _manufacture = null;
        /// <summary>
        /// Each value stays null unless its size and offset are both positive in the returned
        /// buffer.
        /// </summary>
        private string _model = null;
        private string _revision = null;
        private string _serialNumber = null;
        private string _subscriberID = null;
        //properties
        public string Manufacture { get { return _manufacture; } }
        public string Model { get { return _model; } }
        public string Revision { get { return _revision; } }
        public string SerialNumber { get { return _serialNumber; } }
        public string SubscriberID { get { return _subscriberID; } }

        //constructor
        public DeviceInfo()
        {
            // Values are fetched only here, so a DeviceInfo never refreshes after construction.
            this.GetDeviceInfo();
        }


        private void GetDeviceInfo()
        {
            IntPtr m_hLineApp;
            int ldwNumDevs;
            //try to init tapi
            int ldwAPIVersion = 0x00020000;
            LINEINITIALIZEEXPARAMS params1 = new LINEINITIALIZEEXPARAMS();
            // The callee checks dwTotalSize to know how much of the struct it may use.
            params1.dwTotalSize = (UInt32)Marshal.SizeOf(params1);
            params1.dwNeededSize = params1.dwTotalSize;
            params1.dwUsedSize = (UInt32)params1.dwUsedSize;
            params1.dwOptions = 0x00000002;
            params1.hEvent = IntPtr.Zero;
            params1.hCompletionPort = IntPtr.Zero;

            Int32 liError = NativeTapi.lineInitializeEx(out m_hLineApp, IntPtr.Zero, IntPtr.Zero, null, out ldwNumDevs, ref ldwAPIVersion, ref params1);
            if (liError != 0)
                return;

            //try negotiate
            int newAPIVersion;
            int dwAPILowVersion = 0x00010004;
            int dwAPIHighVersion = 0x00020000;
            LINEEXTENSIONID m_LineExtensionID;
            // Negotiates device 0 within the low/high range, and the agreed version is passed on
            // to lineOpen.
            liError = NativeTapi.lineNegotiateAPIVersion(m_hLineApp, 0, dwAPILowVersion, dwAPIHighVersion, out newAPIVersion, out m_LineExtensionID);
            if (liError != 0)
                return;

            //then open
            IntPtr hLine = IntPtr.Zero;
            liError = NativeTapi.lineOpen(m_hLineApp, 0, out hLine, newAPIVersion, 0, IntPtr.Zero, 0x00000002, 0x00000004, IntPtr.Zero);
            if (liError != 0)
                return;


            //then try get info
            int ss = Marshal.SizeOf(new LINEGENERALINFO());
            // The first 4 bytes of the 52-byte buffer carry its own size, the dwTotalSize field.
            // This probe's result is not checked; it only needs to fill in the needed size.
            byte[] data = new byte[ss];
            byte[] size = BitConverter.GetBytes(ss);
            for (int i = 0; i < size.Length; i++)
                data[i] = size[i];
            liError = NativeTapi.lineGetGeneralInfo(hLine, data);


            //now resize and get data
            int length = BitConverter.ToInt32(data, 4);
            data = new byte[length];
            size = BitConverter.GetBytes(length);
            for (int i = 0; i < size.Length; i++)
                data[i] = size[i];
            liError = NativeTapi.lineGetGeneralInfo(hLine, data);
            if (liError != 0)
                return;



            //extract info
            int LINEGENERALINFO_manufacturersize = BitConverter.ToInt32(data, 12);
            int LINEGENERALINFO_manufactureroffset = BitConverter.ToInt32(data, 16);
            if (LINEGENERALINFO_manufacturersize > 0 && LINEGENERALINFO_manufactureroffset > 0)
            {
                _manufacture = Encoding.Unicode.GetString(data, LINEGENERALINFO_manufactureroffset, LINEGENERALINFO_manufacturersize);
                _manufacture = _manufacture.Substring(0, _manufacture.IndexOf('\0'));
            }

            // Model uses the next pair, at bytes 20 and 24.
            LINEGENERALINFO_manufacturersize = BitConverter.ToInt32(data, 20);
            LINEGENERALINFO_manufactureroffset = BitConverter.ToInt32(data, 24);
            if (LINEGENERALINFO_manufacturersize > 0 && LINEGENERALINFO_manufactureroffset > 0)
            {
                _model = Encoding.Unicode.GetString(data, LINEGENERALINFO_manufactureroffset, LINEGENERALINFO_manufacturersize);
                _model = _model.Substring(0, _model.IndexOf('\0'));
            }

            // Revision uses bytes 28 and 32.
            LINEGENERALINFO_manufacturersize = BitConverter.ToInt32(data, 28);
            LINEGENERALINFO_manufactureroffset = BitConverter.ToInt32(data, 32);
            if (LINEGENERALINFO_manufacturersize > 0 && LINEGENERALINFO_manufactureroffset > 0)
            {
                _revision = Encoding.Unicode.GetString(data, LINEGENERALINFO_manufactureroffset, LINEGENERALINFO_manufacturersize);
                _revision = _revision.Substring(0, _revision.IndexOf('\0'));
            }

            // Serial number uses bytes 36 and 40.
            LINEGENERALINFO_manufacturersize = BitConverter.ToInt32(data, 36);
            LINEGENERALINFO_manufactureroffset = BitConverter.ToInt32(data, 40);
            if (LINEGENERALINFO_manufacturersize > 0 && LINEGENERALINFO_manufactureroffset > 0)
            {
                _serialNumber = Encoding.Unicode.GetString(data, LINEGENERALINFO_manufactureroffset, LINEGENERALINFO_manufacturersize);
                _serialNumber = _serialNumber.Substring(0, _serialNumber.IndexOf('\0'));
            }

            // Subscriber number uses the last pair, at bytes 44 and 48.
            LINEGENERALINFO_manufacturersize = BitConverter.ToInt32(data, 44);
            LINEGENERALINFO_manufactureroffset = BitConverter.ToInt32(data, 48);
            if (LINEGENERALINFO_manufacturersize > 0 && LINEGENERALINFO_manufactureroffset > 0)
            {
                _subscriberID = Encoding.Unicode.GetString(data, LINEGENERALINFO_manufactureroffset, LINEGENERALINFO_manufacturersize);
                _subscriberID = _subscriberID.Substring(0, _subscriberID.IndexOf('\0'));
            }


            // The line handle is closed before the telephony session it was opened from is shut
            // down.
            NativeTapi.lineClose(hLine);
            NativeTapi.lineShutdown(m_hLineApp);
        }
    }
}
