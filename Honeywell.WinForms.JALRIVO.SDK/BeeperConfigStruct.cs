/*
 * Holds beeper settings in a sequential, ANSI-charset layout so the struct can be marshalled to
 * native code. The constructor fills in defaults and stores the struct's own marshalled size in
 * the first field.
 */
using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
	// internal beeper config structure.
	//
	[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Ansi)]
	internal struct BeeperConfigStruct
	{
		public int structSize;
		public BeeperConfig.BitMask m_mask;
		public CBool m_shortBeep;
		public CBool m_menuCmdBeep;
		public BeeperVolume m_beepVolume;
		public int m_beepsOnDecode;
		public int m_goodReadFreq;
		public int m_beepsOnError;
		public int m_errorFreq;

		/// <summary>
		/// The argument is never read. It only gives callers a way to get these defaults, because
		/// new BeeperConfigStruct() would leave every field zero, including structSize.
		/// </summary>
		public BeeperConfigStruct(int nDummy)
		{
			this.structSize = Marshal.SizeOf(typeof(BeeperConfigStruct));
			
			this.m_mask = BeeperConfig.BitMask.ALL;
			this.m_shortBeep = CBool.True;
			this.m_menuCmdBeep = CBool.False;

			this.m_beepVolume = BeeperVolume.BV_MEDIUM;

			this.m_beepsOnDecode = 0;
			this.m_goodReadFreq = 3250;

			this.m_beepsOnError = 3;
			this.m_errorFreq = 800;
		}
	};
}
