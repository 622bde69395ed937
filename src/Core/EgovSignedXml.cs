/*
 * SignedXml variant whose reference lookup URL-decodes the id and returns the first element
 * anywhere in the document whose ID attribute equals it, or null. This lets the encoded "#構成情報"
 * reference built by EgovXmlDocument.Sign resolve.
 */
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Web;

namespace SigsamConsole.Core
{
    public class EgovSignedXml : SignedXml
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">XmlDocument</param>
        public EgovSignedXml(XmlDocument document)
            : base(document)
        {
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            return (XmlElement)document.SelectSingleNode("//*[@ID='" +
                HttpUtility.UrlDecode(idValue) + "']");
        }
    }
}
