/*
 * Stamps a watermark on a copy of the image held by ExtendBase. The watermark is text in the
 * configured font and colour, or another image file, placed so its bottom-right corner meets the
 * image's, shifted by WatermarkOffset. Set the font and colour properties before calling Draw.
 * With AutoSave on, Draw overwrites _path as JPEG and disposes OriginalImage.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Phosphor.Global4.GraphicsExtend
{
    public class WaterMark : ExtendBase
    {
        public Point CustomPosition = new Point();
        public WaterMarkPosition WaterMarkPosition = WaterMarkPosition.RightBottom;
        /// <summary>
        /// Added to the bottom-right placement; negative values move the mark up and left.
        /// </summary>
        public Point WatermarkOffset = new Point();
        /// <summary>
        /// Nothing in this class changes this value, so text is drawn fully opaque.
        /// </summary>
        private int _alpha = 255;
        public bool AutoSave = true;
        private string _fontFamily = "宋体";
        private float _fontSize = 12f;
        /// <summary>
        /// Six hex digits of RGB; Draw puts the alpha's hex digits in front of them.
        /// </summary>
        private string _textColor = "000000";

        #region 属性

        public int Alpha { get { return _alpha; } }

        public string FontFamily
        {
            set { _fontFamily = value; }
        }

        public float FontSize
        {
            set { _fontSize = value; }
        }

        public string TextColorHex
        {
            set { _textColor = value; }
        }

        #endregion

        #region 构造函数

        public WaterMark(string ImagePath) : base(ImagePath) { }

        #endregion

        #region 重载

        /// <summary>
        /// Uses the default position.
        /// </summary>
        public Image Draw(string text, WatermarkMode mode)
        {
            return Draw(text, mode, WaterMarkPosition.RightBottom);
        }

        public Image Draw(string text, WatermarkMode mode, WaterMarkPosition position)
        {
            // Drawing happens on a copy, so OriginalImage stays unchanged until the save.
            Image image = new Bitmap(OriginalImage);
            Graphics graphics = Graphics.FromImage(image);
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.High;
            switch (mode)
            {
                case WatermarkMode.text:
                    var font = new Font(this._fontFamily, this._fontSize);
                    // Hex alpha and colour are joined and parsed as one ARGB value: alpha 255 with
                    // "000000" gives "ff000000", which is opaque black.
                    Brush brush = new SolidBrush(Color.FromArgb(Convert.ToInt32(Convert.ToString(_alpha, 16) + _textColor, 16)));
                    var sizeF = graphics.MeasureString(text, font);
                    // Each pass lowers _fontSize by one and re-measures, until the text fits
                    // within _width.
                    while (sizeF.Width > _width)
                    {
                        // The smaller size stays in _fontSize, so later calls on this instance
                        // start from it.
                        _fontSize--;
                        font.Dispose();
                        font = new Font(_fontFamily, _fontSize);
                        sizeF = graphics.MeasureString(text, font);
                    }
                    // The text's bottom-right corner meets the image's, moved by WatermarkOffset. For
                    // example, 120x20 text on an 800x600 image is drawn at (680, 580) with no offset.
                    graphics.DrawString(text, font, brush, Width - sizeF.Width + WatermarkOffset.X, Height - sizeF.Height + WatermarkOffset.Y, StringFormat.GenericDefault);
                    font.Dispose();
                    brush.Dispose();
                    break;
                case WatermarkMode.image:
                    // In image mode the text argument is the path of the mark image.
                    var markImage = Image.FromFile(text);
                    // The mark image is drawn at its own pixel size, with no scaling.
                    graphics.DrawImage(markImage, new Rectangle(Width - markImage.Width + WatermarkOffset.X, Height - markImage.Height + WatermarkOffset.Y,
                        markImage.Width, markImage.Height), 0, 0, markImage.Width, markImage.Height, GraphicsUnit.Pixel);
                    markImage.Dispose();
                    break;
            }
            graphics.Dispose();
            if (AutoSave)
            {
                // After this, OriginalImage is disposed, so with AutoSave on each instance
                // supports a single Draw.
                OriginalImage.Dispose();
                // The output is JPEG whatever extension _path has.
                image.Save(_path, ImageFormat.Jpeg);
            }
            return image;
        }
        #endregion
    }

    /// <summary>
    /// 水印模式
    /// </summary>
    public enum WatermarkMode
    {
        /// <summary>
        /// The text argument is the string to draw.
        /// </summary>
        text,
        /// <summary>
        /// The text argument is a path to the mark image file.
        /// </summary>
        image
    }

    /// <summary>
    /// 水印位置
    /// </summary>
    public enum WaterMarkPosition
    {
        RightBottom
    }
}
