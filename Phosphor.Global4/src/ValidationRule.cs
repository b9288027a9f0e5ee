/*
 * Plain holder of validation-rule settings, all public fields; the empty constructor leaves their
 * initializer defaults.
 */
using System.Windows.Forms;

namespace Phosphor.Global4
{
    public class ValidationRule
    {
        public object data = null;
        public bool required = true;
        public string complete;
        public string error;
        public string normal;

        public ValidationRule()
        {

        }
    }
}
