/*
 * Loads one of three XML templates into the private xml_document, fills applicant, contact and
 * attachment entries by XPath, signs the result and saves it. A Generate method must run first,
 * because every other member works on xml_document and throws while it is null. Files registered
 * with AddAttachedFile are read and digested only when Sign runs. Edits made after Sign are not
 * covered: a later change to the signed 構成情報 element no longer matches its digest. The class
 * derives from XmlDocument, but its content lives in the inner xml_document, and Save writes only
 * that.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using SigsamConsole.Core.Property;
using System.Web;
using System.IO;
using System.Threading;
using System.Security.Cryptography;

namespace SigsamConsole.Core
{
    class EgovXmlDocument : XmlDocument {
        private XmlDocument xml_document;
        private List<string> attached_file_path_list;
        private List<FileStream> fs_list;
        /// <summary>
        /// date_time_string has millisecond precision (17 digits) and goes into saved file names;
        /// signature_id stops at the second (14 digits) and becomes the Signature Id.
        /// </summary>
        public string date_time_string;
        private string signature_id;
        /// <summary>
        /// Set only by GenerateComponentManagement; it switches Save to the fixed file name.
        /// </summary>
        private bool kanri_flag = false;
        private string file_name;

        /// <summary>
        /// Constructor
        /// </summary>
        public EgovXmlDocument()
        {
            attached_file_path_list = new List<string>();
            // The 10 ms pause makes it less likely that two instances created back to back share a
            // millisecond timestamp, and with it a file name.
            Thread.Sleep(10);
            DateTime dt = DateTime.Now;
            date_time_string = dt.ToString("yyyyMMddHHmmssfff");
            signature_id = dt.ToString("yyyyMMddHHmmss");
        }

        /*
         * Generate Methods
         */
        public void GenerateApplicationComponentInfo(){
            xml_document = GenerateXmlDocument("Data/Xml/application_component_info.xml");
        }
        public void GenerateAttachmentComponentInfo()
        {
            xml_document = GenerateXmlDocument("Data/Xml/attachment_component_info.xml");
        }
        public void GenerateComponentManagement()
        {
            kanri_flag = true;
            xml_document = GenerateXmlDocument("Data/Xml/component_management.xml");
        }

        private void GenerateError(){

        }

        /*
         * Set Methods
         */
        public void SetApplicant(Person applicant){
            SetProperties("申請者情報", applicant);
        }

        public void SetContact(Person contact)
        {
            SetProperties("連絡先情報", contact);
        }

        private void SetProperties(string tag, Person person)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();

            // Name parts are joined with a full-width space. A null part adds nothing, so two null
            // names give just that space.
            p["氏名"] = person.LastName + "　" + person.FirstName;
            p["氏名フリガナ"] = person.LastNameKana + "　" + person.FirstNameKana;
            p["役職"] = person.Position;
            p["法人団体名"] = person.CorporationName;
            p["法人団体名フリガナ"] = person.CorporationNameKana;
            p["部門名"] = person.DepartmentName;
            p["部門名フリガナ"] = person.DepartmentNameKana;
            p["郵便番号"] = person.ZipCode;
            p["住所"] = person.Address;
            p["住所フリガナ"] = person.AddressKana;
            p["電話番号"] = person.Phone;
            p["FAX番号"] = person.Fax;
            p["電子メールアドレス"] = person.Email;

            // Each key becomes the path //tag/key, and each such element must exist in the loaded
            // template or EditWithXPath throws.
            foreach (KeyValuePair<string, string> pair in p){
                EditWithXPath(pair.Value, "//" + tag + "/" + pair.Key);
            }
        }

        public void EditWithXPath(string value, string xpath){
            // Only the first match is changed, and setting InnerText replaces whatever child nodes
            // it had.
            XmlNode node = this.xml_document.SelectSingleNode(xpath);
            node.InnerText = value;
        }

        /// <summary>
        /// Appends one attachment entry under the first 構成情報 element, with the fixed type 添付 and
        /// 提出情報 "1". It does not register the file for signing; AddAttachedFile does that.
        /// </summary>
        public void AddAttachedProperty(string file_name, string file_path){
            XmlNode kousei = xml_document.SelectSingleNode("//構成情報");

            XmlNode attached = xml_document.CreateElement("添付書類属性情報");
            XmlNode syurui = xml_document.CreateElement("添付種別");
            syurui.InnerText = "添付";
            attached.AppendChild(syurui);
            XmlNode meisho = xml_document.CreateElement("添付書類名称");
            meisho.InnerText = file_name;
            attached.AppendChild(meisho);
            XmlNode file = xml_document.CreateElement("添付書類ファイル名称");
            file.InnerText = file_path;
            attached.AppendChild(file);
            XmlNode teishutsu = xml_document.CreateElement("提出情報");
            teishutsu.InnerText = "1";
            attached.AppendChild(teishutsu);
            kousei.AppendChild(attached);
        }

        private void NotExistXmlDocumentError(){

        }

        /// <summary>
        /// xml_documentを保存する
        /// </summary>
        public override void Save(string dir)
        {
            // Example: a document from GenerateComponentManagement always saves as kousei.xml,
            // while the others save as kousei plus the 17-digit timestamp, such as
            // kousei<timestamp>.xml.
            if (kanri_flag)
            {
                file_name = "kousei.xml";
            }
            else
            {
                file_name = "kousei" + date_time_string + ".xml";
            }
            this.xml_document.Save(dir + Path.DirectorySeparatorChar + file_name);
        }

        private XmlDocument GenerateXmlDocument(string file_path)
        {
            // The process-wide current directory is switched to the base directory so the relative
            // template path resolves there, then restored; other threads see the switched
            // directory meanwhile.
            string cur = Environment.CurrentDirectory;
            Environment.CurrentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
            StreamReader sr = new StreamReader(file_path);
            string xml_text = sr.ReadToEnd();
            sr.Close();
            this.xml_document = new XmlDocument();
            this.xml_document.PreserveWhitespace = true;
            this.xml_document.Load(new StringReader(xml_text));
            Environment.CurrentDirectory = cur;
            // The field is already set here, so callers assign the same reference again.
            return xml_document;
        }

        public void Sign(Key key, string attached_file_dir)
        {
            this.xml_document.PreserveWhitespace = true;

            EgovSignedXml sx = new EgovSignedXml(xml_document);
            Reference reference = new Reference();
            // Points at the element whose ID attribute is 構成情報. The URL-encoded form is decoded
            // back by EgovSignedXml.GetIdElement.
            reference.Uri = "#" + HttpUtility.UrlEncode("構成情報");
            XmlDsigC14NTransform c14NTransform = new XmlDsigC14NTransform();
            reference.AddTransform(c14NTransform);
            reference.DigestMethod = SignedXml.XmlDsigSHA1Url;
            sx.AddReference(reference);

            // 添付ファイルへの参照を追加する
            fs_list = new List<FileStream>();
            // Attachment paths are relative to attached_file_dir, and a missing file throws before
            // anything is signed. Each stream stays open until ComputeSignature has read it.
            foreach (string s in attached_file_path_list){
                FileStream fs = new FileStream(attached_file_dir + Path.DirectorySeparatorChar + s, FileMode.Open, FileAccess.Read);
                fs_list.Add(fs);
                Reference r = new Reference(fs);
                r.DigestMethod = SignedXml.XmlDsigSHA1Url;
                // A file reference's Uri is the URL-encoded file name, with no leading "#", so it
                // names the file rather than an element.
                r.Uri = HttpUtility.UrlEncode(s);
                sx.AddReference(r);
            }

            // 署名用の秘密鍵
            sx.SigningKey = key.GetPrivateKey();

            // The certificate is embedded in KeyInfo, so the signature carries it along.
            KeyInfo keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(key.certificate));
            sx.KeyInfo = keyInfo;

            sx.Signature.Id = signature_id;

            sx.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;

            // Digests and the signature value are computed here, over the document as it stands
            // and the open attachment streams.
            sx.ComputeSignature();

            foreach (FileStream fs in fs_list)
            {
                fs.Close();
            }

            // 署名結果を署名情報に追加する
            XmlElement et = sx.GetXml();
            // The signature element is appended under the first 署名情報 element; if the template has
            // none, this line throws.
            xml_document.GetElementsByTagName("署名情報")[0].AppendChild(xml_document.ImportNode(et, true));
        }

        /// <summary>
        /// Only the path is stored; the file is opened when Sign runs.
        /// </summary>
        public void AddAttachedFile(string path){
            attached_file_path_list.Add(path);
        }
    }
}
