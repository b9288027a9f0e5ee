/*
 * Keeps named values in a dictionary and records each key in the order it was first set. Values
 * can then be reached by key or by position. keyvalue is the one write path, and both indexers go
 * through it.
 */
using System.Collections.Generic;

namespace Phosphor.Global4 {
    /// <summary>
    /// 键值字典基类，fieldlist按首次设置的顺序保存键
    /// </summary>
    public class DictionaryExtend {
        public Dictionary<string, object> dict = new Dictionary<string, object>();
        public List<string> fieldlist = new List<string>();

        /// <summary>
        /// 设置键值，返回自身以便连写
        /// </summary>
        public DictionaryExtend keyvalue(string key, object value) {
            // Only a new key joins fieldlist, so overwriting a value keeps the key's first
            // position.
            if (!dict.ContainsKey(key)) {
                fieldlist.Add(key);
            }
            dict[key] = value;
            return this;
        }

        /// <summary>
        /// 通过键获取值，不存在时为null
        /// </summary>
        public object this[string key] {
            get { return dict.ContainsKey(key) ? dict[key] : null; }
            set { keyvalue(key, value); }
        }

        /// <summary>
        /// 通过fieldlist中的位置获取值
        /// </summary>
        public object this[int idx] {
            // An idx outside fieldlist throws ArgumentOutOfRangeException rather than giving null.
            get { return this[fieldlist[idx]]; }
            set { keyvalue(fieldlist[idx], value); }
        }

        /// <summary>
        /// 移除键
        /// </summary>
        public DictionaryExtend remove(string key) {
            dict.Remove(key);
            // List.Remove drops the first match, and keyvalue never adds a key twice, so dict and
            // fieldlist stay in step.
            fieldlist.Remove(key);
            return this;
        }

        /// <summary>
        /// 值的类型名称
        /// </summary>
        public virtual string gettype(string field) {
            return this[field] == null ? null : this[field].GetType().Name;
        }
    }
}
