using System;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// Every failing SDK call throws this, so callers read the cause from ResultCode rather than
    /// from the message text.
    /// </summary>
    [CLSCompliant(true)]
    public class ImagerException : Exception
    {
        ImagerResult m_nResult;

        public ImagerException(ImagerResult nResult)
            : base(nResult.ToString())
        {
            m_nResult = nResult;
        }

        public ImagerException(ImagerResult nResult, string strMessage)
            : base(strMessage)
        {
            m_nResult = nResult;
        }

        public ImagerResult ResultCode
        {
            get { return m_nResult; }
        }
    }
}
