/*
 * Renders text as a QR code PNG with QRCoder and can place a logo in the center. CreateQRCode
 * first normalizes its inputs: the error-correction letter, the UTF-8 flag, the pixel scale and
 * the version. It then builds the QR matrix, and if the requested version cannot hold the content
 * it retries with automatic version selection. Next it creates the target folder and draws and
 * saves the bitmap. The generator, QR data, renderer, logo and rendered image are each disposed
 * when the method is done with them.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace paul.Util
{
    /// <summary>
    /// 生成二维码PNG文件（QRCoder）
    /// </summary>
    public class QRCodeHandler
    {
        /// <summary>
        /// 生成二维码并保存为PNG
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="encodeMode">编码方式：Byte（按UTF-8编码）、AlphaNumeric、Numeric</param>
        /// <param name="scale">每个模块的像素数</param>
        /// <param name="version">版本（1-40）；内容放不下时自动选择</param>
        /// <param name="errorCorrect">纠错级别：L、M、Q、H</param>
        /// <param name="filePath">保存的文件路径</param>
        /// <param name="hasLogo">是否在中间放置Logo</param>
        /// <param name="logoFilePath">Logo文件路径（文件不存在时不放Logo）</param>
        public void CreateQRCode(string content, string encodeMode, int scale, int version, string errorCorrect, string filePath, bool hasLogo, string logoFilePath)
        {
            QRCodeGenerator.ECCLevel level;
            // After ToUpper, "q" becomes Q and "h" becomes H; null, "M" and any unrecognized text
            // such as "X" all fall to the default M.
            switch ((errorCorrect ?? "").ToUpper())
            {
                case "L":
                    level = QRCodeGenerator.ECCLevel.L;
                    break;
                case "Q":
                    level = QRCodeGenerator.ECCLevel.Q;
                    break;
                case "H":
                    level = QRCodeGenerator.ECCLevel.H;
                    break;
                default:
                    level = QRCodeGenerator.ECCLevel.M;
                    break;
            }
            // Only "Byte", in any letter case, forces UTF-8; "AlphaNumeric", "Numeric" or any
            // other value passes false.
            bool forceUtf8 = "Byte".Equals(encodeMode, StringComparison.OrdinalIgnoreCase);
            if (scale < 1)
            {
                scale = 1;
            }
            // QRCoder takes -1 to mean the smallest version that fits the content, so an
            // out-of-range request becomes automatic selection instead of an error.
            if (version < 1 || version > 40)
            {
                version = -1;
            }

            using (QRCodeGenerator generator = new QRCodeGenerator())
            {
                QRCodeData data;
                try
                {
                    // Null content is encoded as an empty string rather than throwing.
                    data = generator.CreateQrCode(content ?? "", level, forceUtf8, false, QRCodeGenerator.EciMode.Default, version);
                }
                catch (QRCoder.Exceptions.DataTooLongException)
                {
                    // This retry covers only a fixed version that is too small; a
                    // DataTooLongException here, when the content exceeds even version 40,
                    // propagates to the caller.
                    data = generator.CreateQrCode(content ?? "", level, forceUtf8, false, QRCodeGenerator.EciMode.Default, -1);
                }

                // GetDirectoryName gives an empty string for a bare file name, and the file then
                // goes to the current directory; CreateDirectory does nothing if the folder
                // already exists.
                string dir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (data)
                using (QRCode qrCode = new QRCode(data))
                {
                    Bitmap logo = null;
                    // A missing or unset logo path produces a plain code rather than an exception.
                    if (hasLogo && !string.IsNullOrEmpty(logoFilePath) && File.Exists(logoFilePath))
                    {
                        logo = new Bitmap(logoFilePath);
                    }
                    try
                    {
                        // The arguments are black modules on white, a logo sized at 15 percent of
                        // the image with a 2-pixel border, and quiet zones drawn. For example,
                        // version 1 has 21 modules plus 4 quiet modules on each side, 29 in all,
                        // so scale 10 gives a 290×290 image.
                        using (Bitmap image = qrCode.GetGraphic(scale, Color.Black, Color.White, logo, 15, 2, true))
                        {
                            image.Save(filePath, ImageFormat.Png);
                        }
                    }
                    finally
                    {
                        // The logo is created outside the image's using block, so it is released
                        // here even when rendering or saving throws.
                        if (logo != null)
                        {
                            logo.Dispose();
                        }
                    }
                }
            }
        }
    }
}
