using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImagerDeviceInfoStruct
    {
        public eCommPort m_port;
        public eInterfaceType m_interface;
        /// <summary>
        /// 128 bytes hold the name and its terminating zero.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] m_name;

        /// <summary>
        /// The port and interface are placeholder values until an enumeration fills them in.
        /// </summary>
        public ImagerDeviceInfoStruct(int n)
        {
            m_port = eCommPort.COM1;
            m_interface = eInterfaceType.SERIAL_PORT;
            m_name = new byte[128];
        }
    };

    public class ImagerDeviceInfo
    {
        internal ImagerDeviceInfoStruct m_devInfo = new ImagerDeviceInfoStruct(0);
        public ImagerDeviceInfo()
        {
        }

        /// <summary>
        /// To retrieve and set Communication port.
        /// </summary>
        public eCommPort Port
        {
            get { return m_devInfo.m_port; }
            set { m_devInfo.m_port = value; }
        }

        /// <summary>
        /// To retrieve and set interface type.
        /// </summary>
        public eInterfaceType Interface
        {
            get { return m_devInfo.m_interface; }
            set { m_devInfo.m_interface = value; }
        }

        /// <summary>
        /// To retrieve and set the device name.
        /// </summary>
        public string Name
        {
            get { return StringUtils.ByteArrayToString(m_devInfo.m_name, -1); }
            set 
            {
                // A non-empty name is copied and zero terminated; more than 127 bytes runs outside
                // the array.
                if (value != "")
                {
                    byte[] convMsg = StringUtils.StringToByteArray(value);

                    convMsg.CopyTo(m_devInfo.m_name, 0);

                    m_devInfo.m_name[convMsg.Length] = 0;
                }
                else
                   Array.Clear(m_devInfo.m_name, 0, 128); 
            }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImagerEnumerationStruct
    {
        public int m_nNumImagers;
        /// <summary>
        /// Must hold exactly MAX_NUM_IMAGERS entries to match the native array size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = ImagerEnumeration.MAX_NUM_IMAGERS)]
        public ImagerDeviceInfoStruct[] m_devInfos;

        public ImagerEnumerationStruct(int n)
        {
            m_nNumImagers = 0;
            m_devInfos = new ImagerDeviceInfoStruct[ImagerEnumeration.MAX_NUM_IMAGERS];

            for (int i = 0; i < ImagerEnumeration.MAX_NUM_IMAGERS; i++)
            {
                m_devInfos[i] = new ImagerDeviceInfoStruct(0);
            }
        }
    }

    public class ImagerEnumeration : ImagerUtils
    {
        /// <summary>
        /// The size of the native array; m_devInfos is marshalled with this many entries.
        /// </summary>
        public const int MAX_NUM_IMAGERS = 8;

        private bool m_bReadConfig;
        /// <summary>
        /// Filled by the native enumeration call; only the first m_nNumImagers entries are valid.
        /// </summary>
        internal ImagerEnumerationStruct m_enumStruct = new ImagerEnumerationStruct(0);

        public ImagerEnumeration()
        {
        }

        /// <summary>
        /// Reads the number of imagers connected and interface information regarding each imager
        /// </summary>
        /// <remarks>
        /// This read is accomplished through a brute force process that attempts to connect to 
        /// the imager on every serial port (COM1 to MAX_COM_PORTS) and a list of USB devices.
        /// The results of this read are contained within the ImagerEngineration class. When executed
        /// the current connected state and/or event handlers associated with the Imager class will 
        /// not be effected. Care should be observed when calling this method while an imager is currently
        /// connected through the Imager class. 
        /// </remarks>
        public void ReadImagerEnumeration()
        {
            // Clearing the flag forces a new scan, which probes every port and can be slow.
            m_bReadConfig = false;

            ImagerResult res = ImagerResult.RESULT_SUCCESS;

            // Any failure throws here, although the getters ignore the same result.
            if ((res = ReadImagerEnumerationPrivate()) !=  ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Returns the number of imagers found during the ReadImagerEnumeration method.
        /// </summary>
        public int NumberOfImagers
        {
            get 
            {
                ReadImagerEnumerationPrivate();
                return m_enumStruct.m_nNumImagers; 
            }
        }

        /// <summary>
        /// Return device interface information of the specified imager.
        /// </summary>
        /// <param name="nIndex">
        /// Index of imager.
        /// </param>
        /// <param name="imagerInfo">
        /// ImagerDeviceInfo object of size MAX_DEV_NAME.
        /// </param>
        public void GetImagerDeviceInfo(int nIndex, ref ImagerDeviceInfo imagerInfo)
        {
            ReadImagerEnumerationPrivate();

            // The index is checked against the count found, not the array size of 8.
            if (nIndex >= 0 && nIndex < m_enumStruct.m_nNumImagers)
            {
                imagerInfo.Interface = m_enumStruct.m_devInfos[nIndex].m_interface;
                imagerInfo.Port = m_enumStruct.m_devInfos[nIndex].m_port;

                // A first byte of zero means the device reported no name, so a readable
                // placeholder is used.
                if (m_enumStruct.m_devInfos[nIndex].m_name[0] != 0)
                {
                    imagerInfo.Name = StringUtils.ByteArrayToString(m_enumStruct.m_devInfos[nIndex].m_name, -1);
                }
                else
                {
                    imagerInfo.Name = "Unavailable";
                }
            }
            else
                throw new ImagerException(ImagerResult.RESULT_ERR_PARAMETER, "nIndex Out Of Range.");
        }

        private ImagerResult ReadImagerEnumerationPrivate()
        {
            ImagerResult res = ImagerResult.RESULT_SUCCESS;
            // Unlike the other readers, this does not require a connection, because enumeration
            // works on its own.
            if (m_bReadConfig == false)
            {
                res = DecodeDefs.jalrivoEnumerateImagers(ref m_enumStruct);

                // On other failures the flag stays clear, so every later access scans again.
                if (res == ImagerResult.RESULT_SUCCESS || res == ImagerResult.RESULT_ERR_UNSUPPORTED_ENGINE)
                    m_bReadConfig = true;
            }

            return res;
        }
    }
}
