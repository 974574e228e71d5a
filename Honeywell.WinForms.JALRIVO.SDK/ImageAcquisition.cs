using System.Runtime.InteropServices;

namespace Honeywell.WinForms.JALRIVO.SDK
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImageAcquisitionStruct
    {
        public int structSize;
        public CBool m_previewImage;

        public ImageAcquisitionStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(ImageAcquisitionStruct));
            m_previewImage = CBool.False;
        }
    };

    /// <summary>
    /// How the imager takes a picture; passed to the native capture as a struct.
    /// </summary>
    public class ImageAcquisition
    {
        internal ImageAcquisitionStruct m_acqStruct = new ImageAcquisitionStruct(0);

        public ImageAcquisition()
        {
        }

        public bool previewImage
        {
            get { return m_acqStruct.m_previewImage == CBool.True; }
            set { m_acqStruct.m_previewImage = value ? CBool.True : CBool.False; }
        }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    internal struct ImageTransferStruct
    {
        public int structSize;

        public ImageTransferStruct(int n)
        {
            structSize = Marshal.SizeOf(typeof(ImageTransferStruct));
        }
    };

    /// <summary>
    /// How the picture is sent to the host; passed to the native capture as a struct.
    /// </summary>
    public class ImageTransfer
    {
        internal ImageTransferStruct m_transStruct = new ImageTransferStruct(0);

        public ImageTransfer()
        {
        }
    }
}
