/*
 * Plain holder for a page's title, title suffix, keywords and description text.
 */
using System.Web;

namespace Phosphor.Global4 {
    public class SeoHelper {
        public string title = "";
        public string titleexpend = "积微成著 融汇贯通";
        public string keywords = "";
        public string description = "";
    }
}
