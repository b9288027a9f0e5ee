/*
 * Reads the metadata items of an image loaded through ExtendBase and copies maker, model,
 * orientation and capture time into public string fields. Nothing is read at construction: GetExif
 * must be called first, and any field whose tag is missing stays null.
 */
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

namespace Phosphor.Global4.GraphicsExtend {
    public class Exif : ExtendBase {
        public string EquipMake = null;                   //设备制造商
        public string EquipModel = null;                  //设备型号
        public string Orientation = null;                 //图片方向
        public string ShotDataTime = null;                //拍摄时间
        public PropertyItem[] MetaData = null;            //数据集
        /// <summary>
        /// Indexed by the orientation value minus one, so value 1 maps to the first entry.
        /// </summary>
        private static readonly string[] orientations = {
            "0th Row in top, 0th Column in Left", "0th Row in top, 0th Column in Right",
            "0th Row in bottom, 0th Column in Right", "0th Row in bottom, 0th Column in Left",
            "0th Row in Left, 0th Column in top", "0th Row in Right, 0th Column in top",
            "0th Row in Right, 0th Column in bottom", "0th Row in Left, 0th Column in bottom" };

        public Exif(string SourceImagePath)
            : base(SourceImagePath) {
        }

        public void GetExif() {
            MetaData = OriginalImage.PropertyItems;
            foreach (PropertyItem item in MetaData) {
                // Ids are matched as upper-case hex with no leading zeros, so tag 0x010F arrives
                // as "10F". These are the standard Make, Model, Orientation and original capture
                // date tags.
                switch (item.Id.ToString("X")) {
                    //Maker  
                    //设备制造商
                    case "10F":
                        // EXIF ASCII values are null-terminated, so the decoded string can end
                        // with a '\0' character.
                        EquipMake = System.Text.Encoding.ASCII.GetString(item.Value);
                        break;
                    //Model 
                    //设备型号
                    case "110":
                        EquipModel = System.Text.Encoding.ASCII.GetString(item.Value);
                        break;
                    case "111":
                        break;
                    //Image Orientation
                    //图片方向
                    case "112":
                        // The tag's value 1-8 tells where the 0th row and the 0th column lie.
                        ushort value = System.BitConverter.ToUInt16(item.Value, 0);
                        // Values 1 to 8 become a description; for example, 6 selects the sixth
                        // entry. Any other value is kept as its number, so 0 becomes "0".
                        Orientation = value >= 1 && value <= 8 ? orientations[value - 1] : value.ToString();
                        break;
                    //拍摄日期
                    case "9003":
                        ShotDataTime = System.Text.Encoding.ASCII.GetString(item.Value);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
