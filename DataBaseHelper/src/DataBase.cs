/*
 * Base class for the table classes. Every instance points at database.db in the application's
 * startup folder, and each subclass passes its own table name.
 */
using System.IO;
using System.Windows.Forms;
using Phosphor.Dal4;
namespace DataBaseHelper
{
    /// <summary>
    /// 数据库基础类
    /// </summary>
    public class DataBase : SqlLiteHelper
    { 
        /// <summary>
        /// The parameterless form passes a null table name.
        /// </summary>
        public DataBase() : this(null) { }

        public DataBase(string database) : base(Application.StartupPath + @"\database.db", "app.example", database) { }
        
        /// <summary>
        /// 创建数据库
        /// </summary>
        /// <returns>数据库操作类</returns>
        public override SqlHelper createDataBase()
        {
            // The file is created only when it is absent, so an existing database keeps its data.
            if (!File.Exists(this.dbpath))
            {
                base.createDataBase();
            }
            return this;
        }

        /// <summary>
        /// 更新库结构
        /// </summary>
        public virtual void updateDataBase() { }
    }
}
