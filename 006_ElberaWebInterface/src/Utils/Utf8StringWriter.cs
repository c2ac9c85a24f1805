/*
 * Makes serialized XML declare UTF-8 instead of StringWriter's UTF-16.
 */
using System.IO;
using System.Text;

namespace CaltaVo.Utils
{
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }

}
