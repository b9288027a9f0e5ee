using System.IO;

namespace Phosphor.Global4 {
    /// <summary>
    /// 文件扩展
    /// </summary>
    public class FileExtend {
        /// <summary>
        /// 文件大小(字节)
        /// </summary>
        public static long GetFileSize(string path) {
            return new FileInfo(path).Length;
        }
    }
}
