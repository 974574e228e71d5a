using System;
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.LowLevel
{
    /// <summary>
    /// Native memory for buffers the imager library fills.
    /// </summary>
    public class Alloc
    {
        /// <summary>
        /// Flag 64 (LMEM_ZEROINIT) clears the block.
        /// </summary>
        public const uint LMEM_ZEROINIT = 64;

        public static IntPtr sysLocalAlloc(uint uFlags, int nBytes)
        {
            IntPtr pBlock = Marshal.AllocHGlobal(nBytes);

            if ((uFlags & LMEM_ZEROINIT) != 0)
                Marshal.Copy(new byte[nBytes], 0, pBlock, nBytes);

            return pBlock;
        }

        public static void sysLocalFree(IntPtr pBlock)
        {
            Marshal.FreeHGlobal(pBlock);
        }
    }
}
