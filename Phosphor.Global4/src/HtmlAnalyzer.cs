/*
 * Parses an HTML string into an MSHTML COM document, selects elements from it, and reads or writes
 * their content as one combined string. fromHTML builds the document. One of the getElement...
 * methods then fills the shared element list that the indexer, the text properties and the
 * attribute readers walk, so a selection must be made before those are used. fromInnerHTML and
 * fromOuterHTML rebuild the document from the current selection's markup, so a further selection
 * runs only inside that fragment. Most methods return the instance so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using mshtml;
using System.Web;
using System.Windows.Forms;

namespace Phosphor.Global4 {
    public class HtmlAnalyzer {
        /// <summary>
        /// Holds the markup used by the parameterless fromHTML; the string constructor parses its
        /// argument without storing it here.
        /// </summary>
        public string html;
        /// <summary>
        /// Starts as an empty document, so selections work, and find nothing, before any HTML is
        /// loaded; each fromHTML call replaces it.
        /// </summary>
        private HTMLDocument document = new HTMLDocumentClass();
        /// <summary>
        /// Current selection, replaced wholesale by each getElement... call; it is null until the
        /// first one runs.
        /// </summary>
        private List<IHTMLElement> ElementCollection = null;

        public HtmlAnalyzer() {

        }

        public HtmlAnalyzer(string html) {
            fromHTML(html);
        }

        /// <summary>
        /// 获取数组中对应索引的里的元素innerText
        /// </summary>
        /// <param name="idx"></param>
        public string this[int idx] {
            // Reads the innerText of the idx-th selected element in selection order; an index
            // outside the list throws.
            get { return ElementCollection[idx].innerText; }
        }
        /// <summary>
        /// 直接加载HTML到HtmlDocumentClass对象
        /// </summary>
        public HtmlAnalyzer fromHTML() {
            fromHTML(this.html);
            return this;
        }
        /// <summary>
        /// 传入的HTML加载到HtmlDocumentClass对象
        /// </summary>
        /// <param name="html"></param>
        public HtmlAnalyzer fromHTML(string html) {
            // A fresh document is created on every call, so elements selected earlier still belong
            // to the previous document.
            IHTMLDocument2 doc = (IHTMLDocument2)new HTMLDocumentClass();
            doc.write(new object[] { html });
            document = doc as HTMLDocument;
            return this;
        }
        /// <summary>
        /// 获取所有元素的innerHTML
        /// </summary>
        public HtmlAnalyzer fromInnerHTML() {
            // Example: selecting two divs holding <p>a</p> and <p>b</p> sets html to
            // <p>a</p><p>b</p> and reparses it. A following getElementsByTagName("p") then finds
            // only those two paragraphs.
            html = "";
            foreach (IHTMLElement item in ElementCollection) {
                html += item.innerHTML;
            }
            fromHTML();
            return this;
        }
        /// <summary>
        /// 获取所有元素的outerHTML
        /// </summary>
        public HtmlAnalyzer fromOuterHTML() {
            html = "";
            foreach (IHTMLElement item in ElementCollection) {
                html += item.outerHTML;
            }
            fromHTML();
            return this;
        }

        /// <summary>
        /// 根据元素ID获取集合
        /// </summary>
        /// <param name="id"></param>
        public HtmlAnalyzer getElementById(params string[] id) {
            this.ElementCollection = new List<IHTMLElement>();
            foreach (string i in id) {
                // Each id yields at most one element and ids with no match are skipped, so the
                // list can be shorter than the arguments; a repeated id adds the same element
                // twice.
                IHTMLElement element = (document as DispHTMLDocument).getElementById(i);
                if (element != null) {
                    this.ElementCollection.Add(element);
                }
            }
            return this;
        }
        /// <summary>
        /// 根据名称获取集合
        /// </summary>
        /// <param name="name"></param>
        public HtmlAnalyzer getElementsByName(params string[] name) {
            this.ElementCollection = new List<IHTMLElement>();
            foreach (string i in name) {
                // All matches for each name are appended in argument order, so an element matching
                // two of the given names appears twice.
                IHTMLElementCollection collection = (document as DispHTMLDocument).getElementsByName(i);
                foreach (IHTMLElement element in collection) {
                    this.ElementCollection.Add(element);
                }
            }
            return this;
        }
        /// <summary>
        /// 根据HTML标签名获取集合
        /// </summary>
        /// <param name="name"></param>
        public HtmlAnalyzer getElementsByTagName(params string[] name) {
            this.ElementCollection = new List<IHTMLElement>();
            foreach (string i in name) {
                IHTMLElementCollection collection = (document as DispHTMLDocument).getElementsByTagName(i);
                foreach (IHTMLElement element in collection) {
                    this.ElementCollection.Add(element);
                }
            }
            return this;
        }
        /// <summary>
        /// The getter concatenates every selected element's value with no separator, and the setter
        /// writes the same value into each selected element. innerText, outerHTML and outerText
        /// below follow the same pattern.
        /// </summary>
        public string innerHTML {
            get {
                string html = "";
                foreach (IHTMLElement item in ElementCollection) {
                    html += item.innerHTML;
                }
                return html;
            }
            set {
                foreach (IHTMLElement item in ElementCollection) {
                    item.innerHTML = value;
                }
            }
        }

        public string innerText {
            get {
                string html = "";
                foreach (IHTMLElement item in ElementCollection) {
                    html += item.innerText;
                }
                return html;
            }
            set {
                foreach (IHTMLElement item in ElementCollection) {
                    item.innerText = value;
                }
            }
        }

        public string outerHTML {
            get {
                string html = "";
                foreach (IHTMLElement item in ElementCollection) {
                    html += item.outerHTML;
                }
                return html;
            }
            set {
                foreach (IHTMLElement item in ElementCollection) {
                    item.outerHTML = value;
                }
            }
        }
        public string outerText {
            get {
                string html = "";
                foreach (IHTMLElement item in ElementCollection) {
                    html += item.outerText;
                }
                return html;
            }
            set {
                foreach (IHTMLElement item in ElementCollection) {
                    item.outerText = value;
                }
            }
        }

        public string[] getAttribute(string attr) {
            List<string> val = new List<string>();
            foreach (IHTMLElement item in ElementCollection) {
                try {
                    // getAttribute is called with flag 0. A value with no string form, such as a
                    // missing attribute returning null, throws on ToString and is skipped by the
                    // empty catch. The returned array can therefore be shorter than length, and
                    // its positions need not match the selection.
                    val.Add(item.getAttribute(attr, 0).ToString());
                } catch {

                }

            }
            return val.ToArray();
        }

   
        /// <summary>
        /// 获取所有的图片路径
        /// </summary>
        public string[] getAttrSrc() {
            List<string> val = new List<string>();
            foreach (IHTMLElement item in ElementCollection) {
                try {
                    // Replace removes every occurrence of about: in the value, not only a leading
                    // one; elements without a usable src are skipped as in getAttribute.
                    val.Add(item.getAttribute("src", 0).ToString().Replace("about:", ""));
                } catch {

                }

            }
            return val.ToArray();
        }

        public int length {
            // Count of the current selection; it throws if no selection method has run yet.
            get { return ElementCollection.Count; }
        }

  


    }
}
