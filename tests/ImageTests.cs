/*
 * Builds small pictures in temp folders and checks the GraphicsExtend tools on them: cutting,
 * zooming, zoom-and-cut, colour reading, file-type checks, pixel effects, watermarks, stroked text
 * and EXIF reading. Picture draws a 100x100 image, red on the left half and green on the right, so
 * the expected colour of a pixel follows from its x. Same compares ARGB values, because Color
 * equality also compares names.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Phosphor.Global4.GraphicsExtend;
using Xunit;

public class ImageTests
{
    private static readonly Color red = Color.FromArgb(200, 10, 50);
    private static readonly Color green = Color.FromArgb(10, 200, 100);

    // A 100x100 picture: red on the left half, green on the right.
    private static string Picture(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "img-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, name);
        using (Bitmap bitmap = new Bitmap(100, 100))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(red);
                g.FillRectangle(new SolidBrush(green), 50, 0, 50, 100);
            }
            // The extension picks the format, and any other name is saved as PNG.
            bitmap.Save(path, name.EndsWith(".bmp") ? ImageFormat.Bmp : name.EndsWith(".gif") ? ImageFormat.Gif : ImageFormat.Png);
        }
        return path;
    }

    private static void Same(Color expected, Color actual)
    {
        Assert.Equal(expected.ToArgb(), actual.ToArgb());
    }

    [Fact]
    public void Cut_Zoom_and_ExtendBase_work_on_files()
    {
        string path = Picture("pic.png");
        string dir = Path.GetDirectoryName(path);
        // The area from x 40, 20 wide, spans the red/green edge at 50. Scaled to 40 wide, the edge
        // lands near 20, so x 5 is red and x 35 is green. The .bmp name gives BMP.
        Cut.ExeCute(path, 40, 0, 20, 10, 40, 20, Path.Combine(dir, "cut.bmp"));
        using (Bitmap cut = new Bitmap(Path.Combine(dir, "cut.bmp")))
        {
            Assert.Equal(ImageFormat.Bmp.Guid, cut.RawFormat.Guid);
            Assert.Equal(new Size(40, 20), cut.Size);
            Same(red, cut.GetPixel(5, 10));
            Same(green, cut.GetPixel(35, 10));
        }
        Assert.Equal(new Size(50, 25), Cut.ExeCute(Image.FromFile(path), 0, 0, 10, 10, 50, 25).Size);

        // Source 100x100 into an 80x40 box: the larger factor 0.8 gives 80x80, the smaller 0.4
        // gives 40x40, and Width and Height each follow one side.
        Assert.Equal(new Size(80, 80), Zoom.ExeCute(Image.FromFile(path), 80, 40, ZoomMode.MaxScaleFactor).Size);
        Assert.Equal(new Size(40, 40), Zoom.ExeCute(Image.FromFile(path), 80, 40, ZoomMode.MinScaleFactor).Size);
        Assert.Equal(new Size(80, 80), Zoom.ExeCute(Image.FromFile(path), 80, 40, ZoomMode.Width).Size);
        Assert.Equal(new Size(40, 40), Zoom.ExeCute(Image.FromFile(path), 80, 40, ZoomMode.Height).Size);
        // Writes beside the source with l added to the name, as picl.png is read next.
        Zoom.ExeCute(path, 30, ZoomMode.Width);
        Assert.Equal(new Size(30, 30), ExtendBase.GetSize(Path.Combine(dir, "picl.png")));
        Assert.Equal(ImageFormat.Png.Guid, Image.FromFile(Path.Combine(dir, "picl.png")).RawFormat.Guid);

        // The output takes the last size given, 10x10, and the .jpg name makes it JPEG.
        string zoomcut = ExtendBase.ZoomCut(path, 200, 200, 100, 0, 100, 100, 10, 10, Path.Combine(dir, "zc.jpg"));
        Assert.Equal(new Size(10, 10), ExtendBase.GetWidthHeight(zoomcut));
        Assert.Equal(ImageFormat.Jpeg.Guid, Image.FromFile(zoomcut).RawFormat.Guid);
        // Unscaled, the 20-wide area from x 40 straddles the edge, so the crop's left is red and
        // its right green.
        using (Bitmap crop = new Bitmap(ExtendBase.ZoomCut(path, 0, 0, 40, 0, 20, 20, 20, 20, Path.Combine(dir, "crop.png"))))
        {
            Assert.Equal(new Size(20, 20), crop.Size);
            Same(red, crop.GetPixel(5, 10));
            Same(green, crop.GetPixel(15, 10));
        }
        // 0xC80A32 is red's 200, 10, 50 packed as RGB.
        Assert.Equal(0xC80A32, ExtendBase.GetColorValue(path, 10, 10));
        Assert.Equal(".png", ExtendBase.AllowFileType(path));
        // A .gif name is refused while .png is allowed.
        Assert.Throws<Exception>(() => ExtendBase.AllowFileType("a.gif"));
        string gifpath = Picture("pic.gif");
        Gif gif = new Gif(gifpath);
        Assert.Equal(100, gif.Width);
        Assert.Equal(new FileInfo(gifpath).Length, gif.FileSize);
    }

    private static Effect Effect()
    {
        return new Effect(Picture("pic.png"));
    }

    [Fact]
    public void Effects_change_the_picture_as_named()
    {
        // The source at (10,10) is 200,10,50, and each channel becomes 255 minus itself:
        // 55,245,205.
        Same(Color.FromArgb(55, 245, 205), Effect().PhotoGraphicPlate().Target.GetPixel(10, 10));
        Same(Color.FromArgb(128, 128, 128), Effect().Relievo().Target.GetPixel(10, 10));
        Same(Color.FromArgb(147, 147, 147), Effect().BlackWhite().Target.GetPixel(10, 10));
        // Soften and Sharpen leave pixels far from the edge as they were, because all their
        // neighbours share one colour.
        Same(red, Effect().Soften().Target.GetPixel(10, 10));
        Same(green, Effect().Sharpen().Target.GetPixel(80, 10));
        Color star = Effect().Nebulization().Target.GetPixel(45, 45);
        // Near the edge either colour is accepted, since the pixel may be taken from either side.
        Assert.True(star.ToArgb() == red.ToArgb() || star.ToArgb() == green.ToArgb());

        // Some effects are read from OriginalImage instead of Target, and the test follows that.
        Bitmap light = (Bitmap)Effect().Illumination().OriginalImage;
        Same(Color.FromArgb(255, 225, 255), light.GetPixel(49, 50));
        Same(red, light.GetPixel(2, 2));
        Effect shutters = Effect().Shutters(Phosphor.Global4.GraphicsExtend.Effect.ShuttersDirection.Horizontal);
        Same(green, shutters.Target.GetPixel(90, 90));
        Same(red, ((Bitmap)shutters.OriginalImage).GetPixel(10, 10));
        Same(green, Effect().Shutters(Phosphor.Global4.GraphicsExtend.Effect.ShuttersDirection.Vertical).Target.GetPixel(80, 10));
        Effect mosaic = Effect().Mosaic();
        Same(red, mosaic.Target.GetPixel(10, 90));
        Same(green, mosaic.Target.GetPixel(90, 10));
        Color oil = ((Bitmap)Effect().OilPainting().OriginalImage).GetPixel(20, 20);
        Same(red, oil);
        Bitmap block = (Bitmap)Effect().BuildingBlock().OriginalImage;
        Same(Color.Black, block.GetPixel(10, 10));
        Same(Color.Black, block.GetPixel(80, 10));
        Color faded = ((Bitmap)Effect().Alpha(0.5f).OriginalImage).GetPixel(10, 10);
        // Half of 255 is 127.5, so the range allows either rounding. The red channel must stay the
        // same.
        Assert.InRange(faded.A, 126, 128);
        Assert.Equal(red.R, faded.R);
    }

    private static bool Any(Bitmap bitmap, Rectangle area, Func<Color, bool> test)
    {
        // Scans column by column and stops at the first pixel that passes the test.
        for (int x = area.Left; x < area.Right; x++)
            for (int y = area.Top; y < area.Bottom; y++)
                if (test(bitmap.GetPixel(x, y))) return true;
        return false;
    }

    [Fact]
    public void WaterMark_draws_text_and_images_in_the_bottom_right()
    {
        string path = Picture("pic.png");
        WaterMark mark = new WaterMark(path);
        // With AutoSave off, Draw leaves the file unwritten, as the unchanged FileSize shows.
        mark.AutoSave = false;
        Bitmap text = (Bitmap)mark.Draw("WWWWWWWWWWWWWWWWWWWW", WatermarkMode.text);
        Assert.Equal(new FileInfo(path).Length, mark.FileSize);
        Func<Color, bool> marked = c => c.ToArgb() != red.ToArgb() && c.ToArgb() != green.ToArgb();
        // The text must mark the bottom-right 10x10 corner and leave the top 60 rows untouched.
        Assert.True(Any(text, new Rectangle(90, 90, 10, 10), marked));
        Assert.False(Any(text, new Rectangle(0, 0, 100, 60), marked));

        string stamp = Picture("stamp.png");
        using (Bitmap blue = new Bitmap(10, 10))
        {
            using (Graphics g = Graphics.FromImage(blue)) g.Clear(Color.Blue);
            blue.Save(stamp, ImageFormat.Png);
        }
        // The 10x10 blue stamp in the bottom-right corner covers (95,95).
        Same(Color.Blue, ((Bitmap)mark.Draw(stamp, WatermarkMode.image)).GetPixel(95, 95));
        mark.WatermarkOffset = new Point(-50, -50);
        // An offset of -50,-50 moves the stamp so it covers (45,45).
        Same(Color.Blue, ((Bitmap)mark.Draw(stamp, WatermarkMode.image)).GetPixel(45, 45));
        // With AutoSave left on, Draw writes back to the .png path, which then holds JPEG data.
        new WaterMark(path).Draw(stamp, WatermarkMode.image);
        using (Bitmap saved = new Bitmap(path))
        {
            Assert.Equal(ImageFormat.Jpeg.Guid, saved.RawFormat.Guid);
            // Blue is checked as above 200 rather than exactly, because JPEG compression shifts
            // colours.
            Assert.True(saved.GetPixel(95, 95).B > 200);
        }
    }

    [Fact]
    public void Stroke_Exif_read_their_pictures()
    {
        Bitmap stroke = (Bitmap)Stroke.Draw("Hi");
        // Some pixel of the stroked text must be visible and reddish.
        Assert.True(Any(stroke, new Rectangle(0, 0, stroke.Width, stroke.Height), c => c.A > 0 && c.R > 150 && c.G < 100));
        Exif exif = new Exif(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "exif.jpg"));
        exif.GetExif();
        // EXIF ASCII values keep their ending NUL character.
        Assert.Equal("PhosphorCam\0", exif.EquipMake);
        Assert.Equal("Model 7\0", exif.EquipModel);
        Assert.Equal("0th Row in Right, 0th Column in top", exif.Orientation);
        // The sample file has no shot date, which gives null.
        Assert.Null(exif.ShotDataTime);
    }
}
