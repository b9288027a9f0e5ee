/*
 * Gif passes its source image path to the ExtendBase constructor and adds no behaviour of its own.
 */
using System.Drawing.Imaging;

namespace Phosphor.Global4.GraphicsExtend
{
    public class Gif : ExtendBase
    {
        public Gif(string SourceImagePath) : base(SourceImagePath) { }
    }
}
