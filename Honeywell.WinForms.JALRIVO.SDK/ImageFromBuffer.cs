/*
 * Converts an 8-bit grayscale buffer into a 24-bit RGB Bitmap. The buffer holds one byte per
 * pixel, with rows packed width bytes apart, and each gray value is written to all three colour
 * channels. Rows are laid out at the bitmap's stride, which can exceed 3 × width because of
 * padding, and the result is then copied in one block into the locked pixel memory.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Honeywell.WinForms.JALRIVO.SDK
{

    public class ImageFromBuffer
    {
        public static System.Drawing.Image GetImageFromBuffer(int width, int height, Byte[] uchImgData)
        {
            // A zero size or missing data returns null instead of a bitmap. Otherwise the buffer
            // must hold at least width × height bytes.
            if (width == 0 || height == 0 || uchImgData == null)
            {
                return null;
            }


            System.Drawing.Bitmap bmpImage = new System.Drawing.Bitmap(width, height, PixelFormat.Format24bppRgb);

            //create a new BitmapData and lock all pixel data in write mode
            System.Drawing.Imaging.BitmapData bmpData = bmpImage.LockBits(new Rectangle(0, 0, width, height),
                                                                            ImageLockMode.ReadWrite,
                                                                            PixelFormat.Format24bppRgb);
            // stride = number of bytes in a scanline
            int nStride = bmpData.Stride;

            //construct data
            int nSrcIndex = 0;
            int nDestIndex = 0;
            Byte[] uchDestData = new Byte[nStride * height];
            int nSrcIndexTmp = 0;
            int nDestIndexTmp = 0;

            // Example: with width 5, each row needs 15 bytes and the stride may be 16. Each
            // destination row then starts 16 bytes after the previous one, while the source
            // advances 5.
            for (int i = 0; i < height; ++i)
            {
                nSrcIndexTmp = nSrcIndex;
                nDestIndexTmp = nDestIndex;
                for (int j = 0; j < width; ++j)
                {
                    uchDestData[nDestIndexTmp++] = uchImgData[nSrcIndexTmp];
                    uchDestData[nDestIndexTmp++] = uchImgData[nSrcIndexTmp];
                    uchDestData[nDestIndexTmp++] = uchImgData[nSrcIndexTmp++];
                }
                nSrcIndex += width;
                nDestIndex += nStride;
            }

            //copy the data
            System.Runtime.InteropServices.Marshal.Copy(uchDestData, 0, bmpData.Scan0, nDestIndexTmp);

            bmpImage.UnlockBits(bmpData);

            return bmpImage;
        }
    }

}
