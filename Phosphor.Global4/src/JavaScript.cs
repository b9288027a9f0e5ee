/*
 * Writes small script blocks to the response through StringExtend.Write, each helper wrapping one
 * statement in a script tag.
 */
using Phosphor.Global4;

namespace Phosphor.Global4 {
    public class JavaScript{
        
        public static void write(string matter) {
            StringExtend.Write("<script type=\"text/javascript\">"+matter+"</script>");
        }

        public static void alert(string msg) {
            // Newlines and single quotes in the message are processed first because it is placed
            // inside a single-quoted JavaScript string.
            write("alert('" + StringExtend.ReplaceSingleQuotes(StringExtend.ReplaceNewLine(msg)) + "')");
        }

        public static void location(string url) {
            write("location.href='" + url + "'");
        }

        public static void close() {
            write("window.close();");
        }

        public static void lightboxclose() {
            // Closes the lightbox only when that global object exists on the page, avoiding a
            // script error otherwise.
            write("if(SexyLightbox) { SexyLightbox.close(); }");
        }

        public static void parentlightboxclose() {
            write("if(parent.SexyLightbox) { parent.SexyLightbox.close(); }");
        }
       
        public static void returnValue() {
            write("window.returnValue=true");
        }

        public static void returnValue(string json) {
            // json is inserted as-is, so it must already be a valid JavaScript expression.
            write("window.returnValue=" + json);
        }

        public static void back() {
            write("history.back(-1);");
        }

        public static string cookie{
            set{
                write("");
            }
        }
    }
}
