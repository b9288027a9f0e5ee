/*
 * Applies pixel effects to an image loaded through ExtendBase, and each method returns the same
 * instance so calls can be chained. Most effects read _original and write the separate _target
 * bitmap that Target exposes. Illumination, OilPainting, BuildingBlock and Alpha instead draw
 * their result back onto OriginalImage. Because _original and OriginalImage are one object, those
 * four change the source that every later call reads. Effects that write _target overwrite each
 * other where they write, and any pixel they skip keeps what the bitmap held before.
 */
using System;
using System.Drawing;

namespace Phosphor.Global4.GraphicsExtend {
    /// <summary>
    /// 图片特效类
    /// </summary>
    public class Effect : ExtendBase {
        /// <summary>
        /// Output buffer, created once at construction with the source's width and height and never
        /// reassigned, so successive effects write into the same bitmap.
        /// </summary>
        private Bitmap _target = null;
        /// <summary>
        /// The same object as OriginalImage, cast so GetPixel and SetPixel can be used; the cast
        /// throws if the loaded image is not a Bitmap.
        /// </summary>
        private Bitmap _original = null;
        public Bitmap Target { get { return _target; } }

        //构造函数
        public Effect(string SourceImagePath)
            : base(SourceImagePath) {
            _target = new Bitmap(_width, _height);
            _original = (Bitmap)OriginalImage;
        }

        /// <summary>
        /// 将原始图片转换为照像底片
        /// </summary>
        /// <returns></returns>
        public Effect PhotoGraphicPlate() {
            Color pixel;
            // Every pixel is inverted. For example, (200,10,50) becomes (55,245,205).
            for (int x = 0; x < _width; x++) {
                for (int y = 0; y < _height; y++) {
                    //取得此点的像素
                    pixel = _original.GetPixel(x, y);
                    //原点的颜色经转换后得到底片效果
                    int nr = 255 - pixel.R;
                    int ng = 255 - pixel.G;
                    int nb = 255 - pixel.B;
                    // FromArgb with three components sets alpha to 255, so any transparency in the
                    // source is lost in the negative.
                    _target.SetPixel(x, y, Color.FromArgb(nr, ng, nb));
                }
            }
            return this;
        }

        /// <summary>
        /// 浮雕
        /// </summary>
        /// <returns></returns>
        public Effect Relievo() {
            Color MyColor, MyColorNext;
            // Each pixel is compared with its diagonal neighbour down and to the right, so both
            // loops stop one short and the last column and row of _target are never written.
            for (int x = 0; x < Width - 1; x++) {
                for (int y = 0; y < Height - 1; y++) {
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    MyColor = _original.GetPixel(x, y);
                    MyColorNext = _original.GetPixel(x + 1, y + 1);
                    // Adding 128 turns equal neighbours into mid grey: 100 against 100 gives 128,
                    // and 100 against 60 gives 168. After Math.Abs the largest result is
                    // 255-0+128=383, which the checks below clamp to 255.
                    r = Math.Abs(MyColor.R - MyColorNext.R + 128);
                    g = Math.Abs(MyColor.G - MyColorNext.G + 128);
                    b = Math.Abs(MyColor.B - MyColorNext.B + 128);
                    if (r > 255) r = 255;
                    if (r < 0) r = 0;
                    if (g > 255) g = 255;
                    if (g < 0) g = 0;
                    if (b > 255) b = 255;
                    if (b < 0) b = 0;
                    _target.SetPixel(x, y, Color.FromArgb(r, g, b));
                }
            }
            return this;
        }

        /// <summary>
        /// 黑白效果
        /// </summary>
        public Effect BlackWhite() {
            Color MyColor;
            for (int x = 0; x < Width; x++) {
                for (int y = 0; y < Height; y++) {
                    MyColor = _original.GetPixel(x, y);
                    int r, g, b, iResult = 0;
                    r = MyColor.R;
                    g = MyColor.G;
                    b = MyColor.B;
                    // The switch value is the constant 2, so case 2 runs. It is a weighted grey in
                    // which each product is truncated on its own: (100,200,50) gives 70+40+5=115,
                    // and pure white gives 178+51+25=254, so the result stays within a byte.
                    switch (2) {
                        case 0:
                            iResult = (r + g + b) / 3;
                            break;
                        case 1:
                            iResult = r > g ? r : g;
                            iResult = iResult > b ? iResult : b;
                            break;
                        case 2:
                            iResult = (int)(0.7 * r) + (int)(0.2 * g) + (int)(0.1 * b);
                            break;
                    }
                    _target.SetPixel(x, y, Color.FromArgb(iResult, iResult, iResult));
                }
            }
            return this;
        }

        /// <summary>
        /// 柔化效果 
        /// 说明：当前位置的颜色取像素矩阵中9个点颜色的平均值。
        /// 模板：1 2 1
        /// 2 4 2
        /// 1 2 1
        /// </summary>
        public Effect Soften() {
            //颜色
            Color mycolor;
            //模板数据
            int[] intFT = new int[9] { 1, 2, 1,
                                       2, 4, 2,
                                       1, 2, 1};
            // The edges are skipped because the 3x3 window needs neighbours, so the outermost rows
            // and columns stay unwritten.
            for (int x = 1; x < Width - 1; x++) {
                for (int y = 1; y < Height - 1; y++) {
                    //R、G、B
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    //模板下标
                    int Index = 0;
                    // col steps through y offsets in the outer loop and row through x offsets, so
                    // Index reads the kernel row by row; the kernel is symmetric, so this pairing
                    // does not change the sum.
                    for (int col = -1; col <= 1; col++)
                        for (int row = -1; row <= 1; row++) {
                            mycolor = _original.GetPixel(x + row, y + col);
                            r += mycolor.R * intFT[Index];
                            g += mycolor.G * intFT[Index];
                            b += mycolor.B * intFT[Index];
                            Index++;
                        }
                    //除以模板数值之和
                    r /= 16;
                    g /= 16;
                    b /= 16;
                    //处理颜色值溢出
                    r = r > 255 ? 255 : r;
                    r = r < 0 ? 0 : r;
                    g = g > 255 ? 255 : g;
                    g = g < 0 ? 0 : g;
                    b = b > 255 ? 255 : b;
                    b = b < 0 ? 0 : b;
                    _target.SetPixel(x, y, Color.FromArgb(r, g, b));
                }
            }
            return this;
        }

        /// <summary>
        /// 锐化效果
        /// 说明：运用拉普拉斯算子做图像的锐化处理。
        /// 模板：-1 -1 -1
        /// -1  9 -1
        /// -1 -1 -1
        /// </summary>
        /// <returns></returns>
        public Effect Sharpen() {
            //颜色
            Color mycolor;
            //拉斯普拉斯模板
            int[] intFT = new int[9] { -1,-1,-1,
                                       -1, 9,-1,
                                       -1,-1,-1};
            // The kernel sums to 1, so flat areas keep their value and no division is needed. Same
            // edge skip as Soften.
            for (int x = 1; x < Width - 1; x++) {
                for (int y = 1; y < Height - 1; y++) {
                    //颜色
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    int Index = 0;
                    for (int col = -1; col <= 1; col++)
                        for (int row = -1; row <= 1; row++) {
                            mycolor = _original.GetPixel(x + row, y + col);
                            r += mycolor.R * intFT[Index];
                            g += mycolor.G * intFT[Index];
                            b += mycolor.B * intFT[Index];
                            Index++;
                        }
                    //处理颜色值溢出
                    r = r > 255 ? 255 : r;
                    r = r < 0 ? 0 : r;
                    g = g > 255 ? 255 : g;
                    g = g < 0 ? 0 : g;
                    b = b > 255 ? 255 : b;
                    b = b < 0 ? 0 : b;
                    _target.SetPixel(x, y, Color.FromArgb(r, g, b));
                }
            }
            return this;
        }

        /// <summary>
        /// 星云效果
        /// </summary>
        /// <returns></returns>
        public Effect Nebulization() {
            Color mycolor;
            Random myrandom = new Random();
            // Starting at 1 and stopping before the last index leaves the outer border of _target
            // unwritten.
            for (int x = 1; x < Width - 1; x++) {
                for (int y = 1; y < Height - 1; y++) {
                    int k = myrandom.Next(123456);
                    // Both coordinates use the same offset k%19, from 0 to 18, so each pixel
                    // copies a spot diagonally below and to the right of it. For k=1000 the offset
                    // is 12, so pixel (10,10) copies (22,22). Positions past the edge are clamped
                    // to the last column or row.
                    int tx = x + k % 19;
                    int ty = y + k % 19;
                    if (tx >= Width) tx = Width - 1;
                    if (ty >= Height) ty = Height - 1;
                    mycolor = _original.GetPixel(tx, ty);
                    _target.SetPixel(x, y, mycolor);
                }
            }
            return this;
        }

        /// <summary>
        /// 光照效果
        /// </summary>
        /// <returns></returns>
        public Effect Illumination() {
            //创建Graphic对象
            Graphics MyGraphic = Graphics.FromImage(OriginalImage);
            //Bitmap对象
            Bitmap bitmap = new Bitmap(_original, _original.Width, _original.Height);
            // bitmap is a copy of the original at its own size, and target is a clone of that
            // copy. The loop brightens target, and target is what gets drawn back onto
            // OriginalImage.
            Bitmap target = bitmap.Clone(new RectangleF(0, 0, _width, _height), System.Drawing.Imaging.PixelFormat.Undefined);
            //计算
            int mMidW = this.Width / 2;
            int mMidH = this.Height / 2;
            Point mLight = new Point(_width / 2, _height / 2);
            // The light sits at the centre and reaches half the shorter side. For a 400 by 300
            // image that is radius 150 around (200,150).
            int mMax = Math.Min(_width / 2, _height / 2);
            //遍历
            for (int x = _width - 1; x >= 1; x--) {
                for (int y = _height - 1; y >= 1; y--) {
                    float mDis = (float)Math.Sqrt(Math.Pow(x - mLight.X, 2) + Math.Pow(y - mLight.Y, 2));
                    if (mDis < mMax) {
                        Color pixel = target.GetPixel(x, y);
                        // The added brightness falls linearly from 220 at the centre to 0 at the
                        // radius. At distance 75 out of 150 it is 110, so a channel of 200 becomes
                        // 310 and is clamped to 255.
                        float k = 220 * (1 - mDis / mMax);
                        int r, g, b;
                        //r
                        r = pixel.R + (int)k;
                        r = Math.Max(0, Math.Min(r, 255));
                        //g
                        g = pixel.G + (int)k;
                        g = Math.Max(0, Math.Min(g, 255));
                        //b
                        b = pixel.B + (int)k;
                        b = Math.Max(0, Math.Min(b, 255));

                        Color newPixel = Color.FromArgb(255, r, g, b);
                        target.SetPixel(x, y, newPixel);
                    }
                }
                // This draw is inside the column loop, so OriginalImage is repainted with the
                // whole target once per column. The last pass, after column 1, carries every
                // change.
                MyGraphic.DrawImage(target, new Rectangle(0, 0, _width, _height));
            }
            MyGraphic.Dispose();
            target.Dispose();
            bitmap.Dispose();
            return this;
        }

        /// <summary>
        /// 百叶窗
        /// </summary>
        /// <param name="direction">方向</param>
        /// <returns></returns>
        public Effect Shutters(ShuttersDirection direction) {
            Graphics g = Graphics.FromImage(_target);
            // _target starts grey, and whatever the strips do not cover stays grey.
            g.Clear(Color.Gray);
            g.Dispose();
            int lW = 0, lH = 0;
            Point[] p = new Point[1];
            switch (direction) {
                case ShuttersDirection.Horizontal:
                    // Twenty contiguous horizontal strips of Height/20 rows are copied in full, so
                    // only the Height%20 rows at the bottom stay grey. A height of 205 gives lH of
                    // 10 and leaves rows 200 to 204 grey; a height under 20 makes lH zero and
                    // nothing is copied.
                    lH = _original.Height / 20;
                    lW = _original.Width;
                    p = new Point[20];
                    for (int i = 0; i < 20; i++) {
                        p[i].X = 0;
                        p[i].Y = i * lH;
                    }
                    for (int i = 0; i < lH; i++) {
                        for (int j = 0; j < 20; j++) {
                            for (int k = 0; k < lW; k++) {
                                _target.SetPixel(p[j].X + k, p[j].Y + i, _original.GetPixel(p[j].X + k, p[j].Y + i));
                            }
                        }
                    }
                    break;
                case ShuttersDirection.Vertical:
                    // The same scheme with thirty vertical strips of Width/30 columns. A width of
                    // 100 gives lW of 3 and leaves columns 90 to 99 grey.
                    lW = _original.Width / 30;
                    lH = _original.Height;
                    p = new Point[30];
                    for (int i = 0; i < 30; i++) {
                        p[i].Y = 0;
                        p[i].X = i * lW;
                    }
                    for (int i = 0; i < lW; i++) {
                        for (int j = 0; j < 30; j++) {
                            for (int k = 0; k < lH; k++) {
                                _target.SetPixel(p[j].X + i, p[j].Y + k, _original.GetPixel(p[j].X + i, p[j].Y + k));
                            }
                        }
                    }
                    break;
            }
            return this;
        }
        public enum ShuttersDirection {
            /// <summary>
            /// 竖
            /// </summary>
            Vertical,
            /// <summary>
            /// 横
            /// </summary>
            Horizontal
        }

        /// <summary>
        /// 马赛克效果
        /// </summary>
        /// <returns></returns>
        public Effect Mosaic() {
            //切片长度
            int mW = _original.Width / 50;
            // The image is split into a 50 by 50 grid of tiles, each Width/50 by Height/50 pixels.
            // An image under 50 pixels wide or high gives zero-sized tiles.
            int mH = _original.Height / 50;
            Graphics graphic = Graphics.FromImage(_target);
            graphic.Clear(Color.Gray);
            graphic.Dispose();
            //计算Point[]
            Point[] p = new Point[2500];
            for (int i = 0; i < 50; i++) {
                for (int j = 0; j < 50; j++) {
                    // Tile origins are stored at index i*50+j, where i counts columns and j counts
                    // rows; for example, tile 51 starts at (mW, mH).
                    p[i * 50 + j].X = i * mW;
                    p[i * 50 + j].Y = j * mH;
                }
            }
            // This first pass copies 10000 tiles picked at random from the 2500, so a tile can be
            // copied more than once.
            for (int i = 0; i < 10000; i++) {
                Random rnd = new Random();
                int k = rnd.Next(2500);
                for (int x = 0; x < mW; x++) {
                    for (int y = 0; y < mH; y++) {
                        _target.SetPixel(p[k].X + x, p[k].Y + y, _original.GetPixel(p[k].X + x, p[k].Y + y));
                    }
                }
            }
            // This pass copies every tile, so afterwards the grid area matches the original
            // whatever the first pass picked. Only the Width%50 columns on the right and the
            // Height%50 rows at the bottom stay grey.
            for (int i = 0; i < 2500; i++) {
                for (int x = 0; x < mW; x++) {
                    for (int y = 0; y < mH; y++) {
                        _target.SetPixel(p[i].X + x, p[i].Y + y, _original.GetPixel(p[i].X + x, p[i].Y + y));
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// 油画效果
        /// </summary>
        /// <returns></returns>
        public Effect OilPainting() {
            Graphics graphic = Graphics.FromImage(_original);
            RectangleF rect = new RectangleF(0, 0, _width, _height);
            Bitmap bitmap = _original.Clone(rect, System.Drawing.Imaging.PixelFormat.Undefined);

            Random rnd = new Random();
            int offset = 2;
            // c is at most 1, so starting at _width-offset keeps x+c no higher than _width-1. The
            // loops stop above 1, so columns and rows 0 and 1 and the last column and row are left
            // unchanged.
            for (int x= _width - offset; x > 1; x--) {
                for (int y= _height - offset; y > 1; y--) {
                    // c is 0 or 1, so each pixel either stays or takes the colour of its neighbour
                    // down and to the right. The loops move downward and write into the same
                    // bitmap they read, so a copied colour can be carried on to the next pixel.
                    int c = rnd.Next(100000) % offset;
                    Color pixel = bitmap.GetPixel(x + c, y + c);
                    bitmap.SetPixel(x, y, pixel);
                }
            }
            // The result replaces OriginalImage, which is cleared to white and has the altered
            // copy drawn over it; _target is not touched.
            graphic.Clear(Color.White);
            graphic.DrawImage(bitmap, new Rectangle(0, 0, _width, _height));
            graphic.Dispose();
            bitmap.Dispose();
            return this;
        }

        /// <summary>
        /// 扭曲效果
        /// </summary>
        /// <returns></returns>
        public Effect Tortuosity() {
            return this;
        }

        /// <summary>
        /// 积木效果
        /// </summary>
        /// <returns></returns>
        public Effect BuildingBlock() {
            Graphics g = Graphics.FromImage(_original);
            RectangleF rect = new RectangleF(0, 0, _width, _height);
            Bitmap bitmap = _original.Clone(rect, System.Drawing.Imaging.PixelFormat.Undefined);
            Color pixel;
            int x, y, r, c;
            // Stopping one short leaves the last column and row of the copy in their original
            // colours.
            for (x = 0; x < _width - 1; x++) {
                for (y = 0; y < _height - 1; y++) {
                    //获取图像中各点像素
                    pixel = bitmap.GetPixel(x, y);
                    //求当前像素的灰色值
                    r = (pixel.R + pixel.G + pixel.B) / 3;
                    //设定阈值为128，大于128为白色，小于为黑色
                    c = 0;
                    // The threshold uses the plain average. (200,100,90) averages 130 and becomes
                    // white; (120,130,110) averages 120 and becomes black.
                    if (r >= 128) c = 255;
                    else c = 0;
                    pixel = Color.FromArgb(255, c, c, c);
                    bitmap.SetPixel(x, y, pixel);
                }
            }
            //用矩形填充背景
            g.Clear(Color.WhiteSmoke);
            // Clearing to WhiteSmoke and then drawing the copy writes the black-and-white image
            // into OriginalImage.
            g.DrawImage(bitmap, new Rectangle(0, 0, _width, _height));
            return this;
        }

        /// <summary>
        /// 透明度效果
        /// </summary>
        public Effect Alpha(float value) {
            Graphics g = Graphics.FromImage(_original);
            RectangleF rect = new RectangleF(0, 0, _width, _height);
            Bitmap bitmap = _original.Clone(rect, System.Drawing.Imaging.PixelFormat.Undefined);
            // Clearing to transparent after the copy keeps the old pixels from showing through the
            // faded copy.
            g.Clear(Color.Transparent);

            // Only the fourth diagonal entry differs from the identity, so colour channels pass
            // through unchanged and each alpha is multiplied by value. With 0.5 an opaque pixel
            // ends at about half opacity; with 1 the image stays as it was.
            float[][] matVals ={
             new float[] {1, 0, 0, 0, 0},
             new float[] {0, 1, 0, 0, 0},
             new float[] {0, 0, 1, 0, 0},
             new float[] {0, 0, 0, value, 0},
             new float[] {0, 0, 0, 0, 1}
            };
            System.Drawing.Imaging.ColorMatrix ptsArry = new System.Drawing.Imaging.ColorMatrix(matVals);
            System.Drawing.Imaging.ImageAttributes imgAtt = new System.Drawing.Imaging.ImageAttributes();
            imgAtt.SetColorMatrix(ptsArry, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);
            // The faded copy is drawn over the cleared OriginalImage at full size, so the result
            // lands in the source rather than in _target.
            g.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imgAtt);
            g.Dispose();
            return this;
        }
    }
}
