using System;
using Microsoft.Win32;

namespace Honeywell.WinForms.JALRIVO.LowLevel
{
    /// <summary>
    /// Opens one key path at a time under a base key and reads and writes named values there.
    /// </summary>
    public class Registry : IDisposable
    {
        public enum eRegResult
        {
            REG_SUCCESS = 0,
            REG_ERROR
        }

        public enum eRegValueType
        {
            INTEGER_REG_VALUE = 0,
            STRING_REG_VALUE
        }

        public enum eRegBaseKey
        {
            CURRENT_USER_REGISTRY_KEY = 0,
            LOCAL_MACHINE_REGISTRY_KEY
        }

        RegistryKey m_root;
        string m_strPath;
        bool m_bReadOnly;

        public Registry()
        {
        }

        /// <summary>
        /// Checks that the path below the base key opens, one name per level, creating missing
        /// levels when bCreate is set. The key itself is opened anew for each read and write, so
        /// values other processes write show up and no key stays open between calls (Mono's
        /// registry spoils keys left open on a path another key was closed on). Returns false
        /// when the path cannot be opened.
        /// </summary>
        public bool OpenRegistryPath(eRegBaseKey baseKey, string[] path, bool bReadOnly, bool bCreate)
        {
            CloseRegistryPath();

            RegistryKey root = (baseKey == eRegBaseKey.CURRENT_USER_REGISTRY_KEY) ?
                                    Microsoft.Win32.Registry.CurrentUser : Microsoft.Win32.Registry.LocalMachine;
            string strPath = String.Join("\\", path);

            try
            {
                using (RegistryKey key = (bCreate && !bReadOnly) ? root.CreateSubKey(strPath) : root.OpenSubKey(strPath))
                {
                    if (key == null)
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            m_root = root;
            m_strPath = strPath;
            m_bReadOnly = bReadOnly;
            return true;
        }

        /// <summary>
        /// Returns null when no path is open or the value is missing; vType returns the type found.
        /// </summary>
        public object ReadValue(string strName, ref eRegValueType vType)
        {
            if (m_root == null)
                return null;

            object objVal;
            using (RegistryKey key = m_root.OpenSubKey(m_strPath))
            {
                objVal = (key != null) ? key.GetValue(strName) : null;
            }

            if (objVal is int)
                vType = eRegValueType.INTEGER_REG_VALUE;
            else if (objVal is string)
                vType = eRegValueType.STRING_REG_VALUE;

            return objVal;
        }

        public eRegResult WriteValue(string strName, object objValue, eRegValueType vType)
        {
            if (m_root == null || m_bReadOnly)
                return eRegResult.REG_ERROR;

            try
            {
                using (RegistryKey key = m_root.CreateSubKey(m_strPath))
                {
                    key.SetValue(strName, objValue, (vType == eRegValueType.INTEGER_REG_VALUE) ?
                                                        RegistryValueKind.DWord : RegistryValueKind.String);
                }
            }
            catch (Exception)
            {
                return eRegResult.REG_ERROR;
            }

            return eRegResult.REG_SUCCESS;
        }

        public void CloseRegistryPath()
        {
            m_root = null;
            m_strPath = null;
        }

        public void Dispose()
        {
            CloseRegistryPath();
        }
    }
}
