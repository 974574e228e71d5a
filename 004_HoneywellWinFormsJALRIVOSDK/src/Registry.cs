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

        RegistryKey m_key;

        public Registry()
        {
        }

        /// <summary>
        /// Opens the path below the base key, one name per level, creating missing levels when
        /// bCreate is set. Any open path is closed first. Returns false when the path cannot be
        /// opened.
        /// </summary>
        public bool OpenRegistryPath(eRegBaseKey baseKey, string[] path, bool bReadOnly, bool bCreate)
        {
            CloseRegistryPath();

            RegistryKey root = (baseKey == eRegBaseKey.CURRENT_USER_REGISTRY_KEY) ?
                                    Microsoft.Win32.Registry.CurrentUser : Microsoft.Win32.Registry.LocalMachine;
            string strPath = String.Join("\\", path);

            try
            {
                m_key = (bCreate && !bReadOnly) ? root.CreateSubKey(strPath) : root.OpenSubKey(strPath, !bReadOnly);
            }
            catch (Exception)
            {
                m_key = null;
            }

            return m_key != null;
        }

        /// <summary>
        /// Returns null when no path is open or the value is missing; vType returns the type found.
        /// </summary>
        public object ReadValue(string strName, ref eRegValueType vType)
        {
            if (m_key == null)
                return null;

            object objVal = m_key.GetValue(strName);

            if (objVal is int)
                vType = eRegValueType.INTEGER_REG_VALUE;
            else if (objVal is string)
                vType = eRegValueType.STRING_REG_VALUE;

            return objVal;
        }

        public eRegResult WriteValue(string strName, object objValue, eRegValueType vType)
        {
            if (m_key == null)
                return eRegResult.REG_ERROR;

            try
            {
                m_key.SetValue(strName, objValue, (vType == eRegValueType.INTEGER_REG_VALUE) ?
                                                      RegistryValueKind.DWord : RegistryValueKind.String);
                m_key.Flush();
            }
            catch (Exception)
            {
                return eRegResult.REG_ERROR;
            }

            return eRegResult.REG_SUCCESS;
        }

        public void CloseRegistryPath()
        {
            if (m_key != null)
            {
                m_key.Close();
                m_key = null;
            }
        }

        public void Dispose()
        {
            CloseRegistryPath();
        }
    }
}
