/*
 * Scales images in memory with GDI+ and, for the path-based overloads, writes the result through
 * the inherited FileSave. The path overloads load the file and pass the image to the mode-aware
 * overload. That overload turns the target box into one scale factor, so the aspect ratio is kept,
 * and then calls the raw resize overload, which draws into a new bitmap. The raw resize disposes
 * the image it is given, so a caller's source image cannot be used after any Image-based call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
//
// @des:图片缩放，可设置按宽度、高度、最大比例、最小比例缩放，支持保存到指定目录
//
namespace Phosphor.Global4.GraphicsExtend {
    /// <summary>
    /// 图片缩放
    /// </summary>
    public class Zoom : ExtendBase {
        public Zoom(string SourceImagePath) : base(SourceImagePath) {
            
        }

        /// <summary>
        /// 指定路径的图片进行缩放，并保存到指定的文件夹中
        /// </summary>
        /// <param name="FilePath">图片的物理地址</param>
        /// <param name="Width">要缩放到的宽度</param>
        /// <param name="Height">要缩放到的高度</param>
        /// <param name="Mode">缩放模式</param>
        /// <param name="SavePath">保存路径，可为null/Empty</param>
        public static void ExeCute(string FilePath,int Width,int Height,ZoomMode Mode,string SavePath) {
            // Image.FromFile opens the source, and the resize step disposes it before FileSave
            // receives the new bitmap, the original path and the optional target folder.
            FileSave(ExeCute(Image.FromFile(FilePath), Width, Height, Mode),FilePath,SavePath);
        }
        /// <summary>
        /// 指定路径的图片进行缩放，保存到与原图相同的文件夹中
        /// </summary>
        public static void ExeCute(string FilePath, int Width, int Height, ZoomMode Mode) {
            ExeCute(FilePath, Width, Height, Mode, null);
        }
        /// <summary>
        /// 宽高相同时的图片缩放，Value
        /// </summary>
        public static void ExeCute(string FilePath, int Value, ZoomMode Mode, string SavePath) {
            // Value is used for both sides, so MaxScaleFactor and MinScaleFactor fit against a
            // square box.
            ExeCute(FilePath, Value, Value, Mode, SavePath);
        }
        public static void ExeCute(string FilePath, int Value, ZoomMode Mode) {
            ExeCute(FilePath, Value, Mode, null);
        }

        /// <summary>
        /// 缩放图片
        /// </summary>
        /// <param name="im">要缩放的图片对象</param>
        /// <param name="Width">宽度</param>
        /// <param name="Height">高度</param>
        /// <param name="Mode">缩放模式</param>
        public static Image ExeCute(Image im,int Width,int Height,ZoomMode Mode) {
            Size size = im.Size;
            // Both ratios are target size over source size: a value above 1 enlarges and below 1
            // shrinks. Example: a 400x200 image with a 100x100 box gives WidthRate 0.25 and
            // HeightRate 0.5.
            double WidthRate = Convert.ToDouble(Width) / size.Width;
            double HeightRate = Convert.ToDouble(Height) / size.Height;
            double rate = WidthRate;
            // For the 400x200 into 100x100 example: MaxScaleFactor takes 0.5 and gives 200x100,
            // covering the box. MinScaleFactor takes 0.25 and gives 100x50, fitting inside it.
            // Width gives 100x50 and Height gives 200x100. A mode outside these four keeps
            // WidthRate.
            switch (Mode) {
                case ZoomMode.MaxScaleFactor://最大比例
                    rate = WidthRate > HeightRate ? WidthRate : HeightRate;
                    break;
                case ZoomMode.MinScaleFactor://最小比例
                    rate = WidthRate < HeightRate ? WidthRate : HeightRate;
                    break;
                case ZoomMode.Width://根据宽度缩放
                    rate = WidthRate;
                    break;
                case ZoomMode.Height://根据高度缩放
                    rate = HeightRate;
                    break;
            }
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour, so a side can differ by one pixel from the exact product.
            Width = Convert.ToInt32(size.Width * rate);
            Height = Convert.ToInt32(size.Height * rate);
            return ExeCute(im, Width, Height);
        }
        /// <summary>
        /// 根据新宽高实例化一个图片
        /// </summary>
        public static Image ExeCute(Image im, int Width, int Height) {
            // A side that rounds to 0 or below makes the Bitmap constructor throw, for example a
            // tiny rate applied to a narrow image.
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bitmap);
            g.InterpolationMode = InterpolationMode.HighQualityBicubic; //设置高质量插值法
            g.SmoothingMode = SmoothingMode.HighQuality; //设置高质量,低速度呈现平滑程度
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality; //设置合成图像的质量
            g.DrawImage(im, new Rectangle(0, 0, Width, Height));
            g.Dispose();
            // The source image is disposed here, so callers hand over ownership of it and receive
            // ownership of the returned bitmap.
            im.Dispose();
            return bitmap;
        }
    }

    /// <summary>
    /// 缩放模式
    /// </summary>
    public enum ZoomMode {
        MaxScaleFactor, //最大比例
        MinScaleFactor, //最小比例
        Width,          //根据宽度
        Height          //根据高度
    }
}
