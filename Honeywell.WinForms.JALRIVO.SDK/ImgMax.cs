/*
 * Fixed imager frame sizes, used as size limits and buffer defaults elsewhere.
 */
namespace Honeywell.WinForms.JALRIVO.SDK
{
    public class ImgMax
    {
        // FULL Resolution
        public const int x = 1280;
        /// <summary>
        /// The full frame is 1280 by 960, so ImageDataStruct's buffer size is 1,228,800.
        /// </summary>
        public const int y = 960;

        //VGA RESOLUTION
        public const int xVga = 640;
        public const int yVga = 480;
    }
}
