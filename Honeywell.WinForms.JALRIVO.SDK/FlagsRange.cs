using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    /// <summary>
    /// The mask tells the native side which of the fields after it a write sends.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SymFlagsRangeStruct
    {
        /// <summary>
        /// The field order is the native layout. The constructor derives structSize from
        /// Marshal.SizeOf.
        /// </summary>
        public int structSize;
        public SymID m_symId;
        public SymBitMask m_mask;
        public SymFlags m_flags;
        public int m_minLength;
        public int m_maxLength;

        public SymFlagsRangeStruct(SymID symId)
        {
            structSize = Marshal.SizeOf(typeof(SymFlagsRangeStruct));
            m_symId = symId;
            // With ALL as the default mask, a write right after construction sends every field,
            // including the default length range.
            m_mask = SymBitMask.SYM_BITMASK_ALL;
            m_flags = SymFlags.SYM_ENABLE;
            // Both lengths must be assigned before they can be passed by ref below, because C#
            // requires definite assignment.
            m_minLength = 0;
            m_maxLength = 0;
            // The range starts at the symbology's allowed limits rather than at zero.
            SymbologyConfig.MinMaxFromSymID(symId, ref m_minLength, ref m_maxLength);
        }
    };

    /// <summary>
    /// Flags and length range of one symbology. Values change locally until WriteConfig.
    /// </summary>
    public class FlagsRange : ImagerUtils
    {
        internal SymFlagsRangeStruct m_symStruct;

        internal FlagsRange(SymID symId)
        {
            m_symStruct = new SymFlagsRangeStruct(symId);
        }

        /// <summary>
        /// The shortest and longest length the symbology allows, whatever is set on the imager.
        /// </summary>
        public static void SymbolMinMax(SymID symId, ref int nMin, ref int nMax)
        {
            SymbologyConfig.MinMaxFromSymID(symId, ref nMin, ref nMax);
        }

        public void ReadConfig(SetupType setupType)
        {
            // The struct goes by reference, so the native call's result can replace local values
            // that have not yet been written.
            ImagerResult res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_SYMBOLOGY, ref m_symStruct);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Sends only the fields marked in mask.
        /// </summary>
        public void WriteConfig(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_SYMBOLOGY, ref m_symStruct, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        /// <summary>
        /// Restores the symbology settings item, which holds every symbology, to its defaults.
        /// </summary>
        public void SetToDefaults(bool bWriteToFlash)
        {
            SymbologyConfig.SetSymbologiesToDefaults(bWriteToFlash);
        }

        public SymBitMask mask
        {
            get { return m_symStruct.m_mask; }
            set { m_symStruct.m_mask = value; }
        }

        public SymFlags flags
        {
            get { return m_symStruct.m_flags; }
            set { m_symStruct.m_flags = value; }
        }

        public int minLength
        {
            get { return m_symStruct.m_minLength; }
            // No check against the SymbolMinMax limits happens here.
            set { m_symStruct.m_minLength = value; }
        }

        public int maxLength
        {
            get { return m_symStruct.m_maxLength; }
            set { m_symStruct.m_maxLength = value; }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct SymFlagsOnlyStruct
    {
        /// <summary>
        /// This struct has the same leading fields as SymFlagsRangeStruct without the lengths, so
        /// its structSize is smaller.
        /// </summary>
        public int structSize;
        public SymID m_symId;
        public SymBitMask m_mask;
        public SymFlags m_flags;

        public SymFlagsOnlyStruct(SymID symId)
        {
            structSize = Marshal.SizeOf(typeof(SymFlagsOnlyStruct));
            m_symId = symId;
            m_mask = SymBitMask.SYM_BITMASK_ALL;
            m_flags = SymFlags.SYM_ENABLE;
        }
    };

    /// <summary>
    /// Flags of a symbology that has no length range.
    /// </summary>
    public class FlagsOnly : ImagerUtils
    {
        internal SymFlagsOnlyStruct m_symStruct;

        internal FlagsOnly(SymID symId)
        {
            m_symStruct = new SymFlagsOnlyStruct(symId);
        }

        public void ReadConfig(SetupType setupType)
        {
            // This uses the same configuration item as FlagsRange; only the struct passed differs.
            ImagerResult res = DecodeDefs.hhpReadConfigItem(setupType, ConfigItem.CI_SYMBOLOGY, ref m_symStruct);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        public void WriteConfig(bool bWriteToFlash)
        {
            ImagerResult res = DecodeDefs.hhpWriteConfigItem(ConfigItem.CI_SYMBOLOGY, ref m_symStruct, bWriteToFlash);

            if (res != ImagerResult.RESULT_SUCCESS)
                throw new ImagerException(res);
        }

        public void SetToDefaults(bool bWriteToFlash)
        {
            // As in FlagsRange, this resets every symbology, not just this instance's.
            SymbologyConfig.SetSymbologiesToDefaults(bWriteToFlash);
        }

        public SymBitMask mask
        {
            get { return m_symStruct.m_mask; }
            set { m_symStruct.m_mask = value; }
        }

        public SymFlags flags
        {
            get { return m_symStruct.m_flags; }
            set { m_symStruct.m_flags = value; }
        }
    }
}
