/*
 * Generates a five-digit numeric image challenge, writes it as a PNG to the controller's response
 * and keeps the digits in session under "graphicsValidator". Response takes the digits from
 * getRandomNumber, colours each one from getRandomColor and shifts its position slightly,
 * replacing the stored value on every call. Alongside it sit small data shapes: paged lists
 * holding a total and rows, an operation result, and bank account fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// 會員管理
    /// </summary>
    public class UserPage
    {
        public int total { get; set; }
        public List<BraveNo.Entity.User> rows { get; set; }
    }
    public class UserMessage
    {
        public string messageId;
        public string messageTitle;
        public string messageDate;
    }
    public class UserMessagePage
    {
        public int total { get; set; }
        public List<Models.Message_Model> rows { get; set; }
    }
    /// <summary>
    /// 操作結果實體
    /// </summary>
    public class OptResult
    {
        /// <summary>
        /// status and msg carry an operation's outcome as plain strings.
        /// </summary>
        public string status { get; set; }
        public string msg { get; set; }

    }

    public class Bankinfo
    {
        public string bank_name { get; set; }
        public string bank_user { get; set; }
        public string bank_number { get; set; }

    }


    /// <summary>
    /// 验证码
    /// </summary>
    public class ValidateCode
    {
        /// <summary>
        /// Digit count; the image width grows with it at 13 pixels per digit.
        /// </summary>
        private int numberLength = 5;
        private string displayNumber;

        /// <summary>
        /// 随机产生的颜色值
        /// </summary>
        private Color getRandomColor()
        {
            Random random = new Random();
            // Each call builds a new clock-seeded Random, and the 20 ms pause spaces out the seeds
            // of successive calls.
            System.Threading.Thread.Sleep(20);
            int colorIndex = random.Next(0, 8);
            switch (colorIndex)
            {
                case 0: return Color.Black;
                case 1: return Color.Red;
                case 2: return Color.Green;
                case 3: return Color.Blue;
                case 4: return Color.Pink;
                case 5: return Color.BlueViolet;
                case 6: return Color.Salmon;
                case 7: return Color.Orange;
                default: return Color.Red;

            }
        }

        /// <summary>
        /// 产生验证码的随机数值
        /// </summary>
        private string getRandomNumber(int length)
        {
            string returnValue = string.Empty;
            using (System.Security.Cryptography.RandomNumberGenerator generator = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < length; i++)
                {
                    do
                    {
                        // Bytes 250 to 255 are drawn again, so the values 0 to 249 give each digit
                        // exactly 25 chances and the digits stay uniform; for example, byte 137
                        // yields 7.
                        generator.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    returnValue += (buffer[0] % 10).ToString();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 输出图像  
        /// </summary>
        public void Response(Controller controller)
        {
            displayNumber = getRandomNumber(numberLength);
            // With 5 digits the bitmap is 65 by 20 pixels, and the border is drawn at width-1 and
            // 19 so it stays inside the bitmap.
            int width = displayNumber.Length * 13;
            System.Drawing.Bitmap image = new Bitmap(width , 20);
            Graphics graphics = System.Drawing.Graphics.FromImage(image);
            graphics.Clear(Color.White);
            using (Pen pen = new Pen(Color.LightGray, 1)) graphics.DrawRectangle(pen, 0, 0, width - 1, 19);
            Font font = new System.Drawing.Font("Arial", 10);
            Random random = new Random();
            for (int i = 0; i < displayNumber.Length; i++)
            {
                string digit = displayNumber.Substring(i, 1);
                Brush brush = new System.Drawing.SolidBrush(getRandomColor());
                // x is i*13+1 plus 0 to 2 pixels of jitter and y is 1 to 3 pixels, so digit index
                // 2 lands between x 27 and 29.
                Point position = new Point(i * 13 + 1 + random.Next(3), 1 + random.Next(3));
                graphics.DrawString(digit, font, brush, position);
                brush.Dispose();
            }
            font.Dispose();
            MemoryStream stream = new MemoryStream();
            image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            // Clearing first drops any buffered output, so only the PNG bytes are sent.
            controller.Response.Clear();
            controller.Response.ContentType = "image/png";
            controller.Response.BinaryWrite(stream.ToArray());
            // The session keeps the digits just drawn, so the expected answer stays on the server
            // for a later request.
            controller.Session["graphicsValidator"] = displayNumber;
            graphics.Dispose();
            image.Dispose();
            stream.Dispose();
        }
    }
}
