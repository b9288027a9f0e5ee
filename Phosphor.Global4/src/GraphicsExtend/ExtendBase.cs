using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Phosphor.Global4.GraphicsExtend {
    /// <summary>
    /// 此类为图片操作的基类
    /// </summary>
    public class ExtendBase {
        //原始图像
        public Image OriginalImage;

        //原始图像属性
        protected int _width;
        protected int _height;
        protected long _filesize;
        protected string _path;

        /// <summary>
        /// The image is disposed straight away, which releases the file lock that Image.FromFile
        /// holds.
        /// </summary>
        public static Size GetSize(string Path) {
            Image image = Image.FromFile(Path);
            Size size = image.Size;
            image.Dispose();
            return size;
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get { return _width; } }
        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get { return _height; } }
        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get { return _filesize; } }

        /// <summary>
        /// 构造基类并且初始化信息
        /// </summary>
        /// <param name="ImagePath">原始图片路径</param>
        public ExtendBase(string ImagePath) {
            //获取路径
            _path = Path.GetFullPath(ImagePath);
            //创建图片
            OriginalImage = Image.FromFile(ImagePath);
            //获取宽和高
            _width = OriginalImage.Width;
            // The image stays open in OriginalImage, so the file stays locked while this object
            // lives. Width, height and size are cached here and are not refreshed if OriginalImage
            // is redrawn.
            _height = OriginalImage.Height;
            //获取大小信息
            _filesize = FileExtend.GetFileSize(ImagePath);
        }

        /// <summary>
        /// 判断文件类型是否正确
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        /// <returns>获取文件后缀名</returns>
        public static string AllowFileType(string FilePath) {
            //获取文件后缀名
            string ExtensionName = Path.GetExtension(FilePath).ToString();
            //检测是否是图片
            if (!Regex.IsMatch(ExtensionName, @"^\.(jpg|png|bmp)$"))
                //抛出异常
                throw new Exception("不支持的文件类型！");
            // The match is case-sensitive, so ".JPG" throws.
            return ExtensionName;
        }
        /// <summary>
        /// 获取图片宽和高
        /// </summary>
        /// <param name="Path">图片地址</param>
        /// <returns>图片尺寸Size</returns>
        public static Size GetWidthHeight(string Path) {
            //读取图片
            using (Image image = Image.FromFile(Path)) {
                //返回图片宽高
                return (new Size { Width = image.Width, Height = image.Height });
            }
        }
        /// <summary>
        /// 检查保存路径并且保存图片文件
        /// </summary>
        /// <param name="img">要保存的图片</param>
        /// <param name="FilePath">原始图片路径（用来检查是否有同名文件）</param>
        /// <param name="SavePath">保存路径</param>
        /// <returns>保存好的路径【文件名】</returns>
        public static string FileSave(Image Img, string FilePath, string SavePath) {
            //获取文件后缀名
            string OldExtensionName = Path.GetExtension(FilePath).ToString();
            //判断保存路径是否为空
            if (string.IsNullOrEmpty(SavePath)) {
                //文件路径为空，在后缀名前面添加"l" （为了防止和原文件相同！）
                SavePath = Regex.Replace(FilePath, OldExtensionName + "$", "l" + OldExtensionName);
            } else {
                //获取文件后缀名
                OldExtensionName = Path.GetExtension(SavePath);
            }
            //设置保存格式及其参数
            ImageFormat format = ImageFormat.Jpeg;
            // With an empty SavePath, "l" is put before the source extension, so "photo.jpg" is
            // saved as "photol.jpg". The switch is case-sensitive, and any other extension is
            // saved as Jpeg.
            switch (OldExtensionName) {
                case ".jpg":
                    format = ImageFormat.Jpeg;
                    break;
                case ".png":
                    format = ImageFormat.Png;
                    break;
                case ".bmp":
                    format = ImageFormat.Bmp;
                    break;
            }
            //保存图片
            try {
                Img.Save(SavePath, format);
            } finally {
                // Img is disposed after saving, even when saving fails, so the caller must not use it afterwards.
                Img.Dispose();
            }
            return SavePath;
        }
        /// <summary>
        /// 图片缩放并截取
        /// </summary>
        /// <param name="FilePath">原始图片路径</param>
        /// <param name="ZoomWidth">缩放宽度 0为不缩放</param>
        /// <param name="ZoomHeight">缩放高度 0为不缩放</param>
        /// <param name="OffsetX">起始点X坐标</param>
        /// <param name="OffsetY">起始点Y坐标</param>
        /// <param name="CutWidth">截取宽度</param>
        /// <param name="CutHeight">截取高度</param>
        /// <param name="Width">截取后生成图片宽度</param>
        /// <param name="Height">截取后生成图片高度</param>
        /// <param name="SavePath">保存路径</param>
        /// <returns></returns>
        public static string ZoomCut(String FilePath, int ZoomWidth, int ZoomHeight, int OffsetX, int OffsetY, int CutWidth, int CutHeight, int Width, int Height, string SavePath) {
            // The crop offsets apply to the zoomed image, not the file's own pixels. Cut.ExeCute
            // disposes the zoomed image, and FileSave disposes the crop.
            Image im = Image.FromFile(FilePath);
            return FileSave(Cut.ExeCute(Zoom.ExeCute(im, ZoomWidth == 0 ? im.Width : ZoomWidth, ZoomHeight == 0 ? im.Height : ZoomHeight), OffsetX, OffsetY, CutWidth, CutHeight, Width, Height), FilePath, SavePath);
        }
        /// <summary>
        /// 获取指定像素RGB参数值
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        /// <param name="PointX">X</param>
        /// <param name="PointY">Y</param>
        /// <returns></returns>
        public static int GetColorValue(string FilePath, int PointX, int PointY) {
            Bitmap MyBitmap = new Bitmap(FilePath);
            Color MyColor = MyBitmap.GetPixel(PointX, PointY);
            MyBitmap.Dispose();
            // Packs the colour as 0xRRGGBB and drops alpha. For example, R=255, G=16, B=0 gives
            // "ff1000", which is 16715776.
            return Convert.ToInt32(MyColor.R.ToString("x2") + MyColor.G.ToString("x2") + MyColor.B.ToString("x2"), 16);
        }
    }
}
