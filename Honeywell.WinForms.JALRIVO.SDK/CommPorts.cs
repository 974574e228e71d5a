/*
 * Reads and writes a default communications port kept under a current-user registry path built
 * from three fixed segments. The constructor fills in that path and opens it once. The
 * DefaultCommPort getter re-reads the "Port" value on every access, and the setter writes the new
 * value straight back. Both do nothing if the open failed. Dispose closes the path, and it
 * disposes the Registry wrapper only when called through Dispose() rather than the finalizer.
 */
using System;
using Honeywell.WinForms.JALRIVO.LowLevel;
using Honeywell.WinForms.JALRIVO.Utility;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    using eRegResult = Registry.eRegResult;
    using eRegVType = Registry.eRegValueType;
    using eRegBase = Registry.eRegBaseKey;

    [CLSCompliant(true)]
    public class CommPorts : IDisposable
    {
        public CommPorts()
        {
            m_defPortPath[0] = "SOFTWARE";
            m_defPortPath[1] = "Honeywell";
            m_defPortPath[2] = "Hand Held Imaging";

            // Must run after the path segments above are set, because the open uses m_defPortPath.
            OpenCommRegistryPath();
        }

        // Finalizer + Dispose handler
        ~CommPorts() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The caller's enumeration is filled in place. An ImagerException from reading it reaches
        /// the caller.
        /// </summary>
        public void GetAvailableImagers(ref ImagerEnumeration imgrEnum)
        {
            try
            {
                imgrEnum.ReadImagerEnumeration();
            }
            catch (ImagerException e)
            {
                throw e;
            }
        }

        // Get/Set Communications Port Default
        public eCommPort DefaultCommPort
        {
            get { ReadDefaultPort(); return m_defaultPort; }
            set { m_defaultPort = value; WriteDefaultPort(); }
        }

        #region  Implementation

        void Dispose(bool bDisposing)
        {
            // The flag makes a second Dispose, or the finalizer after an explicit Dispose, a
            // no-op.
            if (!bDisposed)
            {
                // kill any open reg. path pointers
                m_defaultReg.CloseRegistryPath();

                if (bDisposing)
                    m_defaultReg.Dispose();

                bDisposed = true;
            }
        }

        void OpenCommRegistryPath()
        {
            // Records whether the open succeeded. ReadDefaultPort and WriteDefaultPort both check
            // this, so a failed open turns them into silent no-ops.
            m_bDefIsOpen = m_defaultReg.OpenRegistryPath(eRegBase.CURRENT_USER_REGISTRY_KEY,
                                                         m_defPortPath, false, true);
        }

        void ReadDefaultPort()
        {
            if (m_bDefIsOpen)
            {
                // Reset first, so a missing or unreadable value yields LAST_COM_PORT rather than a
                // stale port.
                m_defaultPort = eCommPort.LAST_COM_PORT;

                eRegVType vType = eRegVType.INTEGER_REG_VALUE;
                object objVal = m_defaultReg.ReadValue("Port", ref vType);

                if (objVal != null)
                {
                    int nPort = (int)objVal;
                    // The registry stores the port as 1-based and the enum is 0-based, so 3 maps
                    // to enum value 2. Zero or a negative value maps to LAST_COM_PORT.
                    m_defaultPort = (nPort > 0) ? (eCommPort)(nPort - 1) : eCommPort.LAST_COM_PORT;
                }
            }
        }


        void WriteDefaultPort()
        {
            if (m_bDefIsOpen)
            {
                // Inverse of the read mapping: enum value 2 is stored as 3, and LAST_COM_PORT is
                // stored as 0, which reads back as LAST_COM_PORT.
                int nPort = (m_defaultPort != eCommPort.LAST_COM_PORT) ?
                                            (int)m_defaultPort + 1 : 0;

                m_defaultReg.WriteValue("Port", nPort, eRegVType.INTEGER_REG_VALUE);
            }
        }

        #endregion

        // MEMBERS
        string[] m_defPortPath = new string[3];
        Registry m_registry = new Registry();
        Registry m_defaultReg = new Registry();
        eCommPort m_defaultPort = eCommPort.LAST_COM_PORT;
        bool m_bDefIsOpen;

        bool bDisposed = false;

    };
}
