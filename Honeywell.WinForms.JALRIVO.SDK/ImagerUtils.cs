/*
 * Helpers for turning imager result codes into text and for sounding pass or fail tones. The tones
 * play either on the host through wave files or on the imager through an action command. The
 * constructor and Dispose do nothing.
 */
using System;
using System.Windows.Forms;
using Honeywell.WinForms.JALRIVO.LowLevel;
using Honeywell.WinForms.JALRIVO.Utility;



namespace Honeywell.WinForms.JALRIVO.SDK
{
    public abstract class ImagerUtils : IDisposable
    {

        #region Public Methods

        public ImagerUtils()
        {
            // NO OP
        }

        public void Dispose()
        {
            // NO OP
        }

        public string GetErrorString(ImagerResult nResult)
        {
            // The native call fills a fixed 256-byte buffer, and the length is counted up to the
            // first zero byte. If the call throws, nLen stays 0 and an empty string is returned.
            byte[] tmpStr = new byte[256];
            int nLen = 0;

            try {
                DecodeDefs.hhpGetErrorMessage(nResult, tmpStr, tmpStr.Length);

                for (int i = 0; i < tmpStr.Length && tmpStr[i] != 0; ++i)
                    ++nLen;

            } catch (Exception)
            { }

            return StringUtils.ByteArrayToString(tmpStr, nLen);
        }

        public void UserTone(bool bPass)
        {
            // Failures to play the sound are ignored, so a missing wave file just means no tone.
            try {
                if (bPass)
                {
                    UtilMethods.PlaySound("GoodBeep.wav");
                }
                else
                {
                    UtilMethods.PlaySound("ErrorBeep.wav");
                }

            }
            catch (Exception) { }
        }

        public void ImagerTone(bool bPass)
        {
            ImagerResult res;
            // A pass maps to BEEPMODE_ACTION and a fail to BEEPMODE_ERROR. Any result other than
            // success is thrown as an ImagerException carrying that result.
            BeepMode mode = (bPass) ? BeepMode.BEEPMODE_ACTION : BeepMode.BEEPMODE_ERROR;

            try {
                res = DecodeDefs.hhpSendActionCommand(ActionType.ACTION_SOUNDBEEP, mode);
                if (res != ImagerResult.RESULT_SUCCESS)
                    throw new ImagerException(res);
            } catch (Exception e) {
                throw e;
            }
        }

        #endregion
    }
}
