using System.Drawing;

namespace Phosphor.Global4.GraphicsExtend {
    /// <summary>
    /// 图片剪裁类
    /// </summary>
    public class Cut : ExtendBase {
        /// <summary>
        /// 构造对象
        /// </summary>
        /// <param name="SourceImagePath">原始图片路径</param>
        public Cut(string SourceImagePath)
            : base(SourceImagePath) {
        }

        /// <summary>
        /// 执行剪裁
        /// </summary>
        /// <param name="FilePath">原始图片路径</param>
        /// <param name="OffsetX">起始点X坐标</param>
        /// <param name="OffsetY">起始点Y坐标</param>
        /// <param name="CutWidth">截取宽度</param>
        /// <param name="CutHeight">截取高度</param>
        /// <param name="Width">截取后生成图片宽度</param>
        /// <param name="Height">截取后生成图片高度</param>
        /// <param name="SavePath">保存路径</param>
        public static void ExeCute(string FilePath, int OffsetX, int OffsetY, int CutWidth, int CutHeight, int Width, int Height, string SavePath) {
            // When SavePath is empty, the output name comes from FilePath.
            FileSave(ExeCute(Image.FromFile(FilePath), OffsetX, OffsetY, CutWidth, CutHeight, Width, Height), FilePath, SavePath);
        }

        /// <summary>
        /// 执行剪裁
        /// </summary>
        /// <param name="im">图片</param>
        /// <param name="OffsetX">起始点X坐标</param>
        /// <param name="OffsetY">起始点Y坐标</param>
        /// <param name="CutWidth">截取宽度</param>
        /// <param name="CutHeight">截取高度</param>
        /// <param name="Width">截取后生成图片宽度</param>
        /// <param name="Height">截取后生成图片高度</param>
        /// <returns></returns>
        public static Image ExeCute(Image im, int OffsetX, int OffsetY, int CutWidth, int CutHeight, int Width, int Height) {
            //创建新的位图图片
            Bitmap BackgroundImage = new Bitmap(Width, Height);
            //使用Graphics对象将原图画进位图
            Graphics graphic = Graphics.FromImage(BackgroundImage);
            //先向graph中填充一个白色的矩形，为了防止有空白区
            graphic.Clear(Color.White);
            //设置绘图为高质量
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The source rectangle is scaled to fill Width by Height. For example, (10,10,200,100)
            // drawn into 400 by 200 is doubled. Parts of the source rectangle outside the image
            // stay white from the Clear above.
            graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            //绘图
            graphic.DrawImage(im, new Rectangle(0, 0, Width, Height)
                , new Rectangle(OffsetX, OffsetY, CutWidth, CutHeight), GraphicsUnit.Pixel);
            // The input image is disposed here, so callers must not reuse it. The returned bitmap
            // belongs to the caller.
            graphic.Dispose();
            im.Dispose();
            //返回
            return BackgroundImage;
        }
    }
}
